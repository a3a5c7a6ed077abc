/*
 * Shows a coin-gain popup that follows the main character on screen. Pickup events from
 * GameManager are batched: each one restarts a delay coroutine, and only a delay that runs to the
 * end passes the summed amount to PlayAnimation. PlayAnimation restarts a coroutine that fades and
 * slides the popup in, holds it, then fades it out. PlayAnimationLongJump skips the batching. The
 * delay flag and the running total are shared by the event handler, the delay coroutine and
 * OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class CoinFollow : MonoBehaviour
{
    [SerializeField] Text _text;

    Coroutine delayedAnimation;
    bool delayCoroutineRunning = false;
    int totalPickedDuringDelay = 0;

    [SerializeField] private float defaultDelay = 1f;

    public float f_offetX = 1.5f;

    [SerializeField] AnimationCurve ac_coin_apparition;

    public UnityEngine.RectTransform t_CoinParent;
    public Image _image;
    public Text _txt;

    void Start()
    {
        // The handler is added here and removed in OnDestroy.
        GameManager.OnCoinPickupOccured += PlayPickupAnimation;

        // The parent is hidden before the lookups below, so they pass true to still find the
        // inactive Image and Text, replacing any serialized values of _image and _txt.
        t_CoinParent.gameObject.SetActive(false);
        _image = GetComponentInChildren<Image>(true);
        _txt = GetComponentInChildren<Text>(true);
    }

    void OnDestroy()
    {
        GameManager.OnCoinPickupOccured -= PlayPickupAnimation;
    }

    void Update()
    {
        // Tracks a point f_offetX world units to the character's right and converts it with the
        // camera in use: the cinematic camera when enabled, otherwise Camera.main.
        Vector3 _v3_pos = MainCharacter.Instance.transform.position + Vector3.right * f_offetX;

        Vector3 posScreen = SC_CinematicCamera.instance.cam_cinematic.enabled ?  SC_CinematicCamera.instance.cam_cinematic.WorldToScreenPoint(_v3_pos): Camera.main.WorldToScreenPoint(_v3_pos);

        this.transform.position = posScreen;
    }

    private void PlayPickupAnimation(int amount)
    {
        // Stopping the pending delay does not reset delayCoroutineRunning, which clears only when
        // a delay runs to the end, so the check below still sees an interrupted batch. With
        // defaultDelay 1, pickups of 1 at 0 s and 2 at 0.5 s give one popup at 1.5 s reading +3.
        if (delayedAnimation != null)
            StopCoroutine(delayedAnimation);

        if (delayCoroutineRunning)
        {
            totalPickedDuringDelay += amount;
            delayedAnimation = StartCoroutine(DelayedAnimation());
        }
        else
        {
            // A new batch starts from this amount rather than adding to a finished batch's total.
            totalPickedDuringDelay = amount;
            delayedAnimation = StartCoroutine(DelayedAnimation());
        }
    }

    IEnumerator DelayedAnimation()
    {
        delayCoroutineRunning = true;
        yield return new WaitForSeconds(defaultDelay);
        PlayAnimation(totalPickedDuringDelay);
        delayCoroutineRunning = false;
    }

    public void PlayAnimationLongJump(int _total)
    {
        PlayAnimation(_total);
    }

    void PlayAnimation(int total)
    {
        // Both calls use the string name, so a running popup is stopped and replays from the start
        // with the new total.
        StopCoroutine("coinAparitionAnimationCotourine");
        StartCoroutine("coinAparitionAnimationCotourine");

        _text.text = "+" + total;
    }

    IEnumerator coinAparitionAnimationCotourine()
    {
        float _f_StartTime = Time.timeSinceLevelLoad;
        float _f_Duration = .3f;

        t_CoinParent.gameObject.SetActive(true);

        // Fade-in: normalized time 0 to 1 over 0.3 s drives the alpha and a slide from x = -100 to
        // 0 through the same curve; at 0.15 s both use the curve's value at 0.5.
        while (Time.timeSinceLevelLoad < _f_StartTime + _f_Duration)
        {
            _image.color = new Color(1, 1, 1, ac_coin_apparition.Evaluate((Time.timeSinceLevelLoad - _f_StartTime) / _f_Duration));
            _txt.color = new Color(1, 1, 1, ac_coin_apparition.Evaluate((Time.timeSinceLevelLoad - _f_StartTime) / _f_Duration));

            t_CoinParent.anchoredPosition = Vector2.Lerp(new Vector2(-100, 0), new Vector2(0, 0), ac_coin_apparition.Evaluate((Time.timeSinceLevelLoad - _f_StartTime) / _f_Duration));
            yield return null;
        }

        // The loop exits on elapsed time, not at t = 1, so full opacity is set explicitly.
        _image.color = Color.white;
        _txt.color = Color.white;

        yield return new WaitForSeconds(.3f);

        _f_StartTime = Time.timeSinceLevelLoad;
        _f_Duration = .1f;

        // Fade-out over 0.1 s uses one minus the curve, then the parent is hidden.
        while (Time.timeSinceLevelLoad < _f_StartTime + _f_Duration)
        {
            _image.color = new Color(1, 1, 1, 1 - ac_coin_apparition.Evaluate((Time.timeSinceLevelLoad - _f_StartTime) / _f_Duration));
            _txt.color = new Color(1, 1, 1, 1 - ac_coin_apparition.Evaluate((Time.timeSinceLevelLoad - _f_StartTime) / _f_Duration));
            yield return null;
        }

        t_CoinParent.gameObject.SetActive(false);
    }

    void OnDisable()
    {
        if (delayedAnimation != null)
            StopCoroutine(delayedAnimation);

        StopCoroutine("coinAparitionAnimationCotourine");

        // Stopping the delay coroutine skips its own reset, so the flag is cleared here; otherwise
        // the first pickup after re-enabling would add onto the old total.
        delayCoroutineRunning = false;

        _image.color = new Color(1, 1, 1, 0);
        _txt.color = new Color(1, 1, 1, 0);

        t_CoinParent.gameObject.SetActive(false);
    }
}
