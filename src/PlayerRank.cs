/*
 * Shows the player's rank text, pulled from Rankings on every frame, and provides a coroutine that
 * briefly scales the object up and back down along a curve.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerRank : MonoBehaviour
{
    public static PlayerRank Instance { get; private set; }

    public float DurationAnimation = 0.4f;

    [SerializeField]
    private Text playerPosition;
    [SerializeField, Range(0, 1)]
    private float whenReachTop = 0.5f;

    public AnimationCurve Curve;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        playerPosition.text = Rankings.Instance.GetPlayerRankingString();
    }

    /// <summary>
    /// Must be started as a coroutine; it reads Time.time each frame, so with 0.4 s and
    /// whenReachTop at 0.5, the lerp range switches at 0.2 s.
    /// </summary>
    public IEnumerator AnimationBump()
    {
        float startTime = Time.time;
        Vector3 startSize = transform.localScale;
        Vector3 maxSize = new Vector3(1.5f, 1.5f, 1.5f);
        Vector3 minSize = new Vector3(1f, 1f, 1f);

        while (Time.time < startTime + DurationAnimation)
        {
            float fraction = (Time.time - startTime) / DurationAnimation;

            float curveValue = Curve.Evaluate(fraction);

            if (fraction < whenReachTop)
            {
                // Before the switch, grows from the current scale toward 1.5; afterwards it lerps
                // between 1 and 1.5, so the curve should fall back toward 0 to shrink.
                transform.localScale = Vector3.Lerp(startSize, maxSize, curveValue);
            }
            else
            {
                transform.localScale = Vector3.Lerp(minSize, maxSize, curveValue);
            }

            yield return null;
        }

        // Snaps to unit scale because the last frame usually stops short of the curve's end.
        transform.localScale = new Vector3(1,1,1);
    }
}
