// Scene 1, the main UI (built after WorldScene): start screen, HUD, coins, end screen, settings,
// revive screen, wheel of fortune, coin effects and the long-jump markers, with UIManager.
using UnityEngine;
using UnityEngine.UI;

public static class MainUiScene
{
    /// <summary>
    /// Assigned during Build and null until this scene is built. ShopScene checks for that null.
    /// </summary>
    public static UIManager uiManager;

    public static void Build()
    {
        var pop = AnimationCurve.EaseInOut(0, 0, 1, 1);
        // Rises from 0 to 1 at the midpoint and falls back to 0 at the end.
        var bump = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        var canvas = Kit.Ui<Canvas>("MainCanvas", null);
        var root = canvas.transform;
        var ui = uiManager = canvas.gameObject.AddComponent<UIManager>();
        ui.animationPop = ui.animationFade = pop;
        // Built without a parent and kept as the one prefab that both coin effects spawn.
        var coinPrefab = Kit.Prefab(Kit.Ui<Image>("CoinPiece", null).gameObject);

        // Start screen
        var start = Panel("StartScreen", root);
        // The click sound plays before StartGame runs.
        Kit.Loc("PlayLabel", Kit.Button("PlayButton", start, () => { ui.OnClickPlayButtonSound(); ui.StartGame(); }).transform, 1);
        var wheelCount = Panel("WheelCount", start);
        ui.txt_RaceStartScreen = Kit.Label("RaceText", start);
        ui.txt_WheelCountStartScreen = Kit.Label("WheelCountText", wheelCount);
        Kit.Loc("SettingsLabel", Kit.Button("SettingsButton", start, () => ui.DisplayParameters(true)).transform, 4);
        Kit.Loc("ShopLabel", Kit.Button("ShopButton", start, () => SC_ShopScreen.Instance.Show_ShopScreen(true)).transform, 3);
        Kit.Loc("DailyMissionsLabel", Kit.Button("DailyMissionsButton", start, () => SC_DailyMission.instance.OpenDailyMissionsButton()).transform, 9);
        var doubleCoins = Kit.Ui<Image>("DoubleCoinsButton", start);
        // The click goes to AdRequest on a StartScreenDoubleCoinGain added to this same object.
        doubleCoins.gameObject.AddComponent<Button>().onClick.AddListener(doubleCoins.gameObject.AddComponent<StartScreenDoubleCoinGain>().AdRequest);
        doubleCoins.gameObject.SetActive(false); // UIManager.enableWatchVidioButton shows it once a video is ready
        Kit.Ui<MoreGame>("MoreGamesButton", start).gameObject.AddComponent<Button>();

        // HUD and coins
        var hud = Panel("Hud", root);
        var tap = Kit.Ui<TapToPlay>("TapToPlay", hud);
        Kit.Set(tap, "_tapToPlay", tap.gameObject.AddComponent<Animator>());
        var tapText = Kit.Label("TapToPlayText", tap.transform);
        // Kit.Set returns its target, so the nested calls set both fields on the one
        // PlayAnimationCurve.
        Kit.Set(Kit.Set(tapText.gameObject.AddComponent<PlayAnimationCurve>(), "textToBlink", tapText), "curve", AnimationCurve.Linear(0, 0, 1, 1));
        var rank = Kit.Ui<PlayerRank>("PlayerRank", hud);
        rank.Curve = bump;
        Kit.Set(rank, "playerPosition", Kit.Label("PlayerRankText", rank.transform));
        var progression = Kit.Ui<Image>("LevelProgression", hud);
        var coinsHud = Panel("CoinsHud", root);
        var coinsIcon = Kit.Ui<RectTransform>("CoinsIcon", coinsHud);

        // End screen: active in the scene so its scripts wake; ResetUI hides it at launch.
        var end = Panel("EndScreen", root);
        var placement = Panel("Placement", end);
        var jump = Panel("JumpPanel", end);
        var coinsPanel = Panel("CoinsPanel", end);
        var longJump = Kit.Ui<LongJump>("LongJump", root);
        var longJumpEnd = Kit.Label("LongJumpEndText", jump);
        longJumpEnd.gameObject.AddComponent<SC_text_highscore>();
        Kit.Set(longJump, "myText", Kit.Label("LongJumpText", longJump.transform));
        Kit.Set(longJump, "myTextEndScreen", longJumpEnd);
        var collect = Kit.Button("CollectButton", end, ui.ClickCollect);
        collect.gameObject.AddComponent<CanvasRenderer>();
        collect.gameObject.AddComponent<Text>();
        // Created with no handler; the ad request is added as a listener on the next line.
        var multiply = Kit.Button("MultiplyButton", end, null);
        multiply.onClick.AddListener(multiply.gameObject.AddComponent<EndScreenMultiplyGain>().AdRequest);
        var multiplyCoins = multiply.gameObject.AddComponent<MultiplyCoinEarn>();
        Kit.Set(multiplyCoins, "TxtMultiplyLetter", Kit.Label("MultiplyLetter", multiply.transform));
        Kit.Set(multiplyCoins, "TxtMultiplyNumber", Kit.Label("MultiplyNumber", multiply.transform));
        var nativeAd = Kit.Ui<LookAdvertising>("NativeAdButton", root);
        nativeAd.gameObject.AddComponent<Button>();

        // Settings
        var settings = Panel("SettingsScreen", root, false);
        Kit.Loc("SettingsTitle", settings, 4);
        var sound = Toggle("SoundToggle", settings, 5, ui.EnableSound);
        var vibration = Toggle("VibrationToggle", settings, 6, ui.EnableVibration);
        Kit.Button("FacebookButton", settings, ui.OnclickOpenFacebookPage);
        Kit.Button("InstagramButton", settings, ui.OnclickOpenInstagramPage);
        Kit.Loc("SettingsCloseLabel", Kit.Button("SettingsCloseButton", settings, () => ui.DisplayParameters(false)).transform, 11);

        // Death screen: the script stays on an active object, its screen starts hidden (Awake).
        var death = Kit.Ui<DeathScreenReviveOrSkip>("DeathScreen", root);
        var deathPanel = Panel("DeathScreenPanel", death.transform);
        var timer = Panel("ReviveTimer", deathPanel);
        var revive = Kit.Button("ReviveButton", deathPanel, death.AdRequest);
        Kit.Loc("ReviveLabel", revive.transform, 10);
        var noThanks = Kit.Button("NoThanksReviveButton", deathPanel, death.Failure);
        noThanks.gameObject.AddComponent<CanvasRenderer>();
        Kit.Loc("NoThanksLabel", noThanks.transform, 7);
        Set(death, "screen", deathPanel.gameObject, "timerGameObject", timer.gameObject, "timerImage", Kit.Ui<Image>("TimerImage", timer),
            "timerText", Kit.Label("TimerText", timer), "reviveGameObject", revive.gameObject, "noThanksGameObject", noThanks.gameObject);
        Kit.Fill(death);

        // Wheel of fortune: hidden until GameManager shows it; GameManager pops its "PopupParent".
        var wheelScreen = Panel("WheelOfFortuneScreen", root, false);
        var wheel = wheelScreen.gameObject.AddComponent<WheelOfFortuneManager>();
        var popup = Panel("PopupParent", wheelScreen);
        Kit.Loc("WheelTitle", popup, 16).GetComponent<SC_LanguageClient>().replace = true;
        wheel.Spinner = Kit.Obj("Spinner", popup);
        wheel.spinDuration = 3f;
        wheel.animCurve = pop;
        wheel.CoinValueGreen = 100;
        wheel.CoinValueYellow = 50;
        wheel.CoinValueBlue = 250;
        wheel.SpinButton = Kit.Button("SpinButton", popup, wheel.SelectRandomReward);
        // The code shows its SpinAgainButton after every first spin; the choices panel (nothanks)
        // fades in then too, with a second spin of its own and No thanks.
        wheel.SpinAgainButton = Kit.Button("SkinSpinAgainButton", popup, wheel.Success);
        var choices = Kit.Ui<Image>("WheelChoices", popup);
        wheel.nothanks = choices.transform;
        // This button and SkinSpinAgainButton both call wheel.Success.
        Kit.Button("SpinAgainButton", choices.transform, wheel.Success);
        Kit.Loc("WheelNoThanksLabel", Kit.Button("WheelNoThanksButton", choices.transform, wheel.NoThanks).transform, 7);
        Kit.Fill(choices.gameObject.AddComponent<spinagain>());
        wheel.NewSkinPanel = Panel("NewSkinPanel", popup).gameObject;
        wheel.SkinIcon = Kit.Ui<Image>("SkinIcon", wheel.NewSkinPanel.transform);
        Kit.Loc("WheelUnlockSkinLabel", Kit.Button("WheelUnlockSkinButton", wheel.NewSkinPanel.transform, () => wheel.UnlockSkin(true)).transform, 11);
        wheel.BlueRewardPanelSkin = Panel("BlueRewardPanelSkin", popup).gameObject;
        wheel.SkinRewardIcon = Kit.Ui<Image>("SkinRewardIcon", wheel.BlueRewardPanelSkin.transform);
        wheel.Noadtext = Panel("NoAdText", popup, false).gameObject;
        Kit.Fill(wheel);
        // Kit.Fill put a placeholder in skinbutton. DestroyImmediate removes it at once rather
        // than at the end of the frame.
        Object.DestroyImmediate(wheel.skinbutton.gameObject);
        wheel.skinbutton = null; // the wheel finds it in the shop's page 3 when it opens

        // Coin effects
        var coinAnim = Kit.Ui<CoinAnimation>("CoinAnimation", root);
        Set(coinAnim, "parentCoinAnimation", coinAnim.transform, "piecePrefab", coinPrefab.GetComponent<RectTransform>(), "endPositionCoins", coinsIcon,
            "canvas", canvas, "animCurveDisplay", pop, "animCurveMove", pop);
        var coinFx = Kit.Ui<SC_CoinsEffectsV2>("CoinsEffects", root);
        Kit.Set(coinFx, "t_CoinsEffectParent", coinFx.transform);
        coinFx.PiecePrefab = coinPrefab;
        coinFx.Ui_Canvas = canvas;
        var follow = Kit.Ui<CoinFollow>("CoinFollow", root);
        follow.t_CoinParent = Kit.Ui<RectTransform>("CoinFollowParent", follow.transform);
        follow._image = Kit.Ui<Image>("CoinFollowIcon", follow.t_CoinParent);
        follow._txt = Kit.Label("CoinFollowText", follow.t_CoinParent);
        Set(follow, "_text", follow._txt, "ac_coin_apparition", pop);
        var overlay = Kit.Ui<Image>("FadeOverlay", root);
        overlay.gameObject.SetActive(false);

        // Long-jump markers, placed in the world by UIManager.
        var world = Kit.Add<Canvas>("WorldCanvas").transform;
        ui.go_recordLine = Kit.Label("RecordLine", world).gameObject;
        ui.go_cur_long_jump = Kit.Label("CurrentLongJump", world).gameObject;

        var doubleLogo = Kit.Obj("WatchLogo", doubleCoins.transform);
        Set(ui, "startScreen", start, "endScreen", end, "txt_end", Kit.Label("EndTitle", placement), "img_end", Kit.Ui<Image>("EndBanner", end),
            "collectButton", collect.transform, "btnDoubleCoin", doubleCoins, "LogoWatchBtn", doubleLogo.transform,
            "txtTimer", Kit.Label("DoubleCoinsTimer", doubleCoins.transform, "10:00"), "winLossColors", Kit.Asset<WinLossColors>("WinLossColors"),
            "overlayAlphaColor", overlay, "t_HudScreen", hud, "txt_currentLevel", Kit.Label("CurrentLevel", hud), "txt_nextLevel", Kit.Label("NextLevel", hud),
            "LevelProgression", progression, "DrapeauProgression", Kit.Ui<RectTransform>("ProgressFlag", hud),
            "StartPos", Kit.Ui<RectTransform>("ProgressStart", hud), "EndPos", Kit.Ui<RectTransform>("ProgressEnd", hud),
            "coin_global_hud", coinsHud, "txt_coincollected", Kit.Label("CollectedCoins", coinsPanel, "0"),
            "txt_hud_coinsCount", Kit.Label("CoinsCount", coinsHud), "Img_hud_coinsCount", coinsIcon,
            "txt_coinMultiplyBtn", Kit.Label("MultiplyCoins", multiply.transform), "_tapToPlay", tap,
            "t_placement", placement, "t_jump", jump, "t_coins", coinsPanel, "t_share", Panel("SharePanel", end),
            "t_placementInitial", Panel("PlacementStart", end), "t_jumpInitial", Panel("JumpStart", end),
            "t_coinsInitial", Panel("CoinsStart", end), "t_shareInitial", Panel("ShareStart", end),
            "curveMoveUiElementBig", pop, "curveMoveUiElementSmall", pop, "btnMultiply", multiply.transform,
            "parametersScreens", settings, "toggleSound", sound, "toggleVibration", vibration,
            "PopUpNotationScreen", Panel("PopUpNotationScreen", root, false), "DeathReviveSkip", death);
        ui.whellOfFortuneScreen = wheelScreen.gameObject;
        ui.coin_follow = follow;
        ui.rect_crossPromoSquare = Kit.Ui<RectTransform>("CrossPromoSquare", end);
        ui._endCoinsRewoard = multiply.gameObject;
        ui._doubleCoins = doubleCoins.gameObject;
        ui._recive = revive.gameObject;
        // Read after Kit.Fill(death), so the field already holds whatever Fill gave it. The cast
        // throws if it holds anything other than a GameObject.
        ui._skipbutton = (GameObject)Kit.Get(death, "skipGameObject");
        // Runs after every explicit assignment above.
        Kit.Fill(ui);

        // WorldScene builds GameManager first. When it is missing, these three objects are kept
        // only on UIManager.
        var gm = Object.FindObjectOfType<GameManager>();
        if (gm != null)
        {
            gm._endCoinsRewoard = ui._endCoinsRewoard;
            gm._doubleCoins = ui._doubleCoins;
            gm._recive = ui._recive;
        }
    }

