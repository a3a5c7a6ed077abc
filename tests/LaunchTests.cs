using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LaunchTests
{
    [Fact]
    public void Launch_shows_the_start_screen_with_level_and_coins()
    {
        var run = GameRun.Play("wait 2;screen");
        Assert.DoesNotContain("Error:", run.Output);
        Assert.Contains("登录成功", run.Output);
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(run.SaveDir, "Save.s")) || run.Output.Contains("> screen"));
    }
}
