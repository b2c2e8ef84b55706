using UnityEngine;
using Xunit;
public class PuzzleExplore {
    [Theory]
    [MemberData(nameof(PuzzleTests.Games), MemberType = typeof(PuzzleTests))]
    public void GroupDrag(int game) {
        TestScene.Boot();
        Exchange.CanvasName = "game" + game; Exchange.currentItem = 2;
        Application.LoadLevel("game" + game + "_1");
        TestScene.Run(1.5f);
        Touch.Drag("piece", "piece#1"); TestScene.Run(0.5f);
        for (int n = 0; n < 6 && TestScene.Find("piece") != null; n++) {
            Touch.Drag("child", "piece"); TestScene.Run(0.5f);
        }
        TestScene.Run(1.5f);
        Assert.False(TestScene.Logged("error:"), string.Join("\n", Engine.log));
        Assert.True(TestScene.Logged("play song2"), Engine.Dump() + string.Join("\n", Engine.log));
    }
}
