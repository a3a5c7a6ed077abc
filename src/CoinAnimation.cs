/*
 * Plays a burst of reward coins that fly to a target on a UI canvas, reusing one pool of coin
 * objects. Awake publishes the singleton, and Start builds the pool of 30 inactive copies of
 * piecePrefab under parentCoinAnimation. LaunchCoinAnimation, or the B key in Update, restarts
 * CoinMoveAnimation. That coroutine scatters every coin around its anchor at scale 0 with random
 * durations and plays one sound. It then starts an appear coroutine per coin, 0.01 s apart, and
 * afterwards a move coroutine per coin. Moving coins travel to endPositionCoins, shrink to half
 * size, trigger one haptic pulse each and hide themselves again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;

public class CoinAnimation : MonoBehaviour
{
    public static CoinAnimation Instance { get; private set; }

    [SerializeField] private Transform parentCoinAnimation;
    [SerializeField] private RectTransform piecePrefab;
    [SerializeField] private Transform endPositionCoins;
    [SerializeField] private Canvas canvas;

    private List<CurrentCoin> liCurrentCoin;
    Vector2 canvasSize;

    [Header("display")]
    [SerializeField] private AnimationCurve animCurveDisplay;

    [Header("Move")]
    [SerializeField] private AnimationCurve animCurveMove;
    int coinQuantity = 30;
    float minDisplayDuration = 0.1f;
    float maxDisplayDuration = 0.5f;
    float minMoveDuration = 0.3f;
    float maxMoveDuration = 1f;
    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        InstantiateCoin();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.B))
        {
            StopAllCoroutines();
            StartCoroutine(CoinMoveAnimation());
        }
    }

    public static void LaunchCoinAnimation()
    {
        // Needs Instance from Awake and the pool from Start; before Start the coin list is still
        // null. The previous launch's coroutines are stopped first, since the pool is reused.
        Instance.StopAllCoroutines();
        Instance.StartCoroutine(Instance.CoinMoveAnimation());
    }

    private void InstantiateCoin()
    {
        canvasSize = new Vector2(canvas.pixelRect.width, canvas.pixelRect.height);
        liCurrentCoin = new List<CurrentCoin>();
        for (int i = 0; i < coinQuantity; i++)
        {
            CurrentCoin currentCoin = new CurrentCoin();
            // Instantiating the RectTransform prefab returns the clone's RectTransform, so
            // anchoredPosition and scale can be set on it directly.
            currentCoin.CoinRect = Instantiate(piecePrefab, parentCoinAnimation);
            currentCoin.CoinRect.gameObject.SetActive(false);
            liCurrentCoin.Add(currentCoin);
        }
    }

    IEnumerator CoinMoveAnimation()
    {
        float startScale = 0f;
        foreach (var item in liCurrentCoin)
        {
            // Integer Random.Range excludes its upper bound, so each axis lands between -500 and
            // 499 units from the anchor.
            Vector2 randomPos = new Vector2(Random.Range(-500, 500), Random.Range(-500, 500));
            item.CoinRect.anchoredPosition = randomPos;
            item.MoveDuration = Random.Range(minMoveDuration, maxMoveDuration);
            item.DisplayDuration = Random.Range(minDisplayDuration, maxDisplayDuration);
            item.CoinRect.localScale = new Vector3(startScale, startScale, startScale);
            // The world position is read after the anchored position is set, so the later
            // world-space Lerp starts from the scattered spot.
            item.StartPosition = item.CoinRect.transform.position;
            item.CoinRect.gameObject.SetActive(true);
        }
        SC_SoundManager.PlaySoundEffect("piece_menu", 0.2f);

        foreach (var item in liCurrentCoin)
        {
            StartCoroutine(AppearCoinCoroutine(item));
            // Each wait lasts at least one frame, so starting all 30 coins takes no less than 30
            // frames.
            yield return new WaitForSeconds(0.01f);
        }

        foreach (var item in liCurrentCoin)
        {
            StartCoroutine(MoveCoinCoroutine(item));
            yield return new WaitForSeconds(0.01f);
        }
    }


    IEnumerator AppearCoinCoroutine(CurrentCoin coin)
    {
        Vector3 endScale = new Vector3(1, 1, 1);
        float startTime = Time.time;
        while (Time.time < startTime + coin.DisplayDuration)
        {
            // endScale.x is 1, so the scale equals the display curve's value at t = elapsed /
            // DisplayDuration, from 0 to 1.
            float valueEvaluate = endScale.x * animCurveDisplay.Evaluate((Time.time - startTime) / coin.DisplayDuration);
            coin.CoinRect.transform.localScale = new Vector3(valueEvaluate, valueEvaluate, valueEvaluate);
            yield return null;
        }
        // The loop can end short of t = 1, so the coin is snapped to full size.
        coin.CoinRect.transform.localScale = endScale;
    }

    IEnumerator MoveCoinCoroutine(CurrentCoin coin)
    {
        bool _called_haptic = false;

        float secondStartTime = Time.time;
        Vector3 currentScale = new Vector3(1, 1, 1);
        Vector3 endScaleMove = new Vector3(0.5f, 0.5f, 0.5f);

        // Every coin loops for maxMoveDuration (1 s) even when its MoveDuration is shorter,
        // e.g. 0.5 s pushes the curve input to 2, so beyond 1 the curve's wrap mode decides the
        // value.
        while (Time.time < secondStartTime + maxMoveDuration)
        {
            // Vector3.Lerp clamps its factor to 0..1, so a curve overshoot above 1 holds the coin
            // at endPositionCoins instead of passing it.
            coin.CoinRect.transform.position = Vector3.Lerp(coin.StartPosition, endPositionCoins.position, animCurveMove.Evaluate((Time.time - secondStartTime) / coin.MoveDuration));
            coin.CoinRect.transform.localScale = Vector3.Lerp(currentScale, endScaleMove, animCurveMove.Evaluate((Time.time - secondStartTime) / coin.MoveDuration));
            // The flag limits vibration to one pulse per coin, fired the first frame the move
            // curve passes 0.8 and only if the saved vibration setting is on.
            if(!_called_haptic && animCurveMove.Evaluate((Time.time - secondStartTime) / coin.MoveDuration) > 0.8)
            {
                _called_haptic = true;
                //Haptic feedback (vibrations)
                if (SC_SaveManager.saveContainer.b_vibrationsOn)
                    MMVibrationManager.Haptic(HapticTypes.MediumImpact, false);
            }
            yield return null;
        }
        // Hiding the coin returns it to the pool for the next launch.
        coin.CoinRect.gameObject.SetActive(false);
    }
}
