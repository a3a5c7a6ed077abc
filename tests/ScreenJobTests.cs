/*
 * Drives the game through its screen flows: the wheel of fortune, the daily reward, daily
 * missions, the shop, and the save file round trip with the A/B group choice. Each test starts
 * from Sandbox.NewSave, may rewrite Save.s through EditSave before Play.Launch, then plays races
 * with Race and Collect and checks on-screen text, GameManager coins and Play.Save. Several tests
 * call Sandbox.Run more than once on one save to check what a restart keeps. Values a later run
 * needs are passed through AppDomain.CurrentDomain data rather than captured locals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenJobTests
{
    /// <summary>Edits the save on disk before the game is launched (a new one if there is none).</summary>
    static void EditSave(Action<SaveContainer> edit)
    {
        // Every caller runs this before Play.Launch, so the launched game starts from the edited
        // values. With no file yet, the edit applies to a default SaveContainer and Save then
        // creates the file.
        var path = Path.Combine(Application.persistentDataPath, "Save.s");
        var save = File.Exists(path) ? SaveContainer.Load(path) : new SaveContainer();
        edit(save);
        save.Save(path);
    }

    /// <summary>Launches and closes the daily missions shown on every launch but the first.</summary>
    static void Start()
    {
        // Daily missions pop up on launch once the save is no longer a first launch. Find
        // returning null means there is nothing to close, so Start also works on a first launch.
        Play.Launch();
        if (Play.Find("DailyMissionOkButton") != null) Play.Do("click DailyMissionOkButton");
    }

    /// <summary>
    /// Plays a race up to the missions screen, to first place on a first race: the first levels by swinging grip to grip,
    /// later ones with the debug key Q (jump ahead), pressed high above the obstacles.
    /// </summary>
    static void Race()
    {
        var p = MainCharacter.Instance;
        Play.Do("click PlayButton");
        // Swing(8) carries the first levels (i_levels 0 to 2) grip to grip. After that the loop
        // advances for at most 1200 passes until HasFinished.
        if (Play.Save.i_levels < 3) Play.Swing(8);
        for (int i = 0; i < 1200 && !p.HasFinished; i++)
        {
            // Each pass does exactly one thing. It taps through a running tutorial, or it presses
            // Q when the player is above y 6 and more than 102 units short of EndLevel on z, or it
            // just lets one Program.Run step pass.
            if (UIManager.Instance.TutorialRunning) Play.Do("tap");
            else if (p.transform.position.y > 6 && EndLevel.Instance.transform.position.z - p.transform.position.z > 102) Play.Do("key Q;wait 0");
            else Program.Run(1);
        }
        // The missions screen opening after the finish is the signal, with up to 20 s allowed. The
        // extra 1.5 s passes before callers click on that screen.
        Assert.True(Play.Until(() => Play.Find("DailyMissionNextButton") != null, 20));
        Play.Do("wait 1.5");
    }

    /// <summary>Next on the missions screen, then Collect on the end screen.</summary>
    static void Collect()
    {
        Play.Do("click DailyMissionNextButton");
        // CollectButton must appear within 10 s of leaving the missions screen. Clicking it leads
        // to the wheel or daily reward screens that callers check.
        Assert.True(Play.Until(() => Play.Find("CollectButton") != null, 10));
        Play.Do("click CollectButton");
    }

    /// <summary>
    /// Live coin count in GameManager. The save's i_Coins is checked separately where a test needs
    /// both to agree.
    /// </summary>
    static int Coins => GameManager.Instance.currentCoins;
    /// <summary>
    /// A day number counted from DateTime.MinValue, the unit that i_DayOfLastDailyReward and
    /// i_DayOfLastMissionStart are set and compared in. Yesterday is one less, which makes the last
    /// reward or mission draw a day old.
    /// </summary>
    static int Today => (DateTime.Today - DateTime.MinValue).Days;
    static int Yesterday => Today - 1;

    // ---- 6 Wheel of fortune ----

    [Fact]
    public void Wheel_shows_after_the_fourth_win_pays_its_coins_and_No_thanks_opens_the_daily_reward()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            // With 3 levels already won, this race is the fourth win, and the wheel follows it.
            EditSave(s => s.i_levels = 3);
            Play.Launch();
            Race();
            Collect();
            Assert.True(Play.Until(() => Play.Find("SpinButton") != null, 6));
            Assert.Equal(4, Play.Save.i_levels);
            // Coins is read before the spin, so the 100 checked below is the wheel's payout alone.
            int coins = Coins;
            UnityEngine.Random.InitState(5); // the first draw lands on the green sector (100 coins)
            Play.Do("click SpinButton");
            Assert.True(Play.Until(() => Play.Find("WheelNoThanksButton") != null, 6));
            Assert.NotNull(Play.Find("SkinSpinAgainButton"));
            // The payout is polled for up to 2 s, and the save must then hold the same total.
            Assert.True(Play.Until(() => Coins == coins + 100, 2));
            Assert.Equal(coins + 100, Play.Save.i_Coins);
            // No thanks closes the wheel and goes straight to the daily reward screen.
            Play.Do("click WheelNoThanksButton");
            Assert.Null(Play.Find("WheelOfFortuneScreen"));
            Assert.NotNull(Play.Find("DailyRewardScreen"));
        });
    }

    [Fact]
    public void Wheel_rope_skin_is_unlocked_and_worn_and_the_video_spin_lands_on_coins_then_the_daily_reward()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            // Level 11 makes this race a win that also shows the wheel. The seeded spin below
            // lands on the rope skin instead of coins.
            EditSave(s => s.i_levels = 11);
            Play.Launch();
            Race();
            Collect();
            Assert.True(Play.Until(() => Play.Find("SpinButton") != null, 6));
            UnityEngine.Random.InitState(2); // the first draw lands on the blue sector (the skin)
            Play.Do("click SpinButton");
            Assert.True(Play.Until(() => Play.Find("WheelUnlockSkinButton") != null, 6));
            Play.Do("click WheelUnlockSkinButton");
            // The won rope skin "or" becomes both the worn rope and an owned one, and the rope
            // turns yellow at once.
            Assert.Equal("or", Play.Save.shop.s_rope_accessories);
            Assert.Contains("or", Play.Save.shop.li_rope_accessories);
            Assert.Equal(Color.yellow, RopeManager.Instance.Rope.GetComponent<LineRenderer>().material.color);
            int coins = Coins;
            // Spin again plays one rewarded video and spins once more. The closing wheel pays 50
            // or 100 coins and hands over to the daily reward screen.
            Play.Do("click SkinSpinAgainButton");
            Assert.Equal(1, AndroidActivityStandIn.RewardedVideoCount);
            Assert.True(Play.Until(() => Play.Find("WheelOfFortuneScreen") == null, 8));
            Assert.Contains(Coins - coins, new[] { 50, 100 });
            Assert.NotNull(Play.Find("DailyRewardScreen"));
        });
    }

    // ---- 7 Daily reward ----

    [Fact]
    public void Daily_reward_shows_the_weeks_rewards_after_a_race_pays_the_days_coins_and_not_again_that_day()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            // A new save gets its first daily reward after the first race, with no wheel before
            // it.
            Play.Launch();
            Race();
            Collect();
            Assert.True(Play.Until(() => Play.Find("DailyRewardScreen") != null, 6));
            Assert.Null(Play.Find("WheelOfFortuneScreen"));
            int coins = Coins;
            // The reward is paid during these 2 s, which is why coins was read before the wait.
            Play.Do("wait 2");
            // The week 0 slots read +50, +75, +100, +150 and +250. Only the first carries the Done
            // label, since it was just claimed; the step stays 0 and the claim day becomes Today.
            Assert.Equal(new[] { "+50", "+75", "+100", "+150", "+250" },
                new[] { "Day1CoinsDone", "Day2Coins", "Day3Coins", "Day4Coins", "Day5Coins" }.Select(Play.Text));
            Assert.Equal(0, Play.Save.dailyRewardProgression.i_current_reward_step);
            Assert.Equal(Today, Play.Save.dailyRewardProgression.i_DayOfLastDailyReward);
            Assert.Equal(coins + 50, Coins);
            Assert.Equal(coins + 50, Play.Save.i_Coins);
            // A second race on the same day must not show the screen again. After 5 s it is still
            // absent and the step is still 0.
            Play.Do("click DailyRewardButton");
            Race();
            Collect();
            Play.Do("wait 5");
            Assert.Null(Play.Find("DailyRewardScreen"));
            Assert.Equal(0, Play.Save.dailyRewardProgression.i_current_reward_step);
        });
    }

    [Fact]
    public void Daily_reward_step_moves_one_slot_a_day_into_the_next_week_and_stays_on_the_last_configured_week()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            // The reward was claimed yesterday at step 4, the fifth slot of week 0. Today's claim
            // moves to step 5, the first slot of week 1, and pays that slot's 100 coins.
            EditSave(s => s.dailyRewardProgression = new SaveContainer.CL_DailyRewardProgression { i_DayOfLastDailyReward = Yesterday, i_current_reward_step = 4 });
            Play.Launch();
            Race();
            Collect();
            Assert.True(Play.Until(() => Play.Find("DailyRewardScreen") != null, 6));
            int coins = Coins;
            Play.Do("wait 2");
            Assert.Equal(coins + 100, Coins);
            Assert.Equal((5, 1), (Play.Save.dailyRewardProgression.i_current_reward_step, Play.Save.dailyRewardProgression.i_current_reward_week));
            Assert.Equal(new[] { "+100", "+150", "+200", "+300", "+500" },
                new[] { "Day1CoinsDone", "Day2Coins", "Day3Coins", "Day4Coins", "Day5Coins" }.Select(Play.Text));
        });
        // Second run on the same save: step 13 in week 1 moves to 14 and pays 500, the Day5 value,
        // and all five slots show as done. The week stays 1.
        Sandbox.Run(() =>
        {
            EditSave(s => s.dailyRewardProgression = new SaveContainer.CL_DailyRewardProgression { i_DayOfLastDailyReward = Yesterday, i_current_reward_step = 13, i_current_reward_week = 1 });
            // Start is used instead of Play.Launch because this save is no longer a first launch,
            // so the daily missions screen comes up first.
            Start();
            Race();
            Collect();
            Assert.True(Play.Until(() => Play.Find("DailyRewardScreen") != null, 6));
            int coins = Coins;
            Play.Do("wait 2");
            Assert.Equal(coins + 500, Coins);
            Assert.Equal((14, 1), (Play.Save.dailyRewardProgression.i_current_reward_step, Play.Save.dailyRewardProgression.i_current_reward_week));
            Assert.Equal(new[] { "+100", "+150", "+200", "+300", "+500" },
                new[] { "Day1CoinsDone", "Day2CoinsDone", "Day3CoinsDone", "Day4CoinsDone", "Day5CoinsDone" }.Select(Play.Text));
        });
    }

    // ---- 8 Daily missions ----

    [Fact]
    public void Daily_missions_restore_from_the_save_progress_in_a_race_pay_when_finished_and_count_down()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            EditSave(s =>
            {
                // b_isFirstLaunch false makes the missions screen open on launch. A mission day of
                // Today keeps the saved missions instead of drawing new ones.
                s.b_isFirstLaunch = false;
                s.missionsProgression.i_DayOfLastMissionStart = Today;
                // Each pair is (mission id, saved progress): id 10 at 0, id 0 at 1 and id 6 at 0.
                // The names and progress below are read from the screen in that order.
                s.missionsProgression.missionsArray = new[] { (10, 0), (0, 1), (6, 0) }
                    .Select(m => new SaveContainer.CL_Mission { i_missionID = m.Item1, i_lastSavedProgression = m.Item2 }).ToArray();
            });
            Play.Launch();
            Assert.Equal(new[] { "参加一场比赛", "到达终点2次", "超越10名对手" }, new[] { "Mission0Name", "Mission1Name", "Mission2Name" }.Select(Play.Text));
            // Progress reads as saved value over goal. The race that follows takes the first to
            // 1/1, the second to 2/2 and the third from 0 to 3.
            Assert.Equal(new[] { "0/1", "1/2", "0/10" }, new[] { "Mission0Progress", "Mission1Progress", "Mission2Progress" }.Select(Play.Text));
            // The countdown's first eight characters parse as hh:mm:ss and must match the time
            // left until midnight. The range of -2 to +1 s allows for the moments between the text
            // being drawn and the DateTime.Now read.
            var left = TimeSpan.Parse(Play.Text("DailyMissionCountdown")[..8]) - (DateTime.Today.AddDays(1) - DateTime.Now);
            Assert.InRange(left.TotalSeconds, -2, 1);
            Play.Do("click DailyMissionOkButton");
            Race();
            Assert.NotNull(Play.Find("Mission0Done"));
            Assert.NotNull(Play.Find("Mission1Done"));
            Assert.Equal("3/10", Play.Text("Mission2Progress"));
            // The two finished missions pay out. From this save's default coins, the total reaches
            // 50 + 100 within 2 s.
            Assert.True(Play.Until(() => Coins == 50 + 100, 2));
            Assert.Equal(new[] { true, true, false }, Play.Save.missionsProgression.missionsArray.Select(m => m.b_missionCompleted));
        });
    }

    [Fact]
    public void Daily_missions_draw_three_distinct_missions_kept_by_a_restart_and_redrawn_on_a_new_day()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Play.Launch();
            // A first launch draws three mission ids. They must all differ, and each on-screen
            // mission must have the type listed for its id in missionDescriptions.
            var ids = Play.Save.missionsProgression.missionsArray.Select(m => m.i_missionID).ToArray();
            Assert.Equal(3, ids.Distinct().Count());
            Assert.Equal(ids.Select(id => SC_DailyMission.instance.list_missions.missionDescriptions[id].missiontype),
                SC_DailyMission.instance.li_Sc_Missions.Select(m => m.currentMission.missiontype));
            // The ids travel to the next Run as a comma-joined string.
            AppDomain.CurrentDomain.SetData("ScreenJobTests.missions", string.Join(",", ids));
        });
        Sandbox.Run(() =>
        {
            // A restart on the same day must bring back the same ids in the same order.
            Play.Launch();
            var ids = Play.Save.missionsProgression.missionsArray.Select(m => m.i_missionID);
            Assert.Equal((string)AppDomain.CurrentDomain.GetData("ScreenJobTests.missions"), string.Join(",", ids));
            Assert.Equal(ids.Select(id => SC_DailyMission.instance.list_missions.missionDescriptions[id].missiontype),
                SC_DailyMission.instance.li_Sc_Missions.Select(m => m.currentMission.missiontype));
        });
        Sandbox.Run(() =>
        {
            EditSave(s =>
            {
                // The draw day moves to yesterday and every mission is marked done and in
                // progress. The launch must then draw again, stamp Today and clear both flags.
                s.missionsProgression.i_DayOfLastMissionStart = Yesterday;
                foreach (var m in s.missionsProgression.missionsArray) { m.i_lastSavedProgression = 1; m.b_missionCompleted = true; }
            });
            Play.Launch();
            var saved = Play.Save.missionsProgression;
            Assert.Equal(Today, saved.i_DayOfLastMissionStart);
            Assert.Equal(3, saved.missionsArray.Select(m => m.i_missionID).Distinct().Count());
            Assert.All(saved.missionsArray, m => Assert.False(m.b_missionCompleted || m.i_lastSavedProgression > 0));
        });
    }

    // ---- 9 Shop ----

    static GameObject Clothes(string name) => MainCharacter.Instance.transform.Find("Liam/Liam/_Clothes/" + name).gameObject;

    [Fact]
    public void Shop_buys_the_previewed_skin_wears_owned_ones_and_keeps_them_after_a_restart()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            // 3000 coins covers the 1000 price. SkinButton(Clone) 1 is the second item of the
            // first tab, and it previews the hoodie before it is bought.
            EditSave(s => s.i_Coins = 3000);
            Play.Launch();
            Play.Do("click ShopButton;click SkinButton(Clone) 1");
            Assert.Null(Play.Find("EarnCoinsWithAdButton")); // no video is known to be ready before a race on a first launch
            Assert.True(Clothes("Liam_Hoodie").activeSelf);
            Assert.NotNull(Play.Find("BuyButton"));
            Assert.Equal("1000", Play.Text("BuyButtonPrice"));
            Play.Do("click BuyButton");
            Assert.Equal((2000, 2000), (Coins, Play.Save.i_Coins));
            // Buying appends the hoodie after the default shirt. BuyButton disappears because the
            // previewed item is now owned.
            Assert.Equal(new[] { "Liam_Tshirt", "Liam_Hoodie" }, Play.Save.shop.li_normal_clothes);
            Assert.Null(Play.Find("BuyButton"));
            // Clicking an owned item wears it at once. Closing the shop on the hoodie keeps that
            // choice.
            Play.Do("click SkinButton(Clone) 0");
            Assert.Equal("Liam_Tshirt", Play.Save.shop.s_normal_clothes);
            Play.Do("click SkinButton(Clone) 1;click CloseShopButton");
            Assert.Equal("Liam_Hoodie", Play.Save.shop.s_normal_clothes);
        });
        Sandbox.Run(() =>
        {
            // After the restart the worn hoodie and the 2000 coins are back, and the owned hoodie
            // shows no BuyButton.
            Start();
            Assert.True(Clothes("Liam_Hoodie").activeSelf);
            Assert.False(Clothes("Liam_Tshirt").activeSelf);
            Assert.Equal(2000, Coins);
            Play.Do("click ShopButton;click SkinButton(Clone) 1");
            Assert.Null(Play.Find("BuyButton"));
        });
    }

    [Fact]
    public void Shop_unlocks_a_random_skin_for_the_tab_price_earns_250_coins_for_a_video_and_badges_affordable_tabs()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            EditSave(s => { s.i_Coins = 750; s.b_isFirstLaunch = false; });
            Start();
            // With 750 coins the shop badge counts 3 tabs.
            Assert.Equal("3", Play.Text("ShopNotificationCount"));
            Play.Do("click ShopButton");
            // The first tab's random unlock costs 500 and leaves 250. That is below the price, so
            // UnlockButton stops being interactable.
            Assert.Equal("500", Play.Text("UnlockButtonPrice"));
            Play.Do("click UnlockButton");
            Assert.Equal((250, 250), (Coins, Play.Save.i_Coins));
            // The won item is added after a delay, so the list is polled for its second entry. The
            // new item is worn at once.
            Assert.True(Play.Until(() => Play.Save.shop.li_normal_clothes.Count == 2, 10));
            var won = Play.Save.shop.li_normal_clothes[1];
            Assert.Equal(won, Play.Save.shop.s_normal_clothes);
            Assert.True(Clothes(won).activeSelf);
            Assert.False(Play.Find("UnlockButton").GetComponent<Button>().interactable);
            // The video pays 250, bringing the total back to 500, which is enough to unlock again.
            // Once the shop is closed, the badge count falls to 2.
            Play.Do("click EarnCoinsWithAdButton");
            Assert.Equal(1, AndroidActivityStandIn.RewardedVideoCount);
            Assert.True(Play.Until(() => Coins == 500, 3));
            Assert.Equal(500, Play.Save.i_Coins);
            Assert.True(Play.Find("UnlockButton").GetComponent<Button>().interactable);
            Play.Do("click CloseShopButton");
            Assert.Equal("2", Play.Text("ShopNotificationCount"));
        });
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            EditSave(s => s.i_Coins = 1500);
            Play.Launch();
            // Tab 4 holds special clothes. Unlocking there on a new save with 1500 coins adds one
            // entry and wears it, so sc_CharSkel_current takes its name.
            Play.Do("click ShopButton;click ShopTab(Clone) 4;click UnlockButton");
            Assert.True(Play.Until(() => Play.Save.shop.li_special_clothes.Count == 1, 10));
            Play.Do("click CloseShopButton");
            Assert.True(Play.Save.shop.b_is_wearing_special_clothes);
            Assert.Equal(Play.Save.shop.li_special_clothes[0], MainCharacter.Instance.sc_CharSkel_current.name);
        });
    }

    [Fact]
    public void Shop_previews_change_clothes_head_dance_rope_and_special_clothes_and_closing_restores_the_saved_skins()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Play.Launch();
            var player = MainCharacter.Instance;
            var rope = RopeManager.Instance.Rope.GetComponent<LineRenderer>();
            Play.Do("click ShopButton;click SkinButton(Clone) 1");
            Assert.True(Clothes("Liam_Hoodie").activeSelf && !Clothes("Liam_Tshirt").activeSelf);
            Play.Do("click ShopTab(Clone) 2;click SkinButton(Clone) 1");
            // The cap hangs under the head bone rather than under _Clothes. It is gone again after
            // closing.
            var cap = player.transform.Find("Liam/Hips/Spine/Head/Liam_Cap");
            Assert.True(cap != null && cap.gameObject.activeSelf);
            Play.Do("click ShopTab(Clone) 1;click SkinButton(Clone) 1");
            // The previewed dance shows up as the clip the override controller uses in place of
            // oldDancing.
            Assert.Equal("Salsa Dancing", ((AnimatorOverrideController)player.sc_CharSkel_current.animator.runtimeAnimatorController)["oldDancing"].name);
            Play.Do("click ShopTab(Clone) 3;click SkinButton(Clone) 3;wait 0.2");
            Assert.NotEqual(Vector2.zero, rope.material.GetTextureOffset("_MainTex")); // the animated rope scrolls
            // Choosing a plain rope after the animated one must stop the scroll and set the offset
            // back to zero.
            Play.Do("click SkinButton(Clone) 1;wait 0.2");
            Assert.Equal(Color.red, rope.material.color);
            Assert.Equal(Vector2.zero, rope.material.GetTextureOffset("_MainTex"));
            Play.Do("click ShopTab(Clone) 4;click SkinButton(Clone) 1");
            // A special skin swaps the current skeleton and hides the Liam model.
            Assert.Equal("Ninja", player.sc_CharSkel_current.name);
            Assert.False(player.transform.Find("Liam").gameObject.activeSelf);
            // Closing without buying puts back every saved choice of the new save: Liam, the
            // shirt, no cap and a black rope.
            Play.Do("click CloseShopButton");
            Assert.Equal("Liam", player.sc_CharSkel_current.name);
            Assert.True(Clothes("Liam_Tshirt").activeSelf && !Clothes("Liam_Hoodie").activeSelf);
            Assert.Null(player.transform.Find("Liam/Hips/Spine/Head/Liam_Cap"));
            Assert.Equal(Color.black, rope.material.color);
            Assert.Equal("Liam_Tshirt", Play.Save.shop.s_normal_clothes);
        });
    }

    // ---- 15 Save ----

    /// <summary>Every field of an object graph as "path=value", lists and nested classes included.</summary>
    static IEnumerable<string> Leaves(object o, string path) =>
        o is null || o is string || o is ValueType ? new[] { path + "=" + o }
        : o is IEnumerable e ? e.Cast<object>().SelectMany((x, i) => Leaves(x, path + "[" + i + "]"))
        : o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).SelectMany(f => Leaves(f.GetValue(o), path + "." + f.Name));

    /// <summary>
    /// Leaves flattens an object by recursion. Null, strings and value types end a path, an
    /// IEnumerable adds [index] per element, and any other object adds .field for each public
    /// instance field.
    /// </summary>
    [Fact]
    public void Save_written_and_read_back_gives_every_field_nested_ones_included()
    {
        // Nested initializers such as ab_testing_class = { ... } set fields on objects the
        // SaveContainer already holds. The list initializers call Add on its existing lists.
        var written = new SaveContainer
        {
            i_levels = 7, i_Coins = 1234, i_LongJump = 88, b_vibrationsOn = false, b_soundsOn = false, b_gdpr_accepted = true,
            b_isFirstLaunch = false, b_noads = true, s_date_double_coin = "01/02/2026 03:04:05",
            ab_testing_class = { f_ab_testing_value = 0.625f },
            dailyRewardProgression = { i_DayOfLastDailyReward = 17, i_current_reward_step = 8, i_current_reward_week = 1 },
            missionsProgression = { i_DayOfLastMissionStart = 17, missionsArray = new[] { (3, 2), (5, 4), (9, 6) }
                .Select(m => new SaveContainer.CL_Mission { i_missionID = m.Item1, i_lastSavedProgression = m.Item2, b_missionCompleted = true }).ToArray() },
            shop = { s_normal_clothes = "Liam_Suit", s_head_accessory = "Liam_Crown", s_special_clothes = "Ninja", s_rope_accessories = "or",
                s_dances = "Robot Dancing", b_is_wearing_special_clothes = true, li_normal_clothes = { "Liam_Tshirt", "Liam_Suit" },
                li_head_accessory = { "Liam_Hair", "Liam_Crown" }, li_special_clothes = { "Ninja" }, li_rope_accessories = { "noir_defaut", "or" },
                li_dances = { "Hip Hop Dancing (1)", "Robot Dancing" } },
        };
        // No leaf of this save may equal the same leaf of a default SaveContainer. Every field
        // therefore holds a non-default value, and a field the save drops cannot pass by falling
        // back to its default.
        Assert.Empty(Leaves(written, "").Intersect(Leaves(new SaveContainer(), "")));
        var path = Path.Combine(Sandbox.NewSave(), "Save.s");
        written.Save(path);
        // Comparing the two leaf sequences in order checks every field, list length and element.
        Assert.Equal(Leaves(written, ""), Leaves(SaveContainer.Load(path), ""));
    }

    [Fact]
    public void Ab_group_is_picked_from_the_sheet_by_the_saved_value_and_the_value_is_kept_across_restarts()
    {
        // Each saved f_ab_testing_value picks one group: 0 gives normal, 0.25 greyBumper, 0.5
        // coinsLess and 0.75 greyCoinsLess.
        foreach (var (value, group) in new[] { (0f, "normal"), (0.25f, "greyBumper"), (0.5f, "coinsLess"), (0.75f, "greyCoinsLess") })
        {
            // The save is written straight into the fresh sandbox folder before the game starts.
            new SaveContainer { ab_testing_class = { f_ab_testing_value = value } }.Save(Path.Combine(Sandbox.NewSave(), "Save.s"));
            AppDomain.CurrentDomain.SetData("ScreenJobTests.group", group);
            Sandbox.Run(() =>
            {
                Play.Launch();
                var group = (string)AppDomain.CurrentDomain.GetData("ScreenJobTests.group");
                Assert.Equal(group, SC_AbTestingManager.s_testing_value);
                // The grey groups give obstacles a red channel of 103, the others 161.
                Assert.Equal(group.StartsWith("grey") ? 103 : 161, ((Color32)LoaderScene.obstacleOpaque.color).r);
            });
        }
        // A new save with no preset value gets one on first launch, and that value must survive a
        // restart unchanged.
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Play.Launch();
            AppDomain.CurrentDomain.SetData("ScreenJobTests.ab", Play.Save.ab_testing_class.f_ab_testing_value);
        });
        Sandbox.Run(() =>
        {
            Play.Launch();
            Assert.Equal((float)AppDomain.CurrentDomain.GetData("ScreenJobTests.ab"), Play.Save.ab_testing_class.f_ab_testing_value);
        });
    }
}
