/*
 * Runs the scene for two seconds and checks that no errors were logged and that the HUD shows the
 * full hp line.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void TheSceneRunsTwoSecondsAndTheHudShowsTheHp()
    {
        var play = new Play().Run("wait 2");
        Assert.Empty(play.Host.Errors);
        Assert.Contains("HUD/HP: <color=#231232ff><size=50><b>100</b></size></color>/<size=40>100</size>", play.Host.Screen());
    }
}
