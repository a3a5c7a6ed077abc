/*
 * Pools 30 UI coin images and animates them in two overlapping phases. First, each coin drifts
 * along its scatter direction with easing. Once the first timer passes 0.4 seconds, the coins are
 * pulled toward v2_EndPosition while shrinking. When the second timer passes its duration,
 * movement stops and the coins are hidden. b_startMove, both durations and each coin's direction
 * and speed are never set in this class.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CurrentPartCoinsV2
{
    #region Fields

    public RectTransform rect_Coin;
    public Vector2 v2_scatterDirection;
    public float f_speed;

    #endregion
}

public class SC_CoinsEffectsV2 : MonoBehaviour
{
    #region Fields

    private static SC_CoinsEffectsV2 _instance;

    private List<CurrentPartCoinsV2> li_CurrentPartCoins;

    private Vector2 v2_EndPosition;

    [SerializeField] private Transform t_CoinsEffectParent = null;
    public GameObject PiecePrefab;
    public Canvas Ui_Canvas;

    private float f_Time = 0f;
    private float f_duration;
    private float f_Time2 = 0f;
    private float f_duration2;

    private bool b_startMove = false;

    #endregion

    #region Methods

    void Awake()
    {
        _instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        li_CurrentPartCoins = new List<CurrentPartCoinsV2>();

        // The pool is created once in Start, and every coin starts inactive.
        for (int i = 0; i < 30; i++)
        {
            CurrentPartCoinsV2 newPart = new CurrentPartCoinsV2();
            newPart.rect_Coin = Instantiate(PiecePrefab, t_CoinsEffectParent).GetComponent<RectTransform>();

            newPart.rect_Coin.gameObject.SetActive(false);

            li_CurrentPartCoins.Add(newPart);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (b_startMove == true && f_Time < f_duration)
        {
            f_Time += Time.deltaTime;

            for (int i = 0; i < li_CurrentPartCoins.Count; i++)
            {
                // Movement is added each frame rather than set, so where a coin ends up depends on
                // its starting anchored position and on frame timing.
                li_CurrentPartCoins[i].rect_Coin.anchoredPosition += (li_CurrentPartCoins[i].v2_scatterDirection * 1000) * Time.deltaTime * EasingFunction.EaseOutSineD(0f, 1f, f_Time / f_duration);
            }
        }

        if (b_startMove == true && f_Time > 0.4f && f_Time2 < f_duration2)
        {
            f_Time2 += Time.deltaTime;

            for (int i = 0; i < li_CurrentPartCoins.Count; i++)
            {
                // Each frame closes a share of the remaining gap equal to speed × 5 × deltaTime ×
                // easing. With speed 1, deltaTime 0.02 and easing 1, a coin covers 10% of the
                // distance in that frame.
                li_CurrentPartCoins[i].rect_Coin.anchoredPosition += (v2_EndPosition - li_CurrentPartCoins[i].rect_Coin.anchoredPosition) * li_CurrentPartCoins[i].f_speed  * 5f * Time.deltaTime * EasingFunction.EaseInCubicD(0f, 1f, f_Time2 / f_duration2);
                // Scale shrinks by 0.5 per second, multiplied by the same easing factor.
                li_CurrentPartCoins[i].rect_Coin.localScale += new Vector3(-.5f, -.5f, -.5f) * Time.deltaTime * EasingFunction.EaseInCubicD(0f, 1f, f_Time2 / f_duration2);
            }
        }

        else if (b_startMove == true && f_Time2 > f_duration2)
        {
            // Reached once the pull-in phase is over. Clearing b_startMove stops both phases until
            // movement starts again.
            b_startMove = false;

            for (int i = 0; i < li_CurrentPartCoins.Count; i++)
            {
                li_CurrentPartCoins[i].rect_Coin.gameObject.SetActive(false);
            }
        }
    }

    #endregion
}
