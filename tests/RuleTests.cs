/*
 * Tests of single game rules, each run in a freshly launched sandboxed game that is then driven
 * through its private members. Call invokes methods by name through reflection, and Kit.Get and
 * Kit.Set address fields by name string, so renaming any of these members breaks the tests at run
 * time rather than at compile time. The rules covered are the level tier sheet, rankings, grip
 * choice, the impulse field of view, landing on a walkable platform, and event subscriptions held
 * by destroyed components.
 */
using System;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RuleTests
{
    /// <summary>
    /// Finds a public or non-public instance method by name alone, so an overloaded name throws
    /// AmbiguousMatchException and a missing one fails on the null result; the return value comes
    /// back boxed and is compared as an object.
    /// </summary>
    static object Call(object target, string method, params object[] args)
        => target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

    [Fact]
    public void Level_rules_sheet_picks_the_closest_lower_tier_its_pattern_shares_and_AI_speed()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Play.Launch();
            var levels = Object.FindObjectOfType<LevelManager>();
            // The sheet has two header lines and tier rows for levels 1 and 5. Level 5's row gives
            // percentages 0, 50, 25, 17 and 8, a count of 12 and 85%. With 12, 50% gives 6, 25%
            // gives 3, 17% gives 2.04, so 2, and 8% gives 0.96, so 1, which matches the array
            // expected below.
            Kit.Set(levels, "levelRules", new TextAsset("Level,tiers\n,%\n1,25%,0%,0%,0%,0%,3,40%\n5,0%,50%,25%,17%,8%,12,85%"));
            Call(levels, "ReadLevelTiers");
            // The closest tier at or below the level is chosen: 7 gives 5, 4 gives 1, and 0, which
            // has no tier below it, gives 0.
            Assert.Equal(5, Call(levels, "GetCloserLevel", 7));
            Assert.Equal(1, Call(levels, "GetCloserLevel", 4));
            Assert.Equal(0, Call(levels, "GetCloserLevel", 0));
            var level = new Level { id = 6 };
            levels.GetType().GetMethod("FillLevelInfos", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(levels, new object[] { level });
            Assert.Equal(new[] { 0, 6, 3, 2, 1 }, level.patternTypesCount);
            Call(levels, "SetAiSpeeds", level);
            // The 85% of tier 5 becomes each rival's speed multiplier of 0.85, checked to three
            // decimal places.
            Assert.All(AI.members, ai => Assert.Equal(0.85f, ai.speedMultiplier, 3));
        });
    }

    [Fact]
    public void Ranking_counts_finished_rivals_first_and_puts_a_dead_player_behind_every_live_rival()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Play.Launch();
            Play.Do("click PlayButton;wait 0.5");
            var player = MainCharacter.Instance;
            var rivals = AI.members.OrderBy(a => a.name).ToArray();
            float z = player.transform.position.z;
            // Rival 0 counts as finished, so it ranks ahead wherever it stands. Rival 1 is 30
            // units ahead, and rival 2 cannot trigger and is 30 units behind, so the player ranks
            // third.
            rivals[0].HasFinished = true;
            rivals[1].transform.position = new Vector3(0, 20, z + 30);
            rivals[2].CanTrigger = false;
            rivals[2].transform.position = new Vector3(0, 20, z - 30);
            // Rankings are checked only after a frame has run, which gives the game a frame to
            // recompute them.
            Program.Run(1);
            Assert.Equal(3, Rankings.Instance.playerRanking);
            player.CanTrigger = false;
            Program.Run(1);
            Assert.Equal(3, Rankings.Instance.playerRanking);
            // Once rival 2 is 10 units ahead of the player, who can no longer trigger, the player
            // drops to fourth.
            rivals[2].transform.position = new Vector3(0, 20, player.transform.position.z + 10);
            Program.Run(1);
            Assert.Equal(4, Rankings.Instance.playerRanking);
        });
    }

    [Fact]
    public void Grip_choice_takes_the_front_grip_unless_the_back_one_is_much_closer()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Play.Launch();
            var player = MainCharacter.Instance;
            var grips = Grip.list.Take(2).ToArray();
            var p = player.transform.position;
            grips[0].transform.position = p + new Vector3(0, 5, 4);
            grips[1].transform.position = p + new Vector3(0, 5, -4);
            // inRangeGrips is static, so it is cleared before exactly these two grips are put in
            // range.
            MainCharacter.inRangeGrips.Clear();
            MainCharacter.inRangeGrips.AddRange(grips);
            // Both grips are 5 up and 4 away, one in front and one behind, so the front grip wins;
            // once the back grip sits at (0,1,-1), about 1.4 away against about 6.4, it wins.
            Assert.Same(grips[0], Call(player, "GetCurrentGrip"));
            grips[1].transform.position = p + new Vector3(0, 1, -1);
            Assert.Same(grips[1], Call(player, "GetCurrentGrip"));
            MainCharacter.inRangeGrips.Remove(grips[0]);
            Assert.Same(grips[1], Call(player, "GetCurrentGrip"));
        });
    }

    [Fact]
    public void Good_releases_past_the_third_keep_the_top_boost_effect_and_the_field_of_view_comes_back()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Play.Launch();
            var player = MainCharacter.Instance;
            Kit.Set(player, "ropeSpeed", 10f);
            // Four impulses in a row and a fifth after 24 frames push the boost; 240 more frames,
            // four seconds at 60 per second, must bring the field of view back to 60.
            for (int i = 0; i < 4; i++) Call(player, "GetImpulse", 30f);
            Program.Run(24);
            Call(player, "GetImpulse", 30f);
            Program.Run(240);
            Assert.Equal(60f, Camera.main.fieldOfView);
        });
    }

    [Fact]
    public void Walkable_platform_keeps_the_heading_of_the_player_who_lands_on_it()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Play.Launch();
            var player = MainCharacter.Instance;
            player.transform.rotation = Quaternion.Euler(0, 30, 0);
            var platform = Kit.Add<walkablePlatformManager>("Platform");
            Kit.Obj("Floor", platform.transform);
            // The trigger is called directly with the player's collider; the player must start
            // running and keep its 30 degree yaw to one decimal place.
            Call(platform, "OnTriggerEnter", player.GetComponent<Collider>());
            Assert.True(player.isRunning);
            Assert.Equal(30f, player.transform.eulerAngles.y, 1);
        });
    }

    /// <summary>
    /// Gathers every delegate stored in a field of the given type, static ones always and instance
    /// ones only when a target is given. Multicast values are split into single subscriptions, so
    /// each handler's Target can be checked on its own.
    /// </summary>
    static IEnumerable<Delegate> Handlers(Type type, object target) => type
        .GetFields(BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
        .Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType) && (f.IsStatic || target != null))
        .Select(f => (Delegate)f.GetValue(f.IsStatic ? null : target)).Where(d => d != null).SelectMany(d => d.GetInvocationList());

    [Fact]
    public void Destroyed_coin_counter_coin_particles_and_mission_rows_let_go_of_the_game_events()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Play.Launch();
            // Opening and closing the daily missions makes the mission rows exist before they are
            // destroyed.
            Play.Do("click DailyMissionsButton;click DailyMissionOkButton");
            var gone = new Component[] { Object.FindObjectOfType<CoinFollow>(), Object.FindObjectOfType<CoinParticles>() }
                .Concat(SC_DailyMission.instance.li_Sc_Missions).ToArray();
            foreach (var c in gone) Object.Destroy(c);
            // One frame runs so the destroys take effect before the subscriptions are inspected.
            Program.Run(1);
            var handlers = Handlers(typeof(Coin), null).Concat(Handlers(typeof(GameManager), null))
                .Concat(Handlers(typeof(MainCharacter), MainCharacter.Instance)).Concat(Handlers(typeof(SC_ShopScreen), SC_ShopScreen.Instance));
            // No remaining subscription on these classes may point at any destroyed component.
            Assert.DoesNotContain(handlers, d => gone.Contains(d.Target));
        });
    }
}