    /// <summary>
    /// Panels are active unless told otherwise; pass false for screens that open later.
    /// </summary>
    static RectTransform Panel(string name, Transform parent, bool active = true)
    {
        var t = Kit.Ui<RectTransform>(name, parent);
        t.gameObject.SetActive(active);
        return t;
    }

    /// <summary>
    /// A toggle that starts on, with a label from the given text id.
    /// </summary>
    static Toggle Toggle(string name, Transform parent, int label, UnityEngine.Events.UnityAction<bool> onChange)
    {
        var t = Kit.Ui<Toggle>(name, parent);
        t.isOn = true;
        // The listener is added after isOn is set, so setting the starting value never calls
        // onChange.
        t.onValueChanged.AddListener(onChange);
        Kit.Loc(name + "Label", t.transform, label);
        return t;
    }

    /// <summary>
    /// Takes alternating field names and values; for example, ("screen", panel, "timerText", label)
    /// makes two Kit.Set calls. An odd count throws IndexOutOfRangeException at the last name, and
    /// a name that is not a string throws InvalidCastException.
    /// </summary>
    static void Set(object target, params object[] pairs)
    {
        for (int i = 0; i < pairs.Length; i += 2) Kit.Set(target, (string)pairs[i], pairs[i + 1]);
    }
}
