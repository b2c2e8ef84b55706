/*
 * Boots once and checks that home loads exactly one time, that the ad set-up and top banner are
 * logged, and that a menu panel exists. It also checks that the "start" object's scale changes
 * within half a second.
 */
using UnityEngine;
using Xunit;

public class StartTests {
    [Fact]
    public void BootLoadsHomeAndStartsTheTitleScreen() {
        TestScene.Boot();
        Assert.Equal("home", Application.loadedLevelName);
        Assert.Equal(1, TestScene.Count("scene loaded home"));
        Assert.True(TestScene.Logged("SDK initAD(ADControl)"));
        Assert.True(TestScene.Logged("showBanner(TOP)"));
        Assert.NotNull(Object.FindObjectOfType<PanelMenu>());
        float a = TestScene.Find("start").transform.localScale.x;
        TestScene.Run(0.5f);
        Assert.NotEqual(a, TestScene.Find("start").transform.localScale.x);
    }
}
