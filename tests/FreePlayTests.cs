// Free play (game<N>): touch or slide over the instrument to play notes; pitch zones; Mode and Back.
using UnityEngine;
using Xunit;

public class FreePlayTests {
    /// <summary>
    /// Converts a world point to screen pixels with z set to 0, the form the Touch and Input
    /// helpers take.
    /// </summary>
    static Vector3 screen(Vector3 world) { Vector3 p = Camera.main.WorldToScreenPoint(world); return new Vector3(p.x, p.y, 0); }
    /// <summary>
    /// The screen point of the child named by the zone number. For example, zone("t2", 4) is the
    /// child "4" of t2.
    /// </summary>
    static Vector3 zone(string item, int z) { return screen(TestScene.Find(item).transform.Find(z.ToString()).position); }

    [Fact]
    public void PressPlaysTheClipTheAnimationFromFrameOneAndARisingNote() {
        TestScene.Open("game1");
        // One tap is expected to play clips3, run the animator from frame 1 and spawn a yinfu
        // note. The note rises within 0.5 s and is gone after 3.5 s.
        TestScene.Tap("t3");
        Assert.True(TestScene.Logged("play clips3 on PanelGame1"));
        tk2dSpriteAnimator a = TestScene.Find("t3").GetComponent<tk2dSpriteAnimator>();
        Assert.True(a.Playing);
        Assert.Equal(1, a.CurrentFrame);
        GameObject note = TestScene.Find("yinfu(Clone)");
        float y = note.transform.position.y;
        TestScene.Run(0.5f);
        Assert.True(note.transform.position.y > y);
        TestScene.Run(3f);
        Assert.Null(TestScene.Find("yinfu(Clone)"));
    }

    [Fact]
    public void SlidePlaysEachItemOnceAsItIsEnteredUntilRelease() {
        TestScene.Open("game1");
        // The drag runs from t1 to t3 in 30 steps, and each instrument it crosses plays exactly
        // once. Moving onto t4 after the drag ends plays nothing, because the button is already
        // up.
        Touch.Drag(Touch.Point("t1"), Touch.Point("t3"), 30);
        Assert.Equal(1, TestScene.Count("play clips1 on"));
        Assert.Equal(1, TestScene.Count("play clips2 on"));
        Assert.Equal(1, TestScene.Count("play clips3 on"));
        Input.SetMousePosition(Touch.Point("t4"));
        Engine.Step();
        Assert.False(TestScene.Logged("play clips4 on"));
    }

    [Fact]
    public void ThePitchZoneUnderThePressChoosesTheClip() {
        TestScene.Open("game3");
        // The press in zone 4 of t2 plays clip2s4.
        Touch.Tap(zone("t2", 4));
        Assert.True(TestScene.Logged("play clip2s4 on PanelGame3"));
        TestScene.ClearLog();
        Transform t2 = TestScene.Find("t2").transform;
        // size.y / 2 reaches the collider's top edge from the transform's position, and 0.2 below
        // it is a point inside t2 but outside every pitch zone. Such a press plays no clip and
        // starts no animation.
        Touch.Tap(screen(t2.position + new Vector3(0, t2.GetComponent<BoxCollider>().size.y / 2 - 0.2f, 0)));
        Assert.False(TestScene.Logged("play clip"));
        Assert.False(TestScene.Logged("animate"));
    }

    [Fact]
    public void ModeLoadsThePuzzleAndBackAsksThenGoesToTheMenu() {
        // buttonMode loads game4_1. buttonHome shows the fanhui dialog after 1 s, and its
        // buttonQuit goes to the menu.
        TestScene.Open("game4");
        TestScene.Tap("buttonMode");
        TestScene.Run(0.5f);
        Assert.Equal("game4_1", Application.loadedLevelName);
        Application.LoadLevel("game4");
        TestScene.Run(0.5f);
        TestScene.Tap("buttonHome");
        TestScene.Run(1f);
        Assert.True(TestScene.Find("fanhui").activeInHierarchy);
        TestScene.Tap("buttonQuit");
        TestScene.Run(1.5f);
        Assert.Equal("menu", Application.loadedLevelName);
    }

    // games 1 and 3 are the tests above
    [Theory]
    [InlineData(2)] [InlineData(4)] [InlineData(5)] [InlineData(6)]
    [InlineData(7)] [InlineData(8)] [InlineData(9)] [InlineData(11)] [InlineData(12)] [InlineData(13)]
    public void EveryOtherFreePlaySceneSoundsItsInstrument(int game) {
        TestScene.Open("game" + game);
        GameObject t1 = TestScene.Find("t1");
        // An instrument that has a child "1" is pressed in its zone 1, and any other is pressed at
        // its centre.
        Touch.Tap(t1.transform.Find("1") != null ? zone("t1", 1) : Touch.Point("t1"));
        Assert.True(TestScene.Logged(" on PanelGame" + game));
        Assert.NotNull(TestScene.Find("yinfu(Clone)"));
        tk2dBaseSprite s = t1.GetComponent<tk2dBaseSprite>();
        // The press shows differently per game. Games 6 and 11 darken the red channel below 0.7
        // and it is back to 1 after 1.5 s. Game 12 swaps the sprite to the pressed key and back.
        // Game 8 spawns a circle. The rest start their animator at frame 1.
        if (game == 6 || game == 11) Assert.True(s.color.r < 0.7f);
        else if (game == 12) Assert.Equal("htt_key_white_press", s.spriteName);
        else if (game == 8) Assert.NotNull(TestScene.Find("circle(Clone)"));
        else Assert.Equal(1, t1.GetComponent<tk2dSpriteAnimator>().CurrentFrame);
        TestScene.Run(1.5f);
        if (game == 6 || game == 11) Assert.Equal(1f, s.color.r);
        else if (game == 12) Assert.Equal("htt_key_white", s.spriteName);
    }
}
