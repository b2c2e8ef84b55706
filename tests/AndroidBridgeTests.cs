// The Android bridge and its ad SDK: what the SDK sends reaches the game's screens, and what they ask reaches the SDK.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class AndroidBridgeTests {
    /// <summary>
    /// Each read calls ADControl.getInstance() again, so after a second boot inside one test it
    /// reaches whatever instance that call then returns.
    /// </summary>
    static ADControl AD { get { return ADControl.getInstance(); } }
    static PanelMenu Home { get { return Object.FindObjectOfType<PanelMenu>(); } }
    /// <summary>
    /// Looks up the object tagged "audio" on every read and returns the m_AudioBG source of its
    /// ItselfAudio.
    /// </summary>
    static AudioSource Music { get { return GameObject.FindGameObjectWithTag("audio").GetComponent<ItselfAudio>().m_AudioBG; } }
    /// <summary>
    /// True when any AudioSource on the audio object is playing a clip with that name. A source
    /// with no clip never counts.
    /// </summary>
    static bool EffectPlaying(string clip) {
        return GameObject.FindGameObjectWithTag("audio").GetComponents<AudioSource>().Any(a => a.isPlaying && a.clip != null && a.clip.name == clip);
    }
    /// <summary>
    /// A new temp path that ends in a GUID in "N" form, which is 32 hex digits with no hyphens, so
    /// no earlier run has used it.
    /// </summary>
    static string NewDataDir() { return Path.Combine(Path.GetTempPath(), "kidsmusic-test-" + System.Guid.NewGuid().ToString("N")); }

    /// <summary>What the SDK sends, as the start's `send ADControl METHOD TEXT` does.</summary>
    static void Send(string method, string text) {
        // The message goes to the object named ADControl with the same method and text the SDK
        // uses. Two frames are then stepped before the caller asserts.
        Android.Activity.UnitySendMessage("ADControl", method, text);
        Engine.Step(); Engine.Step();
    }

    // The SDK's own "fail" answer at boot is BootLoadsHomeAndStartsTheTitleScreen (StartTests).
    [Fact]
    public void SplashCloseLoadsHomeShowAndPortraitDoNot() {
        // The test boots through Builders.Start, not TestScene.Boot, and sets answerSplash to
        // false. The splash states therefore come only from the Send calls below.
        Builders.Start(NewDataDir(), SystemLanguage.ChineseSimplified);
        Android.Activity.answerSplash = false;
        TestScene.Run(1.5f);
        Assert.True(TestScene.Logged("SDK initAD(ADControl)"));
        // "show" and "portrait" leave the game on boot, and the screen is portrait after them.
        // Only "close" loads home and turns the screen to LandscapeLeft.
        Send("onChangeSplashState", "show");
        TestScene.Run(1f);
        Send("onChangeSplashState", "portrait");
        TestScene.Run(1f);
        Assert.Equal("boot", Application.loadedLevelName);
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        Send("onChangeSplashState", "close");
        TestScene.Run(1f);
        Assert.Equal("home", Application.loadedLevelName);
        Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
    }

    [Fact]
    public void ScreensAskForATopBannerHideItForADialogAndHearItsHeight() {
        TestScene.Boot();
        Assert.True(TestScene.Logged("SDK showBanner(TOP)"));
        List<string> got = new List<string>();
        // The handler formats the height with two decimals in the invariant culture. "90" gives
        // BannerHeight 90 and "SHOW 0.90", so the callback receives the sent number divided by
        // 100. "-1" gives "FAILED -1.00" and "0" gives "CLOSE 0.00".
        AD.bannerCallBack += (s, h) => got.Add(s + " " + h.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
        Send("onChangeBannerState", "90");
        Assert.Equal(90, AD.BannerHeight);
        Send("onChangeBannerState", "-1");
        Send("onChangeBannerState", "0");
        Assert.Equal(new[] { "SHOW 0.90", "FAILED -1.00", "CLOSE 0.00" }, got);

        // The log is cleared so that Logged below sees only what the tap and the later steps
        // write.
        TestScene.ClearLog();
        // quit on home hides the banner with True. The menu asks for the banner again when it
        // loads, and back on the menu hides it and opens PanelExit.
        TestScene.Tap("quit");
        Assert.True(TestScene.Logged("SDK hideBanner(True)"));
        TestScene.Run(0.5f);
        Application.LoadLevel("menu");
        TestScene.Run(0.5f);
        Assert.True(TestScene.Logged("SDK showBanner(TOP)"));
        TestScene.ClearLog();
        TestScene.Tap("back");
        Assert.True(TestScene.Logged("SDK hideBanner(True)"));
        Assert.NotNull(TestScene.Find("PanelExit(Clone)"));
    }

    // the idle time's rest dialog is MenuTests' rest-reminder test
    [Fact]
    public void ComingBackFromTheBackgroundOpensTheRestDialog() {
        TestScene.Boot();
        // A pause and resume with no pay setting opens PanelExit, the rest dialog, and not
        // PanelPay.
        Engine.ApplicationPause(true);
        Engine.ApplicationPause(false);
        TestScene.Run(0.1f);
        Assert.NotNull(TestScene.Find("PanelExit(Clone)"));
        Assert.Null(TestScene.Find("PanelPay(Clone)"));
    }

    [Fact]
    public void BackFromAnAdOrAClosedBannerOpenThePayPanelWhenPayIsShownAndUnpaid() {
        TestScene.Boot();
        // Once a pay string has arrived and a banner click has been reported, the next resume
        // opens PanelPay instead of PanelExit.
        Send("onChangePay", "0_1_6_qq_id");
        Send("onClickBanner", "");
        Engine.ApplicationPause(true);
        Engine.ApplicationPause(false);
        TestScene.Run(0.1f);
        Assert.NotNull(TestScene.Find("PanelPay(Clone)"));
        Assert.Null(TestScene.Find("PanelExit(Clone)"));

        // After a fresh boot, onCloseBanner opens nothing until a pay string has arrived. After
        // one has arrived, it opens PanelPay.
        TestScene.Boot();
        Send("onCloseBanner", "");
        Assert.Null(TestScene.Find("PanelPay(Clone)"));
        Send("onChangePay", "0_1_6_qq_id");
        Send("onCloseBanner", "");
        TestScene.Run(0.1f);
        Assert.NotNull(TestScene.Find("PanelPay(Clone)"));
    }

    [Fact]
    public void PaySettingsShowThePayButtonOnlyWhenShownAndUnpaid() {
        TestScene.Boot();
        // Of the three strings, only "0_1_6_qq_id" leaves buttonPay active. righttop2 "1" is sent
        // again after every pay change, so the result depends on the pay string alone.
        foreach (string pay in new[] { "1_1_6_qq_id", "0_0_6_qq_id", "0_1_6_qq_id" }) {
            Send("onChangePay", pay);
            Send("onChangeHomeButton", "{\"leftbottom\":\"0\",\"righttop2\":\"1\"}");
            Assert.Equal(pay == "0_1_6_qq_id", Home.buttonPay.activeSelf);
        }
    }

    [Fact]
    public void HomeButtonsFollowTheJsonAndMenuMiddleTurnsGameSixIntoFeeds() {
        TestScene.Boot();
        Send("onChangePay", "0_1_6_qq_id");
        Send("onChangeHomeButton", "{\"lefttop\":\"1\",\"righttop\":\"0\",\"rightbottom\":\"1\",\"leftbottom\":\"0\",\"righttop2\":\"1\"}");
        // The checked order is buttonParent, buttonOma, buttonApps, buttonPay. In both JSON
        // strings these follow lefttop, righttop, rightbottom and righttop2.
        Assert.Equal(new[] { true, false, true, true }, new[] { Home.buttonParent, Home.buttonOma, Home.buttonApps, Home.buttonPay }.Select(b => b.activeSelf));
        Send("onChangeHomeButton", "{\"lefttop\":\"0\",\"righttop\":\"1\",\"rightbottom\":\"0\",\"leftbottom\":\"0\",\"righttop2\":\"0\"}");
        Assert.Equal(new[] { false, true, false, false }, new[] { Home.buttonParent, Home.buttonOma, Home.buttonApps, Home.buttonPay }.Select(b => b.activeSelf));

        Application.LoadLevel("menu");
        TestScene.Run(0.5f);
        // On the menu, menumiddle "1" turns button6 into the htt_feeds3 sprite. Tapping it calls
        // showFeeds with the sent url and stays on the menu.
        Send("onChangeHomeButton", "{\"leftbottom\":\"0\",\"menumiddle\":\"1\",\"url\":\"http://feeds.example/f\"}");
        Assert.Equal("htt_feeds3", TestScene.Find("button6").GetComponent<tk2dSprite>().spriteName);
        TestScene.ClearLog();
        TestScene.Tap("button6");
        TestScene.Run(1f);
        Assert.True(TestScene.Logged("SDK showFeeds(http://feeds.example/f)"));
        Assert.Equal("menu", Application.loadedLevelName);
    }

    [Fact]
    public void SoundSettingsSwitchAtOnceAreKeptForTheNextStartAndVideoMuteRestoresThem() {
        // Both boots use the same directory, so the second boot reads the settings the first one
        // wrote.
        string dir = NewDataDir();
        TestScene.Boot(dataDir: dir);
        Assert.True(Music.isPlaying);
        Assert.True(EffectPlaying("1"));
        Send("setBG", "0");
        Send("setEffect", "0");
        Assert.False(Music.isPlaying);
        Assert.False(EffectPlaying("1"));

        TestScene.Boot(dataDir: dir);
        Assert.Equal(0, Exchange.bgSound);
        Assert.Equal(0, Exchange.effectSound);
        Assert.False(Music.isPlaying);
        Assert.False(TestScene.Logged("play 1 on audio"));
        Send("setBG", "1");
        Send("setEffect", "1");
        Assert.True(Music.isPlaying);

        // setVideoMute "1" stops the music and sets effectSound to 0. "0" brings back the values
        // from before, which are 1 here.
        Send("setVideoMute", "1");
        Assert.False(Music.isPlaying);
        Assert.Equal(0, Exchange.effectSound);
        Send("setVideoMute", "0");
        Assert.True(Music.isPlaying);
        Assert.Equal(1, Exchange.effectSound);
    }

    [Fact]
    public void HomeAreasAndTheMenuScreenReachTheSdk() {
        TestScene.Boot();   // the icon area is OnlineTests' icon test
        // leftbottom is "0", so the icon area is off and does not log a show call here.
        Send("onChangeHomeButton", "{\"lefttop\":\"1\",\"righttop\":\"1\",\"rightbottom\":\"1\",\"leftbottom\":\"0\"}");
        TestScene.ClearLog();
        foreach (string b in new[] { "buttonOma", "buttonApps", "buttonParent" }) TestScene.Tap(b);
        // Only lines that contain "] SDK show" count, in log order. A line ending in "SDK
        // showGameCenter()" becomes "showGameCenter": Substring drops everything up to "SDK ", and
        // TrimEnd removes the trailing parentheses.
        Assert.Equal(new[] { "showGameCenter", "showGameRecommend", "showParentsCenter" },
            Engine.log.Where(l => l.Contains("] SDK show")).Select(l => l.Substring(l.IndexOf("SDK ") + 4).TrimEnd('(', ')')));

        Application.LoadLevel("menu");
        TestScene.Run(0.5f);
        // Loading the menu makes the game call showTableScreen with MAP.
        Assert.True(TestScene.Logged("SDK showTableScreen(MAP)"));
    }
}
