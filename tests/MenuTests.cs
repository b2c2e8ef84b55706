// Menus and dialogs: start, quit, pick a game, back, the rest reminder, pay, and the lock while a dialog slides.
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests {
    static ADControl AD { get { return ADControl.getInstance(); } }
    /// <summary>
    /// True while the BoxCollider on the object tagged "locker" is enabled, which the tests below
    /// expect while a dialog slides.
    /// </summary>
    static bool Locked { get { return GameObject.FindGameObjectWithTag("locker").GetComponent<BoxCollider>().enabled; } }
    /// <summary>
    /// Finds an instantiated prefab by the "(Clone)" suffix that Instantiate adds. The default is
    /// the exit dialog.
    /// </summary>
    static GameObject Dialog(string prefab = "PanelExit") { return TestScene.Find(prefab + "(Clone)"); }
    /// <summary>
    /// The index of the first log line containing the text, found while holding Engine.log's lock,
    /// or -1 when no line matches.
    /// </summary>
    static int Line(string text) { lock (Engine.log) return Engine.log.FindIndex(l => l.Contains(text)); }

    static void Send(string method, string text) {
        Android.Activity.UnitySendMessage("ADControl", method, text);
        Engine.Step(); Engine.Step();
    }
    /// <summary>
    /// Escape is pressed for a single frame.
    /// </summary>
    static void Back() { Input.PressKey(KeyCode.Escape); Engine.Step(); }
    /// <summary>Boots and goes to the menu as a child does: the title screen's start button.</summary>
    static void Menu() {
        TestScene.Boot();
        TestScene.Tap("start");
        TestScene.Run(0.5f);
    }

    /// <summary>Opens the exit dialog with Back, lets it slide in and checks that it shows the given type.</summary>
    static void BackOpens(string type) {
        // Back is followed by 0.5 s for the slide-in. The child named by type, such as tuichu,
        // fanhui or xiuxi, tells which dialog opened, and the lock must be off afterwards.
        Back();
        TestScene.Run(0.5f);
        Assert.True(TestScene.Find(type).activeInHierarchy);
        Assert.False(Locked);
    }

    [Fact]
    public void StartBouncesPlaysTheButtonSoundThenLoadsTheMenu() {
        TestScene.Boot();
        TestScene.ClearLog();
        // The tap makes the start button grow by more than 5% within 0.07 s while home is still
        // loaded. The menu loads by 0.27 s, and the button sound plays once, before the menu scene
        // loads.
        float a = TestScene.Find("start").transform.localScale.x;
        TestScene.Tap("start");
        TestScene.Run(0.07f);
        Assert.True(TestScene.Find("start").transform.localScale.x > a * 1.05f);
        Assert.Equal("home", Application.loadedLevelName);
        TestScene.Run(0.2f);
        Assert.Equal("menu", Application.loadedLevelName);
        Assert.Equal(1, TestScene.Count("play buttonPress"));
        Assert.True(Line("play buttonPress") < Line("scene loaded menu"));
    }

    [Fact]
    public void QuitDialogClosesBackToTheBannerOrQuitsThroughTheSdk() {
        TestScene.Boot();
        // On home, Back opens the tuichu variant of the dialog. Its buttonClose shows the banner
        // again and allows the rest dialog without quitting.
        BackOpens("tuichu");
        Assert.True(TestScene.Find("buttonClose").activeInHierarchy);
        TestScene.ClearLog();
        TestScene.Tap("buttonClose");
        TestScene.Run(0.5f);
        Assert.Null(Dialog());
        Assert.True(TestScene.Logged("SDK showBanner(TOP)"));
        Assert.True(AD.IsCanShowRest);
        Assert.False(Application.isQuit);

        TestScene.Tap("quit");
        TestScene.Run(0.5f);
        Assert.True(TestScene.Find("tuichu").activeInHierarchy);
        TestScene.Tap("buttonQuit");
        TestScene.Run(0.5f);
        // The >= 0 check stops a missing onDestroy line, which would be -1, from passing the
        // ordering test.
        Assert.True(Line("SDK onDestroy") >= 0 && Line("SDK onDestroy") < Line("application quit"));
        Assert.True(Application.isQuit);
    }

    [Fact]
    public void AGameOpensBehindTheLoadingPanelAndTheMenuKeepsItsScroll() {
        Menu();
        Transform content = TestScene.Find("content").transform;
        // The scroll position is set to -2 before the game opens. After the game's back dialog
        // returns to the menu, it must still be -2 to three decimal places.
        content.localPosition = new Vector3(-2f, 0, 0);
        TestScene.Tap("button3");
        TestScene.Run(0.5f);
        Assert.NotNull(Dialog("PanelLoading"));
        Assert.True(TestScene.Logged("animate loading loading"));
        Assert.Equal("menu", Application.loadedLevelName);
        TestScene.Run(1f);
        Assert.Equal("game3_1", Application.loadedLevelName);
        Assert.Equal("game3", Exchange.CanvasName);
        Assert.False(TestScene.Logged("error:"));
        // While the pay dialog is over game3_1, the Camera2d of PanelControl2 is off. Closing the
        // dialog turns it on again.
        Send("onChangePay", "0_1_6_qq_id");   // the banner closed: the pay dialog, and its close brings the pieces' camera back
        Send("onCloseBanner", "");
        TestScene.Run(0.5f);
        Assert.False(Object.FindObjectOfType<PanelControl2>().Camera2d.activeSelf);
        TestScene.Tap("buttonClose");
        TestScene.Run(0.5f);
        Assert.Null(Dialog("PanelPay"));
        Assert.True(Object.FindObjectOfType<PanelControl2>().Camera2d.activeSelf);

        BackOpens("fanhui");
        TestScene.Tap("buttonQuit");
        TestScene.Run(0.5f);
        Assert.Equal("menu", Application.loadedLevelName);
        Assert.Equal(-2f, TestScene.Find("content").transform.localPosition.x, 3);
    }

    [Fact]
    public void BackAsksFirstLeavesTheMenuForHomeAndAGameForTheMenuOrGoesOnPlaying() {
        Menu();
        // From the menu, fanhui's buttonQuit goes home. From a game, its buttonClose keeps the
        // game, turns Camera2d back on, unlocks input and allows the rest dialog.
        BackOpens("fanhui");
        TestScene.Tap("buttonQuit");
        TestScene.Run(0.5f);
        Assert.Equal("home", Application.loadedLevelName);

        Application.LoadLevel("game3_1");
        TestScene.Run(0.5f);
        BackOpens("fanhui");
        Assert.False(Object.FindObjectOfType<PanelControl2>().Camera2d.activeSelf);
        TestScene.Tap("buttonClose");
        TestScene.Run(0.5f);
        Assert.Null(Dialog());
        Assert.Equal("game3_1", Application.loadedLevelName);
        Assert.True(Object.FindObjectOfType<PanelControl2>().Camera2d.activeSelf);
        Assert.False(Locked);
        Assert.True(AD.IsCanShowRest);
        BackOpens("fanhui");
        // Back while the dialog is open closes it and keeps the game. buttonHome then reopens the
        // dialog, and Quit goes to the menu.
        Back();
        TestScene.Run(0.5f);
        Assert.Null(Dialog());
        Assert.Equal("game3_1", Application.loadedLevelName);
        TestScene.Tap("buttonHome");
        TestScene.Run(0.5f);
        TestScene.Tap("buttonQuit");
        TestScene.Run(0.5f);
        Assert.Equal("menu", Application.loadedLevelName);
    }

    [Fact]
    public void TheRestReminderOpensOnEveryScreenAndItsOnlyButtonOrBackBringsTheGameBack() {
        TestScene.Boot();
        // With an idle time of 2, a tap followed by 2.5 s opens the xiuxi dialog on every screen.
        // It has no buttonClose, and the rest dialog is disallowed while it shows.
        Send("onChangeIdleTime", "2");
        foreach (string scene in new[] { "home", "menu", "game3_1" }) {
            Assert.Equal(scene, Application.loadedLevelName);
            Touch.Tap(new Vector3(10, 10, 0));
            TestScene.Run(2.5f);
            Assert.True(TestScene.Find("xiuxi").activeInHierarchy, scene);
            Assert.False(Dialog().transform.Find("buttonClose").gameObject.activeSelf);
            Assert.False(AD.IsCanShowRest);
            TestScene.ClearLog();
            // On the menu Back closes the rest dialog, and elsewhere buttonQuit does. Either way
            // the banner and rest are back, and the loop moves on: home to menu by start, then
            // menu to game3_1 by button3.
            if (scene == "menu") Back(); else TestScene.Tap("buttonQuit");
            TestScene.Run(0.5f);
            Assert.Null(Dialog());
            Assert.True(AD.IsCanShowRest, scene);
            Assert.True(TestScene.Logged("SDK showBanner(TOP)"), scene);
            if (scene != "game3_1") TestScene.Tap(scene == "home" ? "start" : "button3");
            TestScene.Run(1.5f);
        }
    }

    [Fact]
    public void ThePayButtonOpensThePayPanelAndClosingUnpaidKeepsTheButton() {
        TestScene.Boot();
        Send("onChangePay", "0_1_6_qq_id");
        Send("onChangeHomeButton", "{\"leftbottom\":\"0\",\"righttop2\":\"1\"}");
        TestScene.Tap("buttonPay");
        TestScene.Run(0.5f);
        // The panel fills price, qq and userID from the pay string "0_1_6_qq_id".
        Assert.Equal(new[] { "price 6", "QQ qq", "ID id" }, new[] { "price", "qq", "userID" }.Select(n => TestScene.Find(n).GetComponent<tk2dTextMesh>().text));
        TestScene.Tap("buttonBuy");
        // buttonBuy reports the source homeButton. Closing without a purchase keeps buttonPay,
        // shows the banner and allows rest again.
        Assert.True(TestScene.Logged("SDK pay(homeButton)"));
        TestScene.ClearLog();
        TestScene.Tap("buttonClose");
        TestScene.Run(0.5f);
        Assert.Null(Dialog("PanelPay"));
        Assert.True(Object.FindObjectOfType<PanelMenu>().buttonPay.activeSelf);
        Assert.True(TestScene.Logged("SDK showBanner(TOP)"));
        Assert.True(AD.IsCanShowRest);

        // With this answer the buy reports a purchase, so after the close buttonPay is inactive.
        Android.Activity.payAnswer = "1_1_6_qq_id";   // bought: the close reports it and the pay button goes
        TestScene.Tap("buttonPay");
        TestScene.Run(0.5f);
        TestScene.Tap("buttonBuy");
        TestScene.Run(0.1f);
        TestScene.Tap("buttonClose");
        TestScene.Run(0.5f);
        Assert.False(Object.FindObjectOfType<PanelMenu>().buttonPay.activeSelf);
    }

    [Fact]
    public void BackAndTapsAreIgnoredWhileADialogSlides() {
        TestScene.Boot();
        // The first Back starts the slide and locks input. The second Back and the buttonClose tap
        // during the slide change nothing, so one PanelExit stays, showing tuichu.
        Back();
        Assert.True(Locked);
        Back();
        TestScene.Tap("buttonClose");
        TestScene.Run(0.5f);
        Assert.Single(Object.FindObjectsOfType<PanelExit>());
        Assert.True(TestScene.Find("tuichu").activeInHierarchy);
        TestScene.ClearLog();
        // Back during the closing slide is ignored too: one button sound and one banner request
        // only.
        TestScene.Tap("buttonClose");
        Back();
        TestScene.Run(0.5f);
        Assert.Null(Dialog());
        Assert.Equal(1, TestScene.Count("play buttonPress"));
        Assert.Equal(1, TestScene.Count("SDK showBanner(TOP)"));

        // Locked is not read after this, since the locker object is gone.
        Object.Destroy(GameObject.FindGameObjectWithTag("locker"));   // with no locker nothing is locked: Back still asks
        Engine.Step();
        Back();
        TestScene.Run(0.5f);
        Assert.NotNull(Dialog());
    }
}
