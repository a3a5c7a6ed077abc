using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LaunchTests
{
    [Fact]
    public void Launch_builds_the_level_and_shows_the_start_screen_then_missions_on_the_next_launch()
    {
        Sandbox.NewSave();
        Sandbox.Run(() =>
        {
            Play.Launch();
            Assert.True(MarReceive.Instance.isLogin);
            Assert.NotNull(Play.Find("PlayButton"));
            Assert.Null(Play.Find("DailyMissionOkButton"));
        });
        Sandbox.Run(() =>
        {
            Play.Launch();
            Assert.NotNull(Play.Find("DailyMissionOkButton"));
        });
    }
}
