/*
 * End-to-end tests that launch the whole game and check the scene, the save and the UI afterwards.
 * Each test first points the save folder at a new temporary directory with Sandbox.NewSave. It
 * then runs one or more lambdas through Sandbox.Run, each on a fresh copy of the game's static
 * state, while the save folder carries over between runs; that is how the first test sees a second
 * launch. Input goes in as Play.Do command strings and frames advance through Program.Run, so
 * every assertion depends on the game time that has elapsed.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LaunchTests
{

    /// <summary>
    /// Gives the name of the method the player's DoAction delegate points at, so a test can tell
    /// swinging from flying by method name.
    /// </summary>
    static string Mode() => ((System.Delegate)Kit.Get(MainCharacter.Instance, "DoAction")).Method.Name;

    [Fact]
    public void Launch_makes_the_save_builds_the_level_and_shows_the_start_screen_then_missions_on_the_next_launch()
    {
        // A new empty save makes the first run below a first launch.
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Play.Launch();
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Save.s")));
            Assert.True(MarReceive.Instance.isLogin);
            Assert.NotNull(((Component)Kit.Get(MarReceive.Instance, "loginListener")).gameObject);
            Assert.NotNull(SC_AbTestingManager.s_testing_value);
            // A first launch builds three children into levelContainer and places EndLevel beyond
            // the first grip along z.
            Assert.Equal(3, ((Transform)Kit.Get(Object.FindObjectOfType<LevelManager>(), "levelContainer")).childCount);
            Assert.True(EndLevel.Instance.transform.position.z > PatternManager.Instance.firstGripPosition.z);
            Assert.Equal("关卡 0", Play.Text("RaceText"));
            Assert.Equal("0", Play.Text("CoinsCount"));
            Assert.NotNull(Play.Find("PlayButton"));
            Assert.Null(Play.Find("DailyMissionOkButton"));
        });
        // Same save folder, fresh statics: the game finds the save written by the first run and
        // now shows the daily mission dialog.
        Sandbox.Run(() =>
        {
            Play.Launch();
            Assert.NotNull(Play.Find("DailyMissionOkButton"));
        });
        Sandbox.Run(() =>
        {
            // Without Play.Launch the console logging has to be switched off here, and only the
            // two objects are created before two frames run.
            Debug.logToConsole = false;
            Kit.Add<SdkSystem>("SdkSystem");
            Kit.Add<MarReceive>("MarReceive");
            Program.Run(2);
            Assert.True(MarReceive.Instance.isLogin);
        });
    }

    [Fact]
    public void Race_runs_off_the_start_swings_on_a_held_grip_flies_on_release_and_the_rivals_race_too()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Play.Launch();
            var player = MainCharacter.Instance;
            var rivalsStart = AI.members.Sum(a => a.transform.position.z);
            // Two and a half seconds after Play, the grip is pressed and held for half a second,
            // which puts the player into swing mode.
            Play.Do("click PlayButton;wait 2.5;press;wait 0.5");
            Assert.Equal("DoActionSwing", Mode());
            float z = player.transform.position.z;
            // After holding one more second, releasing for 0.3 s must switch to flying and carry
            // the player more than 10 units forward in z.
            Play.Do("wait 1;release;wait 0.3");
            Assert.Equal("DoActionFly", Mode());
            Assert.True(player.transform.position.z > z + 10);
            Assert.True(AI.members.Sum(a => a.transform.position.z) > rivalsStart);
            Assert.InRange(Rankings.Instance.playerRanking, 1, 4);
            Assert.InRange(((Image)Kit.Get(UIManager.Instance, "LevelProgression")).fillAmount, 0.05f, 0.9f);
        });
    }

    [Fact]
    public void Tutorial_slows_the_first_jump_and_waits_for_a_tap()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Play.Launch();
            Play.Do("click PlayButton");
            // Waits at most 3 s of game time, that is 180 frames, for the tutorial to start
            // slowing time.
            Assert.True(Play.Until(() => UIManager.Instance.TutorialRunning, 3));
            Assert.True(Time.timeScale < 1f);
            // A second of waiting does not end the tutorial; only the tap does, and it restores
            // timeScale to exactly 1.
            Play.Do("wait 1");
            Assert.True(UIManager.Instance.TutorialRunning);
            Play.Do("tap");
            Assert.False(UIManager.Instance.TutorialRunning);
            Assert.True(UIManager.Instance.TutorialPlayed);
            Assert.Equal(1f, Time.timeScale);
        });
    }

    [Fact]
    public void Finish_in_first_place_wins_saves_the_long_jump_and_Collect_banks_the_coins_and_builds_the_next_level()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Play.Launch();
            Play.Do("click PlayButton");
            // Per Swing, eight press-and-release cycles win the race on this level.
            Play.Swing(8);
            Assert.True(Play.Until(() => Play.Find("DailyMissionNextButton") != null, 10));
            Assert.True(GameManager.Instance.gameWon);
            Assert.Equal(1, Rankings.Instance.playerRanking);
            Assert.True(Play.Save.i_LongJump > 0);
            Assert.True(SC_CinematicCamera.instance.cam_cinematic.enabled);
            Assert.Equal("landing", Object.FindObjectOfType<SC_SoundManager>().audioSource.lastPlayedClip.name);
            Assert.NotNull(Kit.Get(Object.FindObjectOfType<LevelManager>(), "myFireworksInstance"));
            Play.Do("click DailyMissionNextButton");
            Assert.True(Play.Until(() => Play.Find("CollectButton") != null, 10));
            Assert.Equal("第一名", Play.Text("EndTitle"));
            // Coins earned this race but not yet banked; for example, 50 current coins against 0
            // saved gives 50, and after Collect the save must hold at least that many.
            int round = GameManager.Instance.currentCoins - Play.Save.i_Coins;
            Play.Do("click CollectButton;wait 3");
            Assert.Equal(1, Play.Save.i_levels);
            Assert.True(Play.Save.i_Coins >= round);
            Assert.Equal("关卡 1", Play.Text("RaceText"));
            // After the next level is built, the spawner holds one child per cube in the movement
            // list.
            Assert.Equal(BuildingsMovement.instance.cubes.Count, BuildingsSpawner.Instance.transform.childCount);
        });
    }
}
