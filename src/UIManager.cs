/*
 * Runs the screens and HUD around a run: start screen, in-run progress bar and coin count, end
 * screen, settings and ad buttons. Start restores saved sound, vibration and double-coin state.
 * Update then moves the progress flag each frame until the player passes the level end, and after
 * that tracks the long-jump marker and hands out distance coins. ResetUI prepares each new run,
 * StartGame hides the menus, and DisplayEnd plays the end-screen animation that ClickCollect or
 * ResetUI stops by name. Screen fades, pops and bounces are shared coroutines, most of which run
 * on real time so that the tutorial slow motion does not stretch them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{

    [Header("Win / Lose Screens")]
    [SerializeField] private Transform startScreen;
    [SerializeField] private Transform endScreen;
    [SerializeField] private Text txt_end;
    [SerializeField] private Image img_end;
    [SerializeField] private Transform collectButton;
    [SerializeField] private Image btnDoubleCoin;
    [SerializeField] private Transform LogoWatchBtn;
    [SerializeField] private Text txtTimer;
    /// <summary>
    /// Length of the double-coin bonus in seconds, and the time the button's timer shows when idle,
    /// for example 600 shows "10:00".
    /// </summary>
    private float delayChrono = 600;

    [Header("Win / Lose Colors")]
    [SerializeField] private WinLossColors winLossColors;

    [Header("Fade Effect")]
    [SerializeField] private Image overlayAlphaColor;

    [Header("HUD")]

    [SerializeField] private Transform t_HudScreen;
    [SerializeField] private Text txt_currentLevel;
    [SerializeField] private Text txt_nextLevel;
    [SerializeField] private Image LevelProgression;
    [SerializeField] private RectTransform DrapeauProgression;
    [SerializeField] private RectTransform StartPos;
    [SerializeField] private RectTransform EndPos;
    [SerializeField] private Sprite sprite_chunkDone;
    [SerializeField] private Sprite sprite_chunkNotDone;

    [Header("Coins HUD")]
    [SerializeField] private Transform coin_global_hud;
    [SerializeField] private Text txt_coincollected;
    [SerializeField] private Image Img_coincollected;
    [SerializeField] private Text txt_hud_coinsCount;
    [SerializeField] private RectTransform Img_hud_coinsCount;
    [SerializeField] private Text txt_coinMultiplyBtn;

    /// <summary>
    /// True while a double-coin countdown is running; set by OnclickDoubleCoin and cleared when
    /// ChronoDoubleCoin ends.
    /// </summary>
    public bool isDouble { get; private set; } = false;
    public StartScreenDoubleCoinGain StartDoubleGain { get; private set; }

    [Header("Tutorial")]
    [SerializeField] private TapToPlay _tapToPlay;
    public Coroutine TutorialCoroutine;
    /// <summary>
    /// TutorialPlayed is set only when StopTapToPlay finds a tutorial coroutine to stop;
    /// TutorialCouldPlay gates StartTapToPlay and is turned off by ResetUI and back on by
    /// StartGame.
    /// </summary>
    public bool TutorialPlayed { get; set; } = false;
    public bool TutorialRunning { get; set; } = false;
    public bool TutorialCouldPlay { get; set; } = false;
    public float TutorialDuration { get; private set; } = 10f;
    /// <summary>
    /// Time scale applied while the tap-to-play prompt waits, so the game runs at a tenth of normal
    /// speed until StopTapToPlay sets it back to 1.
    /// </summary>
    public float TutorialTimeScale { get; private set; } = 0.1f;

    //Misc
    private Vector3 playerPosition;
    private Vector3 endLevel;
    /// <summary>
    /// Z of the character's start, taken in ResetUI; Update measures progress from it.
    /// </summary>
    private float startPlayerPos;

    [Header("General")]
    public AnimationCurve animationPop;
    public AnimationCurve animationFade;

    [Header("End Screen Animations")]
    [SerializeField] private Transform t_placement;
    [SerializeField] private Transform t_jump;
    [SerializeField] private Transform t_coins;
    [SerializeField] private Transform t_share;
    [SerializeField] private Transform t_placementInitial;
    [SerializeField] private Transform t_jumpInitial;
    [SerializeField] private Transform t_coinsInitial;
    [SerializeField] private Transform t_shareInitial;
    /// <summary>
    /// Layout positions read at the start of DisplayEnding; the elements slide from their matching
    /// "Initial" transforms to these.
    /// </summary>
    private Vector3 destinationPositionPlacement;
    private Vector3 destinationPositionJump;
    private Vector3 destinationPositionCoins;
    private Vector3 destinationPositionShare;
    [SerializeField] private AnimationCurve curveMoveUiElementBig;
    [SerializeField] private AnimationCurve curveMoveUiElementSmall;
    [SerializeField] [Range(0.01f, 1f)] private float flashDurationFadeIn = 0.03f;
    [SerializeField] [Range(0.01f, 1f)] private float flashDurationFadeOut = 0.1f;
    [SerializeField] [Range(0.01f, 1f)] private float flashDuration = 0.05f;
    [SerializeField] [Range(0.01f, 1f)] private float levelFadeDurationIn = 0.09f;
    [SerializeField] [Range(0.01f, 1f)] private float levelFadeDurationOut = 0.3f;
    [SerializeField] [Range(0.01f, 1f)] private float levelFadeDuration = 0.15f;
    [SerializeField] [Range(0.1f, 4f)] private float speedMoveUiElementBig = 1f;
    [SerializeField] [Range(0.1f, 4f)] private float speedMoveUiElementSmall = 1f;
    [SerializeField] private Transform LogoInstagram;
    [SerializeField] private Transform LogoFacebook;

    [SerializeField] private Transform btnMultiply;

    [Header("Parameters")]
    [SerializeField] private Transform parametersScreens;
    [SerializeField] private Toggle toggleSound;
    [SerializeField] private Toggle toggleVibration;
    [SerializeField] private GameObject go_removeAdsButton;
    [SerializeField] private GameObject go_restorePurchaseButton;
    [SerializeField] private GameObject go_privacyPolicyButton;

    [Header("RateTheGame")]
    [SerializeField] private Transform PopUpNotationScreen;

    [Header("WheelOfFortune")]
    public GameObject whellOfFortuneScreen;


    [Header("other")]
    public GameObject go_recordLine;
    public GameObject go_cur_long_jump;
    /// <summary>
    /// Set false from DisplayEnd until ResetUI, so Update does not show the current-jump marker
    /// again once the end screen is up.
    /// </summary>
    private bool canDisplayCurrentLongJumpValue = true;
    public CoinFollow coin_follow;
    public RectTransform rect_crossPromoSquare;
    public Text txt_RaceStartScreen;
    public Text txt_WheelCountStartScreen;

    public static UIManager Instance { get; private set; }
    public event Action OnClickCollect;


    /// <summary>
    /// Keys are hundred-unit bands of the character's z that have already paid the long-jump coin
    /// reward in this run; StartGame clears it.
    /// </summary>
    private Dictionary<int, bool> dic_coins_jump_rewards;

    private void Awake()
    {
        // Set before any Start runs, so other objects can reach the manager from their own Start.
        Instance = this;
    }

    // Use this for initialization
    private void Start()
    {
        // Toggles are set from the save before any listener runs, and the volume is applied
        // directly so sound matches the saved choice from the first frame.
        ShowHudScreen(false);
        toggleSound.isOn = SC_SaveManager.saveContainer.b_soundsOn;
        toggleVibration.isOn = SC_SaveManager.saveContainer.b_vibrationsOn;
        if (toggleSound.isOn) { AudioListener.volume = 1; }
        else { AudioListener.volume = 0; }
        ToggleCoinsHUD(true);

        TutorialPlayed = false;
        TutorialRunning = false;
        TutorialCouldPlay = true;

        // The death flash plays whenever the character reports it could die; the pause argument is
        // ignored.
        MainCharacter.Instance.OnCouldDie += (pause) =>
        {
            WhiteDeathFlash();
        };
        dic_coins_jump_rewards = new Dictionary<int, bool>();


        DateTime doubleCoinStart;
        // The saved start time is resumed only if fewer than delayChrono seconds have passed. For
        // example, if it started 200 s ago the countdown continues with 400 s left, and if it
        // cannot be parsed nothing is resumed.
        if (DateTime.TryParse(SC_SaveManager.saveContainer.s_date_double_coin, out doubleCoinStart))
        {
            if ((DateTime.Now - doubleCoinStart).TotalSeconds < delayChrono)
            {
                OnclickDoubleCoin(false, delayChrono - (float)(DateTime.Now - doubleCoinStart).TotalSeconds);
            }
        }
        CheckIfNoAdsBuyed();
        go_privacyPolicyButton.gameObject.SetActive(false);
        go_restorePurchaseButton.gameObject.SetActive(false);
        SdkSystem.Instance.HideAdvertising();
        SdkSystem.Instance.ShowBanner("1");

    }

    // Update is called once per frame
    private void Update()
    {
        //Smooth move progress bar
        playerPosition = MainCharacter.Instance.transform.position;
        // Both positions are read every frame, so the character and EndLevel singletons must exist
        // for as long as this component updates.
        endLevel = EndLevel.Instance.transform.position;

        if (playerPosition.z < endLevel.z)
        {
            // Progress is the share of the start-to-end distance covered, and Lerp clamps it to
            // 0..1. With a start at z 0, an end at z 200 and the player at z 50 the fill is 0.25,
            // and the flag sits a quarter of the way between StartPos and EndPos.
            LevelProgression.fillAmount = Mathf.Lerp(0, 1, (playerPosition.z - startPlayerPos) / (endLevel.z - startPlayerPos));
            DrapeauProgression.transform.position = Vector3.Lerp(StartPos.position, EndPos.position, LevelProgression.fillAmount);
        }
        else
        {
            // Past the level end the bar stops updating, and the marker follows the character at a
            // fixed height of -19.5, the same height ResetUI uses for the record line.
            if (!go_cur_long_jump.activeSelf && canDisplayCurrentLongJumpValue)
            {
                go_cur_long_jump.SetActive(true);
            }

            go_cur_long_jump.transform.position = new Vector3(MainCharacter.Instance.transform.position.x, -19.5f, MainCharacter.Instance.transform.position.z);
            // The distance label is shown only once the jump beyond the level end is longer than
            // the saved record.
            if (MainCharacter.Instance.transform.position.z - EndLevel.Instance.transform.position.z > SC_SaveManager.saveContainer.i_LongJump)
            {
                go_cur_long_jump.GetComponentInChildren<Text>().enabled = true;
            }

            // The z is cast to int before dividing, so z 250.7 gives band 2. Each band pays 50
            // coins once per run, and the band is taken from absolute z, not from distance past
            // the end.
            if (!dic_coins_jump_rewards.ContainsKey((int)MainCharacter.Instance.transform.position.z / 100))
            {
                dic_coins_jump_rewards[(int)MainCharacter.Instance.transform.position.z / 100] = true;
                coin_follow.PlayAnimationLongJump(50);
                GameManager.Instance.AddCoinsCustom(50);
            }
        }
    }

    #region 检测视频广告

    /// <summary>
    /// Set to true here when the SDK reports a video is available; this method never sets it back
    /// to false.
    /// </summary>
    public bool flag = false;

    public GameObject _endCoinsRewoard;
    public GameObject _doubleCoins;
    public GameObject _shopGetCOINS;
    public GameObject _recive;
    public GameObject _skipbutton;

    /// <summary>
    /// Shows or hides the five reward-video buttons together from the SDK's video state; if the SDK
    /// call throws, all five are hidden.
    /// </summary>
    public void enableWatchVidioButton()
    {
        try
        {
            if (SdkSystem.Instance.GetVideoFlag()) //视频广告状态
            {
                flag = true;
                _endCoinsRewoard.SetActive(true);
                _doubleCoins.SetActive(true);
                _shopGetCOINS.SetActive(true);
                _recive.SetActive(true);
                _skipbutton.SetActive(true);
            }
            else
            {
                _endCoinsRewoard.SetActive(false);
                _doubleCoins.SetActive(false);
                _shopGetCOINS.SetActive(false);
                _recive.SetActive(false);
                _skipbutton.SetActive(false);
            }
        }
        catch
        {
            _endCoinsRewoard.SetActive(false);
            _doubleCoins.SetActive(false);
            _shopGetCOINS.SetActive(false);
            _recive.SetActive(false);
            _skipbutton.SetActive(false);
        }
    }
    #endregion

    /// <summary>
    /// Only hides the remove-ads button when the save says ads were bought; it never shows it
    /// again.
    /// </summary>
    public void CheckIfNoAdsBuyed()
    {
        if (SC_SaveManager.saveContainer.b_noads)
        {
            go_removeAdsButton.SetActive(false);
        }
    }

    public void ShowStartScreen(bool _b)
    {
        startScreen.gameObject.SetActive(_b);
        if (_b)
        {
            SC_ShopScreen.Instance.UpdateNotificationIcon();
            // The race label is the localized text 50 followed by the saved level count.
            txt_RaceStartScreen.text = SC_LanguageManager.GetText(50) + " " + SC_SaveManager.saveContainer.i_levels;

            // The earlier count still waiting is stopped, so one count at a time hides and pops the panel.
            if (wheelCountCoroutine != null) StopCoroutine(wheelCountCoroutine);
            wheelCountCoroutine = StartCoroutine(ChangeWheelCountWithDelay(0.5f, txt_WheelCountStartScreen));
            SdkSystem.Instance.ShowBanner("1"); //展示横幅广告
           
        }
    }

    Coroutine wheelCountCoroutine;

    /// <summary>
    /// Hides the wheel-count panel, waits half a second, pops the panel back in, and only after a
    /// further _f_delay writes the new count. The count is levels modulo 4, so 10 levels shows
    /// "2/4".
    /// </summary>
    IEnumerator ChangeWheelCountWithDelay(float _f_delay, Text _txt)
    {
        txt_WheelCountStartScreen.transform.parent.gameObject.SetActive(false);
        // WaitForSeconds uses scaled time, so a lower time scale lengthens these waits.
        yield return new WaitForSeconds(0.5f);

        string _s_new = (SC_SaveManager.saveContainer.i_levels % 4).ToString() + "/4";
        if (_s_new != txt_WheelCountStartScreen.text || !txt_WheelCountStartScreen.transform.parent.gameObject.activeSelf)
        {
            StartCoroutine(ObjectPop(0.5f, txt_WheelCountStartScreen.transform.parent));
        }

        yield return new WaitForSeconds(_f_delay);
        _txt.text = _s_new;
    }

    public void OnClickPlayButtonSound()
    {
        SC_SoundManager.PlaySoundEffect("button", 0.5f);
    }

    public void ShowHudScreen(bool _b)
    {
        t_HudScreen.gameObject.SetActive(_b);
    }

    public void ShowEndScreen(bool _b)
    {
        endScreen.gameObject.SetActive(_b);
    }



    /// <summary>
    /// The app link opens first, and the web page opens only if the app did not pause within a
    /// second.
    /// </summary>
    public void OnclickOpenFacebookPage()
    {
        // Started and stopped by name, so a new tap cancels an earlier open and its web fallback.
        StopCoroutine("OpenFacebookPage");
        StopCoroutine("OpenInstagramPage");

        StartCoroutine("OpenFacebookPage");
    }

    bool leftAppFacebook = false;

    /// <summary>
    /// leftAppFacebook is cleared before opening and is set by OnApplicationPause if the device
    /// switches away. If it is still false after the one-second scaled wait, the link did not open
    /// an app and the browser page is used.
    /// </summary>
    IEnumerator OpenFacebookPage()
    {
        leftAppFacebook = false;

        Application.OpenURL("fb://profile/503287153144438");
        yield return new WaitForSeconds(1f);
        if (leftAppFacebook)
        {
            leftAppFacebook = false;
        }
        else
        {
            Application.OpenURL("https://www.facebook.com/telbetorgames");
        }
    }

    public void OnclickOpenInstagramPage()
    {
        StopCoroutine("OpenFacebookPage");
        StopCoroutine("OpenInstagramPage");

        StartCoroutine("OpenInstagramPage");
    }

    bool leftAppInstagram = false;

    /// <summary>
    /// Same app-then-web fallback as OpenFacebookPage, using leftAppInstagram.
    /// </summary>
    IEnumerator OpenInstagramPage()
    {
        leftAppInstagram = false;

        Application.OpenURL("instagram://user?username=telbetor");
        yield return new WaitForSeconds(1f);
        if (leftAppInstagram)
        {
            leftAppInstagram = false;
        }
        else
        {
            Application.OpenURL("https://www.instagram.com/telbetor/");
        }
    }

    /// <summary>
    /// Any pause marks both links as having left the app, and so cancels whichever web fallback is
    /// waiting.
    /// </summary>
    void OnApplicationPause()
    {
        leftAppFacebook = true;
        leftAppInstagram = true;
    }

    public void DisplayParameters(bool _display)
    {
        parametersScreens.gameObject.SetActive(_display);
    }

    public void EnableVibration(bool _b)
    {
        // Only stored here; ClickCollect reads the saved flag before each haptic.
        SC_SaveManager.saveContainer.b_vibrationsOn = _b;
        SC_SaveManager.Save();
    }

    /// <summary>
    /// Same volume rule as Start: fully on or fully muted through the global AudioListener, then
    /// saved.
    /// </summary>
    public void EnableSound(bool _b)
    {
        SC_SaveManager.saveContainer.b_soundsOn = _b;
        if (_b)
        {
            AudioListener.volume = 1;
        }
        else
        {
            AudioListener.volume = 0;
        }
        SC_SaveManager.Save();
    }

    public void OpenRateTheGame()
    {
    }

    #region popup notation

    public void DisplayPopupNotation(bool _b)
    {
        PopUpNotationScreen.gameObject.SetActive(_b);
    }
    #endregion

    /// <summary>
    /// Ends the menu state: shows the HUD, hides both coin HUD references and the start screen,
    /// starts the AI and the cinematic camera, and clears the long-jump reward bands for the new
    /// run.
    /// </summary>
    public void StartGame()
    {
        ShowHudScreen(true);

        ToggleCoinsHUD(false);

        MainCharacter.Instance.SetModeRun(false);
        AI.StartAll();
        TutorialCouldPlay = true;
        ShowStartScreen(false);
        coin_global_hud.gameObject.SetActive(false);
        SC_CinematicCamera.instance.StartCinematic();

        dic_coins_jump_rewards.Clear();
    }


    /// <summary>
    /// Only runs while TutorialCouldPlay is true. It slows time to TutorialTimeScale and keeps the
    /// character's wait coroutine so StopTapToPlay can cancel it.
    /// </summary>
    public void StartTapToPlay()
    {
        if (TutorialCouldPlay)
        {
            Time.timeScale = TutorialTimeScale;
            TutorialRunning = true;
            _tapToPlay.ToggleOn();
            TutorialCoroutine = StartCoroutine(MainCharacter.Instance.WaitTapToPlay());
        }
    }
    #region Double coin clicked
    /// <summary>
    /// A new activation stores the current time so Start can resume the bonus after a restart and
    /// runs the full delayChrono. A resumed one runs only _f_duration. Either way the button is
    /// disabled and greyed until ChronoDoubleCoin ends.
    /// </summary>
    public void OnclickDoubleCoin(bool _b_is_new, float _f_duration = 0)
    {
        if (_b_is_new)
        {
            // DateTime.ToString and TryParse in Start both use the current culture, which is what
            // lets the saved text read back.
            SC_SaveManager.saveContainer.s_date_double_coin = DateTime.Now.ToString();
            SC_SaveManager.Save();
        }

        btnDoubleCoin.GetComponent<Button>().enabled = false;

        isDouble = true;
        LogoWatchBtn.gameObject.SetActive(false);
        btnDoubleCoin.color = new Color(0.4f, 0.4f, 0.4f);
        if (_b_is_new)
            StartCoroutine(ChronoDoubleCoin(delayChrono));
        else StartCoroutine(ChronoDoubleCoin(_f_duration));
    }
    #endregion

    #region Privacy Settings clicked
    public void OnclickShowPrivacySettings()
    {
    }

    #endregion

    #region Coroutine : ChronoDoubleCoin
    /// <summary>
    /// Counts down on unscaled time, so tutorial slow motion does not stretch the bonus. A timer of
    /// 125.4 shows "02:05". When time is up it restores the button colour, icon, full-length label
    /// and clickability, and clears isDouble.
    /// </summary>
    IEnumerator ChronoDoubleCoin(float _duration)
    {
        float startTime = Time.unscaledTime;
        float timer = _duration;

        while (Time.unscaledTime < startTime + _duration)
        {
            timer -= Time.unscaledDeltaTime;
            string minutes = Mathf.Floor(timer / 60).ToString("00");
            string seconds = Mathf.Floor(timer % 60).ToString("00");
            txtTimer.text = minutes + ":" + seconds;
            yield return null;
        }

        btnDoubleCoin.color = new Color(0.9843f, 0.6901f, 0.2313f);
        LogoWatchBtn.gameObject.SetActive(true);
        txtTimer.text = Mathf.Floor(delayChrono / 60).ToString("00") + ":" + Mathf.Floor(delayChrono % 60).ToString("00");
        isDouble = false;

        btnDoubleCoin.GetComponent<Button>().enabled = true;
    }
    #endregion

    /// <summary>
    /// Safe to call when no tutorial ran: the coroutine part is skipped, but the time scale is
    /// always reset to 1.
    /// </summary>
    public void StopTapToPlay()
    {
        if (TutorialCoroutine != null)
        {
            StopCoroutine(TutorialCoroutine);
            _tapToPlay.ToggleOff();
            TutorialPlayed = true;
        }

        TutorialRunning = false;
        Time.timeScale = 1;
    }


    /// <summary>
    /// Prepares a new run. It closes popups and end-screen buttons, sets the level numbers and
    /// coins, and turns the tutorial off before StopTapToPlay so the prompt cannot restart. It then
    /// stops a running end animation and reopens the start screen.
    /// </summary>
    public void ResetUI(int currentLevel, int currentCoins, int collectedCoins)
    {
        PopUpNotationScreen.gameObject.SetActive(false);
        parametersScreens.gameObject.SetActive(false);
        btnMultiply.gameObject.SetActive(false);

        LogoFacebook.gameObject.SetActive(false);
        LogoInstagram.gameObject.SetActive(false);
        collectButton.gameObject.SetActive(false);
        endScreen.gameObject.SetActive(false);
        UpdateProgression(currentLevel);
        LevelProgression.fillAmount = 0;
        // Read here so the progress fraction in Update starts from this run's spawn point.
        startPlayerPos = MainCharacter.Instance.startPosition.z;

        UpdateCoinsHud(currentCoins);
        UpdateCollectedCoinsHud(collectedCoins);

        TutorialCouldPlay = false;
        StopTapToPlay();
        StopCoroutine("DisplayEnding");

        ShowStartScreen(true);

        //long jump display
        go_recordLine.transform.position = new Vector3(EndLevel.Instance.transform.position.x, -19.5f, EndLevel.Instance.transform.position.z + SC_SaveManager.saveContainer.i_LongJump);
        go_recordLine.GetComponentInChildren<Text>().text = SC_SaveManager.saveContainer.i_LongJump.ToString();
        go_recordLine.SetActive(true);
        go_cur_long_jump.GetComponentInChildren<Text>().enabled = false;
        go_cur_long_jump.SetActive(false);
        canDisplayCurrentLongJumpValue = true;
    }
    public void ToggleCoinsHUD(bool on)
    {
        coin_global_hud.gameObject.SetActive(on);
    }


    public void OnClickShare()
    {
    }

    private void WhiteDeathFlash()
    {
        StartCoroutine(FadeAndOptionalInvoke(Color.white, flashDurationFadeIn, flashDurationFadeOut, flashDuration));
    }

    /// <summary>
    /// The callback runs while the screen is fully black, so whatever it changes is hidden behind
    /// the fade.
    /// </summary>
    public void LevelBlackFade(Action call)
    {
        StartCoroutine(FadeAndOptionalInvoke(Color.black, levelFadeDurationIn, levelFadeDurationOut, levelFadeDuration, call));
    }


    /// <summary>
    /// Ramps the overlay alpha from 0 to 1 over fadeIn and calls toInvoke at full cover. It holds
    /// for length seconds of real time, ramps back to 0 over fadeOut, and then disables the
    /// overlay. The ramps use timeSinceLevelLoad, which follows the time scale.
    /// </summary>
    IEnumerator FadeAndOptionalInvoke(Color color, float fadeIn, float fadeOut, float length, Action toInvoke = null)
    {
        overlayAlphaColor.gameObject.SetActive(true);

        Color overlayColor = color;
        float startTime = Time.timeSinceLevelLoad;

        //Making the screen white-out
        while (Time.timeSinceLevelLoad <= startTime + fadeIn)
        {
            overlayColor.a = Mathf.Lerp(0, 1, (Time.timeSinceLevelLoad - startTime) / fadeIn);
            overlayAlphaColor.color = overlayColor;
            yield return null;
        }

        // Alpha is forced to the exact end value because the last loop frame can stop short of it.
        overlayColor.a = 1f;
        overlayAlphaColor.color = overlayColor;

        if (toInvoke != null) toInvoke();

        yield return new WaitForSecondsRealtime(length);

        startTime = Time.timeSinceLevelLoad;
        //Going back to the game
        while (Time.timeSinceLevelLoad <= startTime + fadeOut)
        {
            overlayColor.a = Mathf.Lerp(1, 0, (Time.timeSinceLevelLoad - startTime) / fadeOut);
            overlayAlphaColor.color = overlayColor;
            yield return null;
        }

        overlayColor.a = 0;
        overlayAlphaColor.color = overlayColor;
        overlayAlphaColor.gameObject.SetActive(false);
    }


    /// <summary>
    /// Called through Invoke from DisplayEnd, 0.8 s of scaled time after the end screen opens, and
    /// shows an interstitial only if the SDK reports one is ready.
    /// </summary>
    public void InvokeInters()
    {
        if (SdkSystem.Instance.GetIntersFlag())
        {
            SdkSystem.Instance.ShowInters();
        }
    }

    public void DisplayEnd(SC_DailyMission.e_statecalled _state_called)
    {
        // The rank text takes a fixed prefix; first place uses localized text 47 instead of the
        // ranking string.
        if (Rankings.Instance.playerRanking != 1)
            this.txt_end.text = "第" + Rankings.Instance.GetPlayerRankingString();
        else
            this.txt_end.text = "第" + SC_LanguageManager.GetText(47);

        Text txt_collect = collectButton.GetComponentInChildren<Text>();
        // A win uses the win sprite and collect text 15, a loss the loss sprite and text 14.
        if (GameManager.Instance.gameWon)
        {
            img_end.sprite = winLossColors.winColor;
            txt_collect.text = SC_LanguageManager.GetText(15);
        }
        else
        {
            img_end.sprite = winLossColors.lossColor;
            txt_collect.text = SC_LanguageManager.GetText(14);
        }
        endScreen.gameObject.SetActive(true);

        // When a large native ad is available it replaces the banner and the watch-ad button is
        // opened.
        if (SdkSystem.Instance.GetBigNativeFlag())
        {
            Debug.Log("显示查看广告按钮");
            SdkSystem.Instance.ShowBigNative();
            SdkSystem.Instance.HideBanner();
            LookAdvertising.Instance.OpenButton();
        }
        else
        {
            Debug.Log("不显示查看广告按钮");
        }
        Invoke("InvokeInters", 0.8f);

        coin_global_hud.gameObject.SetActive(true);

        go_recordLine.SetActive(false);
        // Stops Update from bringing the current-jump marker back while the end screen is shown.
        canDisplayCurrentLongJumpValue = false;
        go_cur_long_jump.SetActive(false);
        // Started by name, with the state as its argument, so that ResetUI and ClickCollect can
        // stop it by the same name.
        StartCoroutine("DisplayEnding", _state_called);
    }

    /// <summary>
    /// Plays the end screen in two phases. The placement panel slides in first. The jump and coin
    /// rows then slide in while growing from a fifth of their height back to full, after which the
    /// multiplied coin value is shown and the collect button pops in.
    /// </summary>
    IEnumerator DisplayEnding(SC_DailyMission.e_statecalled _state_called)
    {
        destinationPositionPlacement = t_placement.position;
        destinationPositionJump = t_jump.position;
        destinationPositionCoins = t_coins.position;
        destinationPositionShare = t_share.position;

        t_placement.position = t_placementInitial.position;
        t_jump.position = t_jumpInitial.position;
        t_coins.position = t_coinsInitial.position;
        t_share.position = t_shareInitial.position;

        //Hide bottom elements
        t_jump.gameObject.SetActive(false);
        t_coins.gameObject.SetActive(false);
        t_share.gameObject.SetActive(false);

        // Dividing y by 5 and later multiplying the shrunk scale by 5 returns the rows to their
        // starting height; a y of 1 goes to 0.2 and back to 1.
        float yScaleChanger = 5;
        Vector3 scalingGoalJumpSmall = new Vector3(t_jump.localScale.x, t_jump.localScale.y / yScaleChanger, t_jump.localScale.z);
        Vector3 scalingGoalCoinsSmall = new Vector3(t_coins.localScale.x, t_coins.localScale.y / yScaleChanger, t_coins.localScale.z);

        //Hide bottom elements
        t_jump.localScale = scalingGoalJumpSmall;
        t_coins.localScale = scalingGoalCoinsSmall;

        float _f_timer = 0;
        // _f_timer advances by scaled deltaTime times the speed, so a speed of 1 takes about one
        // second; the curve shapes the motion, and the position is snapped to the target
        // afterwards.
        while (_f_timer < 1)
        {

            _f_timer += Time.deltaTime * speedMoveUiElementBig;
            float t = curveMoveUiElementBig.Evaluate(_f_timer);

            t_placement.position = Vector3.Lerp(t_placementInitial.position, destinationPositionPlacement, t);
            yield return null;
        }
        t_placement.position = destinationPositionPlacement;


        // The jump row is shown only for win and loss calls; the coin row is always shown.
        if (_state_called == SC_DailyMission.e_statecalled.onWin || _state_called == SC_DailyMission.e_statecalled.onLoss)
            t_jump.gameObject.SetActive(true);
        t_coins.gameObject.SetActive(true);

        Vector3 scalingGoalJumpBig = new Vector3(t_jump.localScale.x, t_jump.localScale.y * yScaleChanger, t_jump.localScale.z);
        Vector3 scalingGoalCoinsBig = new Vector3(t_coins.localScale.x, t_coins.localScale.y * yScaleChanger, t_coins.localScale.z);

        _f_timer = 0;
        while (_f_timer < 1)
        {

            _f_timer += Time.deltaTime * speedMoveUiElementSmall;
            float t = curveMoveUiElementSmall.Evaluate(_f_timer);

            t_jump.position = Vector3.Lerp(t_jumpInitial.position, destinationPositionJump, t);
            t_coins.position = Vector3.Lerp(t_coinsInitial.position, destinationPositionCoins, t);

            t_jump.localScale = Vector3.Lerp(scalingGoalJumpSmall, scalingGoalJumpBig, t);
            t_coins.localScale = Vector3.Lerp(scalingGoalCoinsSmall, scalingGoalCoinsBig, t);
            yield return null;
        }

        t_jump.position = destinationPositionJump;
        t_coins.position = destinationPositionCoins;

        t_jump.localScale = scalingGoalJumpBig;
        t_coins.localScale = scalingGoalCoinsBig;

        // The collected-coin label text is parsed back to a number and multiplied, so 120 with a
        // multiplier of 3 shows 360. long.Parse throws if the label is not a plain number, and the
        // collect button then never pops.
        txt_coinMultiplyBtn.text = (long.Parse(txt_coincollected.text) * MultiplyCoinEarn.Multiplier).ToString();

        Loader.ShowCrossPromoSquare(rect_crossPromoSquare.position);
        yield return StartCoroutine(ObjectPop(0.3f, collectButton));
    }

    /// <summary>
    /// Starts the coin animation and notifies listeners before hiding anything. It then stops the
    /// end animation so it cannot re-show the collect button, and swaps the native ad back for the
    /// banner.
    /// </summary>
    public void ClickCollect()
    {
        CoinAnimation.LaunchCoinAnimation();
        OnClickCollect?.Invoke();

        StopCoroutine("DisplayEnding");

        collectButton.gameObject.SetActive(false);

        LogoFacebook.gameObject.SetActive(false);
        LogoInstagram.gameObject.SetActive(false);
        btnMultiply.gameObject.SetActive(false);

        if (SC_SaveManager.saveContainer.b_vibrationsOn)
        {
            MMVibrationManager.Haptic(HapticTypes.Failure, false);
        }

        LookAdvertising.Instance.gameObject.SetActive(false);
        SdkSystem.Instance.HideBigNative();
        SdkSystem.Instance.ShowBanner("1");

    }

    void UpdateProgression(int currentLevel)
    {
        txt_currentLevel.text = currentLevel.ToString();
        txt_nextLevel.text = (currentLevel + 1).ToString();
    }

    /// <summary>
    /// Formats the count into the HUD. Below 1000 it is shown in full; 12340 shows "12.34K", 123456
    /// shows "123.5K" and 2500000 shows "2.5M". Negative counts fall into the first branch, and the
    /// decimal separator follows the current culture.
    /// </summary>
    public void UpdateCoinsHud(int coinCount)
    {
        if (coinCount < 1000)
        {
            txt_hud_coinsCount.text = coinCount.ToString();
        }
        else if (coinCount > 999 && coinCount < 100000)
        {
            txt_hud_coinsCount.text = (coinCount / 1000.0).ToString("0.##K");
        }
        else if (coinCount > 99999 && coinCount < 1000000)
        {
            txt_hud_coinsCount.text = (coinCount / 1000.0).ToString("0.#K");
        }
        else if (coinCount > 999999)
        {
            txt_hud_coinsCount.text = (coinCount / 1000000.0).ToString("0.##M");
        }
    }

    /// <summary>
    /// With current set, the GameManager's collected total is shown and coinCount is ignored.
    /// </summary>
    public void UpdateCollectedCoinsHud(int coinCount = 0, bool current = false)
    {
        if (current)
            txt_coincollected.text = GameManager.Instance.collectedCoins.ToString();//當前金幣        
        else
            txt_coincollected.text = coinCount.ToString();

    }

    public RectTransform GetCoinsCountImg()
    {
        return Img_hud_coinsCount;
    }

    /// <summary>
    /// Nothing changes before startTimeToLow. After that the alpha is 1 minus the elapsed share of
    /// the whole duration, so with a duration of 2 and a start of 1 it jumps to 0.5 and then fades
    /// to 0.
    /// </summary>
    IEnumerator LowerOpacity(Text text, float animDuration, float startTimeToLow)
    {
        float elapsedTime = 0f;
        while (elapsedTime <= animDuration)
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime >= startTimeToLow)
            {
                float opacity = Mathf.Lerp(1, 0, elapsedTime / (animDuration));
                text.color = new Color(text.color.r, text.color.g, text.color.b, opacity);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Activates the object and drives a uniform scale from animationPop over real time, so it
    /// ignores the time scale. It always ends at scale one, whatever the object's scale was before.
    /// </summary>
    public IEnumerator ObjectPop(float duration, Transform _t_Object)
    {
        _t_Object.gameObject.SetActive(true);
        float StartTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup <= StartTime + duration)
        {
            float size = 1 * animationPop.Evaluate((Time.realtimeSinceStartup - StartTime) / duration);
            _t_Object.localScale = new Vector3(size, size, size);
            yield return null;
        }
        _t_Object.localScale = Vector3.one;
    }

    /// <summary>
    /// A reference holder: the caller keeps the instance and sets key to true to ask a running
    /// BumpyPermanent to stop, which a plain bool argument could not do.
    /// </summary>
    public class MyKey
    {
        public bool key;

        public MyKey(bool someKey = false)
        {
            key = someKey;
        }
    }

    /// <summary>
    /// Swings the scale between minValue and maxValue times the starting scale, adding or removing
    /// speed units per real second on every axis. Only x is compared, so non-uniform scales drift
    /// by equal amounts per axis. With a start of 1, limits of 0.9 and 1.1 and a speed of 0.5, each
    /// full swing takes about 0.4 s.
    /// </summary>
    public IEnumerator BumpyPermanent(float delay, float minValue, float maxValue, float speed, bool goingUpFirst, MyKey keyToStop, Transform _t_Object)
    {
        if (delay > 0)
            yield return new WaitForSecondsRealtime(delay);

        Vector3 initialScale = _t_Object.localScale;
        Vector3 maxScale = initialScale * maxValue;
        Vector3 minScale = initialScale * minValue;

        bool goingUp = goingUpFirst;
        bool askedToStop = false;

        while (true)
        {
            Vector3 scale = _t_Object.localScale;

            if (keyToStop.key || askedToStop)
            {
                // On the first stop frame the direction is turned toward the starting scale; after
                // that the loop keeps moving until it reaches or passes that scale.
                if (!askedToStop)
                {
                    if (scale.x > initialScale.x)
                    {
                        goingUp = false;
                    }
                    else if (scale.x < initialScale.x)
                    {
                        goingUp = true;
                    }
                }

                askedToStop = true;

                if (goingUp)
                {
                    if (scale.x >= initialScale.x)
                    {
                        break;
                    }
                    else
                    {
                        scale += Vector3.one * Time.unscaledDeltaTime * speed;
                    }
                }
                else
                {
                    if (scale.x <= initialScale.x)
                    {
                        break;
                    }
                    else
                    {
                        scale -= Vector3.one * Time.unscaledDeltaTime * speed;
                    }
                }
            }
            else
            {
                if (goingUp)
                {
                    if (scale.x >= maxScale.x)
                    {
                        goingUp = false;
                        scale -= Vector3.one * Time.unscaledDeltaTime * speed;
                    }
                    else
                    {
                        scale += Vector3.one * Time.unscaledDeltaTime * speed;
                    }
                }
                else
                {
                    if (scale.x <= minScale.x)
                    {
                        goingUp = true;
                        scale += Vector3.one * Time.unscaledDeltaTime * speed;
                    }
                    else
                    {
                        scale -= Vector3.one * Time.unscaledDeltaTime * speed;
                    }
                }
            }

            _t_Object.localScale = scale;
            yield return null;
        }

        // The final snap removes the overshoot left by the last step.
        _t_Object.localScale = initialScale;

        Debug.Log("BREAKING FROM COROUTINE (BUMPY)");
    }

    /// <summary>
    /// Hides the object and sets its alpha to 0 at once, then waits delay real seconds before
    /// showing it and fading it in through animationFade. The object needs a CanvasRenderer,
    /// otherwise SetAlpha throws before the wait.
    /// </summary>
    public IEnumerator ObjectEnableAndFadeIn(float delay, float duration, Transform _t_Object)
    {
        _t_Object.gameObject.SetActive(false);
        CanvasRenderer cR = _t_Object.GetComponent<CanvasRenderer>();
        cR.SetAlpha(0f);
        yield return new WaitForSecondsRealtime(delay);
        _t_Object.gameObject.SetActive(true);

        float StartTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup <= StartTime + duration)
        {
            cR.SetAlpha(1 * animationFade.Evaluate((Time.realtimeSinceStartup - StartTime) / duration));
            yield return null;
        }
        cR.SetAlpha(1);
    }

    #region Ad Related
    [Header("Ad Related")]
    [SerializeField] private DeathScreenReviveOrSkip DeathReviveSkip;
    #endregion


}
