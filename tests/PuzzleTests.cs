/*
 * Drives the puzzle levels the way the menu would. Open writes the game and picture into Exchange
 * and loads level "game<n>_1", and the picture number selects the sprite that gets cut. Pieces are
 * found by exact name: loose ones are "piece", "piece#1", and so on, and a piece that has taken
 * another becomes "parent". Assemble keeps dragging loose pieces onto the group. The finished
 * tests then check the figure, the song, the notes and the moves between pictures.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PuzzleTests {
    /// <summary>Boots and opens the puzzle of a game on a picture, as the menu leaves Exchange.</summary>
    static void Open(int game, int picture = 1) {
        TestScene.Boot();
        Exchange.CanvasName = "game" + game;
        Exchange.currentItem = picture;
        // Every level loaded is "_1"; the picture comes only from currentItem, so Open(5, 2) loads
        // game5_1 and expects the sprite "game5_2".
        Application.LoadLevel("game" + game + "_1");
        TestScene.Run(0.5f);
    }

    static GameObject[] Pieces(string name = "piece") {
        return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == name).ToArray();
    }

    /// <summary>Drags the lone pieces onto the growing group until none is left, then lets the picture glide home.</summary>
    static void Assemble() {
        // Eight drags at most, so a drag that fails to join cannot loop forever; the target is
        // "parent" once any join has happened, and "piece#1" before that.
        for (int n = 0; n < 8 && TestScene.Find("piece") != null; n++) {
            Touch.Drag("piece", TestScene.Find("parent") != null ? "parent" : "piece#1");
            TestScene.Run(0.5f);
        }
        TestScene.Run(1f);
    }

    [Fact]
    public void OpenCutsTheCurrentPictureIntoPiecesThatDriftApart() {
        Open(5, 2);
        GameObject[] pieces = Pieces();
        Assert.Equal(4, pieces.Length);
        Assert.All(pieces, p => Assert.Equal("game5_2", p.GetComponent<SlicedSprite>().spriteName));
        Assert.True(TestScene.Logged("play scaleTo on audio"));
        float d = Vector3.Distance(pieces[0].transform.position, pieces[1].transform.position);
        TestScene.Run(1f);
        Assert.True(Vector3.Distance(pieces[0].transform.position, pieces[1].transform.position) > d);
    }

    [Fact]
    public void DroppingAPieceOnAnotherJoinsThemWithTheFindSoundAndAStar() {
        Open(3);
        GameObject a = TestScene.Find("piece"), b = TestScene.Find("piece#1");
        Touch.Drag(Touch.Point("piece"), Touch.Point("piece") + new Vector3(100, 0, 0));   // 1 unit off: stays apart
        TestScene.Run(0.5f);
        Assert.Equal("piece", a.name);
        Touch.Drag("piece", "piece#1");
        TestScene.Run(0.3f);
        // The piece dropped onto becomes the parent of the dragged one and is renamed "parent".
        Assert.Equal(b.transform, a.transform.parent);
        Assert.Equal("parent", b.name);
        Assert.True(TestScene.Logged("play find on audio"));
        Assert.NotNull(TestScene.Find("star(Clone)"));
        Assert.False(TestScene.Logged("play song"));
    }

    [Theory]
    [MemberData(nameof(Games))]
    public void EveryGameAssemblesItsPictureAndTheFigureSings(int game) {
        Open(game, 3);
        GameObject piece = TestScene.Find("piece");
        Assemble();
        Assert.True(TestScene.Find("figure3").activeSelf);
        // The piece ends up inactive and placed on the game's PanelItem, the song plays once, and
        // three finds count the three joins of four pieces.
        Assert.False(piece.activeInHierarchy);   // the whole picture glided home and made way for the figure
        Assert.True(Vector3.Distance(TestScene.Find("PanelItem" + Puzzle.Item(game)).transform.position, piece.transform.position) < 0.001f);
        Assert.Equal(1, TestScene.Count("play song3 on PanelControl2"));
        Assert.Equal(3, TestScene.Count("play find"));
        Assert.Equal(game == 1 || game == 5, TestScene.Logged("animate t1"));   // PanelItem9 and PanelItem4 animate their figure
        Assert.False(TestScene.Logged("error:"));
    }
    /// <summary>
    /// One case runs for each game in Builders.Games.
    /// </summary>
    public static TheoryData<int> Games() { return new TheoryData<int>(Builders.Games); }

    [Fact]
    public void TheSongPlaysOnceWithRisingNotesThenEachTapBringsItBack() {
        Open(1);
        Assemble();
        GameObject note = TestScene.Find("yinfu(Clone)");
        float y = note.transform.position.y;
        Vector3 g = TestScene.Find("g").transform.localPosition;
        TestScene.Run(0.3f);
        Assert.True(note.transform.position.y > y);
        Assert.NotEqual(g, TestScene.Find("g").transform.localPosition);   // PanelItem9 swings its figure
        // A tap at this screen point spawns a press clone; by 4.5 s the first play is over, and it
        // was counted once.
        Touch.Tap(new Vector3(640, 200, 0));
        Assert.NotNull(TestScene.Find("press(Clone)"));
        TestScene.Run(4.5f);
        Assert.Equal(1, TestScene.Count("play song1"));
        AudioSource au = TestScene.Find("PanelControl2").GetComponent<AudioSource>();
        Assert.False(au.isPlaying);
        int notes = Pieces("yinfu(Clone)").Length;
        // Each tap after the song ends plays it again and adds one rising note.
        Touch.Tap(new Vector3(640, 200, 0));
        Assert.Equal(2, TestScene.Count("play song1"));
        Assert.Equal(notes + 1, Pieces("yinfu(Clone)").Length);
        TestScene.Run(2f);
        Assert.False(au.isPlaying);
        Touch.Tap(new Vector3(640, 200, 0));
        Assert.True(au.isPlaying);
    }

    [Fact]
    public void PreAndNextGoRoundTheThreePictures() {
        Open(7);
        // Next runs 1→2→3 and wraps back to 1; Pre from 1 wraps to 3.
        foreach ((string button, int expected) in new[] { ("buttonNext", 2), ("buttonNext", 3), ("buttonNext", 1), ("buttonPre", 3) }) {
            TestScene.Tap(button);
            TestScene.Run(0.5f);
            Assert.Equal(expected, Exchange.currentItem);
            Assert.Equal("game7_" + expected, TestScene.Find("piece").GetComponent<SlicedSprite>().spriteName);
        }
        // The first Open plus one reload for each of the four presses comes to five loads of
        // game7_1.
        Assert.Equal(5, TestScene.Count("scene loaded game7_1"));
    }

    [Fact]
    public void ModeOpensFreePlay() {
        Open(9);
        TestScene.Tap("buttonMode");
        TestScene.Run(0.5f);
        // "buttonMode" leaves the puzzle for "game9", the free-play level.
        Assert.Equal("game9", Application.loadedLevelName);
    }
}
