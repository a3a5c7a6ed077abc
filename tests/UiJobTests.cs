/*
 * Plays through the death, revive and end-of-race screens, the double and multiply coin videos,
 * the settings toggles, the social links, the ads, the more-games and exit controls, the Android
 * message receiver and the debug keys. Fall starts a race that ends in a fall either past or
 * before half the level, and most tests build on it. Ad and platform effects are read from
 * counters and flags on AndroidActivityStandIn, and restarts use repeated Sandbox.Run calls on one
 * save.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiJobTests
{
    // Play, then swing from grip to grip three times (past half the level) or let go too soon on the first, and fall into the Ground.
    static void Fall(bool pastHalf)
    {
        // Neither branch waits for the fall itself; callers poll for the screens that follow it.
        Play.Launch();
        Play.Do("click PlayButton");
        if (pastHalf) Play.Swing(3);
        else
        {
            Play.Until(() => UIManager.Instance.TutorialRunning, 5);
            Play.Do("press;wait 0.4;release");
        }
    }


    [Fact]
    public void Dying_past_half_the_level_offers_a_revive_video_that_puts_the_player_back_in_the_race()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            AndroidActivityStandIn.VideoReady = false;
            Fall(pastHalf: true);
            // The result is not asserted. This only waits until the fall has turned triggering
            // off.
            Play.Until(() => !MainCharacter.Instance.CanTrigger, 15);
            AndroidActivityStandIn.VideoReady = true; // the video loads during the 2 s before the revive screen
            Assert.True(Play.Until(() => Play.Find("DeathScreenPanel") != null, 15));
            Assert.NotNull(Play.Find("ReviveButton"));
            // The revive screen pauses the game with timeScale 0. After a further 2.2 s the timer
            // text must read 8s.
            Assert.Equal(0f, Time.timeScale);
            Play.Do("wait 2.2");
            Assert.Equal("8s", Play.Text("TimerText"));
            // Reviving plays one video and closes the panel. It also turns triggers back on, puts
            // the player above y 50 and resumes time.
            Play.Do("click ReviveButton;wait 0.1");
            Assert.Equal(1, AndroidActivityStandIn.RewardedVideoCount);
            Assert.Null(Play.Find("DeathScreenPanel"));
            Assert.True(MainCharacter.Instance.CanTrigger);
            Assert.True(MainCharacter.Instance.transform.position.y > 50);
            Assert.Equal(1f, Time.timeScale);
        });
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Fall(pastHalf: true);
            Assert.True(Play.Until(() => Play.Find("DeathScreenPanel") != null, 15));
            // The skip-level path is driven by calling the screen's methods directly,
            // InitButton_SkipLevel first and then AdRequest. Half a second later the new save's
            // level count is 1.
            DeathScreenReviveOrSkip._instance.InitButton_SkipLevel();
            DeathScreenReviveOrSkip._instance.AdRequest();
            Play.Do("wait 0.5");
            Assert.Equal(1, Play.Save.i_levels);
        });
    }

    [Fact]
    public void No_thanks_or_the_end_of_the_revive_timer_ends_the_race()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Fall(pastHalf: true);
            // NoThanksReviveButton is polled for up to 20 s. Clicking it goes straight to the
            // missions screen with time running again.
            Play.Until(() => Play.Find("NoThanksReviveButton") != null, 20);
            Play.Do("click NoThanksReviveButton");
            Assert.Null(Play.Find("DeathScreenPanel"));
            Assert.NotNull(Play.Find("DailyMissionNextButton"));
            Assert.Equal(1f, Time.timeScale);
        });
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Fall(pastHalf: true);
            Play.Until(() => Play.Find("DeathScreenPanel") != null, 15);
            // Left alone, the panel must close by itself within 10.5 s. It leads to the missions
            // screen with no video played and triggers still off.
            Assert.True(Play.Until(() => Play.Find("DeathScreenPanel") == null, 10.5f));
            Assert.NotNull(Play.Find("DailyMissionNextButton"));
            Assert.False(MainCharacter.Instance.CanTrigger);
            Play.Do("click DailyMissionNextButton");
            Assert.NotNull(Play.Find("EndScreen"));
            Assert.Equal(0, AndroidActivityStandIn.RewardedVideoCount);
        });
    }

    [Fact]
    public void Dying_before_half_the_level_ends_the_race_without_a_revive_screen()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Fall(pastHalf: false);
            // The poll ends on whichever screen comes first, so a revive screen fails the next
            // assert instead of timing out. The 3 s wait checks that it does not come later
            // either.
            Assert.True(Play.Until(() => Play.Find("DailyMissionNextButton") != null || Play.Find("DeathScreenPanel") != null, 15));
            Assert.Null(Play.Find("DeathScreenPanel"));
            Assert.True(MainCharacter.Instance.transform.position.z < EndLevel.Instance.transform.position.z / 2);
            Play.Do("wait 3");
            Assert.Null(Play.Find("DeathScreenPanel"));
        });
    }

    [Fact]
    public void Double_coins_video_gives_ten_minutes_of_two_coins_a_pick_resumed_after_a_restart()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Play.Launch();
            // The value is written with SC_SaveManager.Save, so the next Run starts in that group.
            Play.Save.ab_testing_class.f_ab_testing_value = 0; // the A/B group "normal", whose levels have coins
            SC_SaveManager.Save();
        });
        Sandbox.Run(() =>
        {
            Play.Launch();
            // One second into the ten minutes, the timer reads 09:5x and the button is disabled.
            Play.Do("click DailyMissionOkButton;click DoubleCoinsButton;wait 1");
            Assert.True(UIManager.Instance.isDouble);
            Assert.StartsWith("09:5", Play.Text("DoubleCoinsTimer"));
            Assert.False(Play.Find("DoubleCoinsButton").GetComponent<Button>().enabled);
            Play.Do("click PlayButton;wait 0.5");
            // A coin is moved onto the player so that it is picked up. One pick must count 2.
            UnityEngine.Object.FindObjectOfType<Coin>().transform.position = MainCharacter.Instance.transform.position;
            Play.Do("wait 0.1");
            Assert.Equal(2, GameManager.Instance.collectedCoins);
            // Shifting the saved start 4 minutes earlier must make the restarted timer read 05:5x.
            Play.Save.s_date_double_coin = DateTime.Parse(Play.Save.s_date_double_coin).AddMinutes(-4).ToString();
            SC_SaveManager.Save();
        });
        Sandbox.Run(() =>
        {
            Play.Launch();
            Assert.True(UIManager.Instance.isDouble);
            Assert.StartsWith("05:5", Play.Text("DoubleCoinsTimer"));
            // A start 10 minutes ago means the period is over. isDouble is false and the button
            // works again.
            Play.Save.s_date_double_coin = DateTime.Now.AddMinutes(-10).ToString();
            SC_SaveManager.Save();
        });
        Sandbox.Run(() =>
        {
            Play.Launch();
            Assert.False(UIManager.Instance.isDouble);
            Assert.True(Play.Find("DoubleCoinsButton").GetComponent<Button>().enabled);
        });
    }

    [Fact]
    public void Multiply_video_on_the_end_screen_multiplies_the_round_coins_by_the_rolled_factor()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Fall(pastHalf: false);
            Play.Until(() => Play.Find("DailyMissionNextButton") != null, 15);
            // A fall before half the level gives no revive. The end screen rolls its multiplier
            // during the 2.5 s wait.
            Play.Do("click DailyMissionNextButton;wait 2.5");
            // Worked example: 4 round coins with factor 3 must show X3 and 12, and after the video
            // the save gains 12.
            int coins = GameManager.Instance.collectedCoins, m = MultiplyCoinEarn.Multiplier, before = Play.Save.i_Coins;
            Assert.Contains(m, new[] { 2, 3, 5 });
            Assert.Equal("X" + m, Play.Text("MultiplyNumber"));
            Assert.Equal((coins * m).ToString(), Play.Text("MultiplyCoins"));
            Play.Do("click MultiplyButton;wait 3");
            Assert.Equal(1, AndroidActivityStandIn.RewardedVideoCount);
            Assert.Equal(before + coins * m, Play.Save.i_Coins);
            // After the payout, the live total must match the save.
            Assert.Equal(Play.Save.i_Coins, GameManager.Instance.currentCoins);
            while (MultiplyCoinEarn.Multiplier != 5) MultiplyCoinEarn.RandomMultiplier();
            // RandomMultiplier is called until it rolls 5, and the letter text is then checked for
            // that factor.
            Assert.Equal("五倍奖励", ((Text)Kit.Get(MultiplyCoinEarn.instance, "TxtMultiplyLetter")).text);
        });
    }

    [Fact]
    public void Sound_and_vibration_toggles_are_saved_and_kept_after_a_restart()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Play.Launch();
            // Both toggles turn off in the save at once, and muting sets AudioListener.volume to
            // 0.
            Play.Do("click SettingsButton;click SoundToggle;click VibrationToggle");
            Assert.False(Play.Save.b_soundsOn);
            Assert.False(Play.Save.b_vibrationsOn);
            Assert.Equal(0f, AudioListener.volume);
            Play.Do("click SettingsCloseButton");
            Assert.Null(Play.Find("SettingsScreen"));
        });
        Sandbox.Run(() =>
        {
            // After the restart, the off state is applied before any screen opens.
            Play.Launch();
            Assert.False(Play.Save.b_soundsOn || Play.Save.b_vibrationsOn);
            Assert.Equal(0f, AudioListener.volume);
            // DailyMissionOkButton comes first because the second launch shows the missions
            // screen.
            Play.Do("click DailyMissionOkButton;click SettingsButton");
            Assert.False(Play.Find("SoundToggle").GetComponent<Toggle>().isOn);
            Assert.False(Play.Find("VibrationToggle").GetComponent<Toggle>().isOn);
            // Turning sound back on writes true to the save and restores volume 1.
            Play.Do("click SoundToggle");
            Assert.True(Play.Save.b_soundsOn);
            Assert.Equal(1f, AudioListener.volume);
        });
    }

    [Fact]
    public void Facebook_and_Instagram_open_the_app_link_then_the_web_page()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Play.Launch();
            // Each button opens the app link first and, about a second later, the web page. The
            // 1.1 s waits let that second URL be added before the next check, giving four URLs in
            // order.
            Play.Do("click SettingsButton;click FacebookButton");
            Assert.Equal(new[] { "fb://profile/503287153144438" }, Application.openedUrls);
            Play.Do("wait 1.1;click InstagramButton");
            Assert.Equal(new[] { "fb://profile/503287153144438", "https://www.facebook.com/telbetorgames", "instagram://user?username=telbetor" }, Application.openedUrls);
            Play.Do("wait 1.1");
            Assert.Equal("https://www.instagram.com/telbetor/", Application.openedUrls.Last());
            Assert.Equal(4, Application.openedUrls.Count);
        });
    }

    [Fact]
    public void Banner_native_ad_and_interstitial_follow_the_race_to_the_end_screen()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            // During the race the banner shows and the native ad does not. The end screen swaps
            // the banner for the native ad.
            Fall(pastHalf: false);
            Assert.True(AndroidActivityStandIn.BannerShown);
            Assert.Null(Play.Find("NativeAdButton"));
            Play.Until(() => Play.Find("DailyMissionNextButton") != null, 15);
            Play.Do("click DailyMissionNextButton");
            Assert.True(AndroidActivityStandIn.NativeShown);
            Assert.False(AndroidActivityStandIn.BannerShown);
            Assert.Equal(0, AndroidActivityStandIn.InterstitialCount);
            // Clicking the native ad button shows one interstitial and runs one native check.
            // Collect then hides the native ad and brings back the banner.
            Play.Do("wait 1;click NativeAdButton");
            Assert.Equal(1, AndroidActivityStandIn.InterstitialCount);
            Assert.Equal(1, AndroidActivityStandIn.NativeCheckCount);
            Play.Do("wait 1.5;click CollectButton");
            Assert.Null(Play.Find("NativeAdButton"));
            Assert.False(AndroidActivityStandIn.NativeShown);
            Assert.True(AndroidActivityStandIn.BannerShown);
        });
    }

    [Fact]
    public void More_games_shows_on_channel_1007_only_and_Back_opens_the_exit_dialog_where_supported()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            // With the default channel and exit support, MoreGamesButton opens more games and
            // Escape asks to exit.
            Play.Launch();
            Play.Do("click MoreGamesButton;key Escape;wait 0.1");
            Assert.True(AndroidActivityStandIn.MoreGameOpened);
            Assert.True(AndroidActivityStandIn.ExitRequested);
        });
        Sandbox.Run(() =>
        {
            // Channel 1001 without exit support shows no MoreGamesButton, and Escape requests
            // nothing.
            AndroidActivityStandIn.Channel = "1001";
            AndroidActivityStandIn.SupportsExit = false;
            Play.Launch();
            Play.Do("key Escape;wait 0.1");
            Assert.Null(Play.Find("MoreGamesButton"));
            Assert.False(AndroidActivityStandIn.ExitRequested);
        });
    }

    /// <summary>
    /// Login appends each callback name plus a space, so the call order can be read back. The other
    /// listeners keep only the arguments of their last call.
    /// </summary>
    class Login : LoginListener
    {
        public string calls = "";
        public override void InitSDKSuccessful() => calls += "init ";
        public override void InitSDKFail() => calls += "initFail ";
        public override void LoginSuccess() => calls += "login ";
        public override void LoginFail() => calls += "loginFail ";
    }
    class Pay : PayListener
    {
        public string call;
        public override void PayResult(int code, string productId, string orderId) => call = code + " " + productId + " " + orderId;
    }
    class Gift : GiftListener
    {
        public string call;
        public override void onRedeemResult(int propNumber, string propType, string msg) => call = propNumber + " " + propType + " " + msg;
    }
    class Query : QueryGameDataListener
    {
        public string call;
        public override void onResourceResult(string msg) => call = msg;
    }
    class Ad : ADListener
    {
        public string call;
        public override void RewardVideo(string code) => call = code;
    }

    [Fact]
    public void MarReceive_hands_every_message_type_from_Android_to_its_listener()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Play.Launch();
            // The listeners are added as components on a new GameObject and registered with
            // MarReceive before any message is sent.
            var go = new GameObject("Listeners");
            Login login = go.AddComponent<Login>(); Pay pay = go.AddComponent<Pay>(); Gift gift = go.AddComponent<Gift>();
            Query query = go.AddComponent<Query>(); Ad ad = go.AddComponent<Ad>();
            var mar = MarReceive.Instance;
            mar.initLoginListener(login); mar.initPayListener(pay); mar.initGiftListener(gift);
            mar.initQueryGameDataListener(query); mar.initADListener(ad);
            // After types 0 to 4 with an empty msg, the login listener must have seen init,
            // initFail, login and loginFail in that order. Types 5 and 6 carry a JSON object
            // escaped inside msg, whose fields arrive as the pay and gift arguments.
            for (int type = 0; type <= 4; type++) mar.recieveMessageFromAndroid("{\"type\":" + type + ",\"msg\":\"\"}");
            mar.recieveMessageFromAndroid("{\"type\":5,\"msg\":\"{\\\"payResult\\\":1,\\\"productId\\\":\\\"p1\\\",\\\"orderId\\\":\\\"o1\\\"}\"}");
            mar.recieveMessageFromAndroid("{\"type\":6,\"msg\":\"{\\\"propNumber\\\":3,\\\"propType\\\":\\\"coin\\\",\\\"msg\\\":\\\"ok\\\"}\"}");
            // Type 7 reaches the ad listener and type 8 the query listener, each with msg passed
            // as it stands.
            mar.recieveMessageFromAndroid("{\"type\":7,\"msg\":\"1\"}");
            mar.recieveMessageFromAndroid("{\"type\":8,\"msg\":\"config\"}");
            Assert.Equal("init initFail login loginFail ", login.calls);
            Assert.Equal("1 p1 o1", pay.call);
            Assert.Equal("3 coin ok", gift.call);
            Assert.Equal("1", ad.call);
            Assert.Equal("config", query.call);
        });
    }

    [Fact]
    public void Debug_keys_reset_the_race_set_the_level_play_coins_ragdoll_and_jump_ahead()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Play.Launch();
            var player = MainCharacter.Instance;
            // Q, pressed half a second into the race, moves the player past z 100. Space then puts
            // the player back on startPosition with PlayButton showing.
            Play.Do("click PlayButton;wait 0.5;key Q");
            Assert.True(player.transform.position.z > 100);
            Play.Do("key Space");
            Assert.Equal(player.startPosition, player.transform.position);
            Assert.NotNull(Play.Find("PlayButton"));
            // N sets the level to 51, and O then Y bring it to 11. B plays the coin animation and
            // A turns off the animator.
            Play.Do("key N");
            Assert.Equal(51, Play.Save.i_levels);
            Play.Do("key O;key Y");
            Assert.Equal(11, Play.Save.i_levels);
            Play.Do("key B;wait 0.2");
            Assert.Contains(Play.Find("CoinAnimation").transform.Cast<Transform>(), t => t.gameObject.activeSelf);
            Play.Do("key A");
            Assert.False(player.sc_CharSkel_current.animator.enabled);
        });
        // The level set by the debug keys is saved and read back after a restart.
        Sandbox.Run(() => { Play.Launch(); Assert.Equal(11, Play.Save.i_levels); });
    }
}
