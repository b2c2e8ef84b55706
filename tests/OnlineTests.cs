// Online content: the WX config with its tile and panel, native ad images, the icon image, mini-game bundles.
// Everything is served from 127.0.0.1 (a tiny HttpListener on a free port) or from files, and its address is given the way the SDK gives it.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test and calls Dispose after it, so every test has its own
/// listener and tables. files and hits are shared with the server task and guarded by lock(files).
/// </summary>
public class OnlineTests : IDisposable {
    static ADControl AD { get { return ADControl.getInstance(); } }
    readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
    readonly Dictionary<string, int> hits = new Dictionary<string, int>();
    readonly HttpListener server = new HttpListener();
    readonly string url;

    public OnlineTests() {
        // Port 0 lets the system pick a free port. It is read, released, and then used in the
        // HttpListener prefix.
        TcpListener t = new TcpListener(IPAddress.Loopback, 0);
        t.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)t.LocalEndpoint).Port + "/";
        t.Stop();
        server.Prefixes.Add(url);
        server.Start();
        // A background loop answers each request until the listener closes. GetContextAsync
        // throwing then ends the loop.
        Task.Run(async () => {
            while (server.IsListening) {
                HttpListenerContext c;
                try { c = await server.GetContextAsync(); } catch (Exception) { return; }
                string path = c.Request.Url.AbsolutePath.TrimStart('/');
                byte[] b;
                // A request is counted even when it gets a 404, so tests can count failed asks
                // such as missing.json.
                lock (files) { hits[path] = hits.GetValueOrDefault(path) + 1; files.TryGetValue(path, out b); }
                if (b == null) c.Response.StatusCode = 404; else c.Response.OutputStream.Write(b);
                c.Response.Close();
            }
        });
    }
    /// <summary>
    /// Closing the listener stops IsListening and ends the serving loop.
    /// </summary>
    public void Dispose() { server.Close(); }

    /// <summary>
    /// Replaces what a path serves, so the next request gets the new bytes, as with bad.json below.
    /// </summary>
    void Serve(string path, byte[] b) { lock (files) files[path] = b; }
    void Serve(string path, string text) { Serve(path, Encoding.UTF8.GetBytes(text)); }
    int Hits(string path) { lock (files) return hits.GetValueOrDefault(path); }

    /// <summary>Frames go on until the network's answer has come in (real time, at most ms).</summary>
    static void RunUntil(Func<bool> done, int ms = 5000) {
        // Frames are stepped with 2 ms sleeps until done is true or ms of real time pass, and one
        // more frame runs after that. A timeout does not fail here; the assertions that follow do.
        Stopwatch sw = Stopwatch.StartNew();
        while (!done() && sw.ElapsedMilliseconds < ms) { Engine.Step(); Thread.Sleep(2); }
        Engine.Step();
    }
    /// <summary>The server was asked: its answer gets time to arrive.</summary>
    void Asked(string path, int times) { RunUntil(() => Hits(path) == times); RunUntil(() => false, 300); }
    static void Send(string method, string text) {
        Android.Activity.UnitySendMessage("ADControl", method, text);
        Engine.Step(); Engine.Step();
    }
    /// <summary>
    /// Returns the sprite on the "sprite" child, or null when the named object is not found.
    /// </summary>
    static Sprite Picture(string name) { GameObject go = TestScene.Find(name); return go ? go.transform.Find("sprite").GetComponent<SpriteRenderer>().sprite : null; }

    /// <summary>A real PNG of w×h black pixels.</summary>
    static byte[] Png(int w, int h) {
        MemoryStream raw = new MemoryStream();
        // Each of the h rows is a filter byte 0 followed by w*3 zero RGB bytes. For 20×33 that is
        // 33 × 61 = 2013 zero bytes. leaveOpen keeps raw readable after the zlib stream is flushed
        // and disposed.
        using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true)) z.Write(new byte[h * (1 + w * 3)]);
        byte[] ihdr = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(ihdr, w);
        BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), h);
        // Bit depth 8 and colour type 2 (RGB) match the 3 bytes per pixel. Compression, filter and
        // interlace stay 0.
        ihdr[8] = 8; ihdr[9] = 2;
        MemoryStream png = new MemoryStream();
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10 });
        // Each chunk is its data length in big-endian, then the type and data, then the CRC-32 of
        // type and data as PNG requires. The CRC uses the reflected polynomial, starts at all ones
        // and is inverted at the end.
        foreach ((string type, byte[] data) in new[] { ("IHDR", ihdr), ("IDAT", raw.ToArray()), ("IEND", new byte[0]) }) {
            byte[] td = Encoding.ASCII.GetBytes(type);
            Array.Resize(ref td, 4 + data.Length);
            data.CopyTo(td, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in td) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
            byte[] n = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(n, data.Length); png.Write(n);
            png.Write(td);
            BinaryPrimitives.WriteUInt32BigEndian(n, ~crc); png.Write(n);
        }
        return png.ToArray();
    }
    static byte[] Webp(int w, int h) {
        // Lossless WebP of w×h RGBA pixels, all zero.
        return Sdcb.SimdCodecs.Webp.WebpEncoder.EncodeLossless(new byte[w * h * 4], w, h, Sdcb.SimdCodecs.Abstractions.PixelFormat.Rgba32, null, 0);
    }
    /// <summary>A bundle in the stand-in's format: a zip with the scene entry.</summary>
    static byte[] Bundle(string scene) {
        // leaveOpen keeps m readable after the archive is disposed and its central directory
        // written. The single entry is Assets/MiniGames/<scene>.unity.
        MemoryStream m = new MemoryStream();
        using (ZipArchive zip = new ZipArchive(m, ZipArchiveMode.Create, true))
            using (Stream s = zip.CreateEntry("Assets/MiniGames/" + scene + ".unity").Open()) s.Write(Encoding.UTF8.GetBytes("scene"));
        return m.ToArray();
    }

    string WxJson(string force) {
        // Two entries. Only gh_a's isForceOpen comes from the argument, and gh_b's is always "0".
        return "{\"xcx\":[{\"id\":\"gh_a\",\"pic1\":\"" + url + "a1.png\",\"pic2\":\"" + url + "a2.png\",\"path\":\"pages/a\",\"isForceOpen\":\"" + force + "\",\"reShow\":\"0\"},"
            + "{\"id\":\"gh_b\",\"pic1\":\"" + url + "b1.png\",\"pic2\":\"" + url + "b2.png\",\"path\":\"pages/b\",\"isForceOpen\":\"0\",\"reShow\":\"0\"}]}";
    }

    /// <summary>Home gets the config from the SDK's address; gh_b was clicked before, so the menu's panel shows gh_a.</summary>
    void OpenWxPanel(string force) {
        // Tiles use pic1 at 20×33 and the panel uses pic2 at 40×50. The tile's sprite is scaled to
        // 99 / 33 = 3 in height.
        Serve("wx.json", WxJson(force));
        foreach (string p in new[] { "a1.png", "b1.png" }) Serve(p, Png(20, 33));
        foreach (string p in new[] { "a2.png", "b2.png" }) Serve(p, Png(40, 50));
        TestScene.Boot();
        // gh_b is marked as clicked before the config arrives, which leaves gh_a for the panel.
        PlayerPrefs.SetInt("gh_b", 1);
        Send("onChangeWX", "1|" + url + "wx.json");
        RunUntil(() => Picture("buttonWX") != null);
        Assert.Equal(99f / 33f, TestScene.Find("buttonWX").transform.Find("sprite").localScale.y, 3);
        TestScene.Tap("start");
        RunUntil(() => TestScene.Find("panelWX") != null && TestScene.Find("panelWX").activeSelf);
        TestScene.Run(0.5f);
    }

    [Fact]
    public void WxConfigFillsTheListTheTilesAndTheMenuPanelThatClicksOrCloses() {
        OpenWxPanel("0");
        // The two entries are expected at indices 1 and 2 of wxList, in JSON order.
        Assert.Equal(new[] { "gh_a", "gh_b" }, new[] { AD.wxList[1].id, AD.wxList[2].id });
        Assert.False(AD.wxList[1].isClick);
        Assert.True(AD.wxList[2].isClick);
        Assert.Equal("menu", Application.loadedLevelName);
        // The panel shows pic2, which is 40 wide, not the 20-wide tile image.
        Assert.Equal(40, Picture("panelWX").texture.width);
        Assert.True(AD.wxList[1].isShow);
        Assert.True(TestScene.Find("buttonClose").activeSelf);
        Assert.True(TestScene.Logged("SDK hideBanner(True)"));
        // buttonOpen marks gh_a clicked and stores 1 under its id. It calls openS with the id and
        // path, then removes the panel.
        TestScene.Tap("buttonOpen");
        TestScene.Run(0.5f);
        Assert.True(AD.wxList[1].isClick);
        Assert.Equal(1, PlayerPrefs.GetInt("gh_a", 0));
        Assert.True(TestScene.Logged("SDK openS(gh_a, pages/a)"));
        Assert.Null(TestScene.Find("panelWX"));

        // A second boot repeats the setup so the close path can be checked. Closing opens nothing,
        // shows the banner again and allows rest.
        OpenWxPanel("0");
        TestScene.ClearLog();
        TestScene.Tap("buttonClose");
        TestScene.Run(0.5f);
        Assert.Null(TestScene.Find("panelWX"));
        Assert.False(TestScene.Logged("SDK openS"));
        Assert.True(AD.IsCanShowRest);
        Assert.True(TestScene.Logged("SDK showBanner(TOP)"));
    }

    // a failed load (no file, or JSON that is not a config) leaves the state FAIL: the next screen's GetJson loads again
    [Fact]
    public void BadWxAddressOrJsonIsTriedAgainByTheNextScreen() {
        // bad.json is cut off after "xcx", and missing.json is never served, so it gets a 404.
        Serve("bad.json", "{\"xcx\":");
        Serve("a1.png", Png(20, 33));
        Serve("b1.png", Png(20, 33));
        TestScene.Boot();
        Send("onChangeWX", "1|" + url + "missing.json");
        Asked("missing.json", 1);
        TestScene.Tap("start");
        // Tapping start loads the menu, and the menu asks for missing.json again, which makes two
        // hits.
        Asked("missing.json", 2);
        Assert.Equal(2, Hits("missing.json"));
        Send("onChangeWX", "1|" + url + "bad.json");
        Asked("bad.json", 1);
        // The same address now serves a valid config. Going back home fetches it a second time,
        // and the tile appears.
        Serve("bad.json", WxJson("0"));
        TestScene.Tap("back");
        TestScene.Run(0.5f);
        TestScene.Tap("buttonQuit");
        RunUntil(() => Picture("buttonWX") != null);
        Assert.Equal(2, Hits("bad.json"));
        Assert.Equal("home", Application.loadedLevelName);
    }

    [Fact]
    public void NativeAdImagesInPngAndWebpBecomeSpritesAFailedOneIsLeftOut() {
        Serve("n1.png", Png(30, 20));
        Serve("n2.webp", Webp(12, 7));
        TestScene.Boot();
        List<ADSTATE> said = new List<ADSTATE>();
        AD.nativeCallBack += (s, list) => said.Add(s);
        // The third image gets a 404. The callback reports SHOW once and leaves only the other two
        // images, each keeping its index from the list: 0 for the PNG and 1 for the WebP.
        Send("onChangeNativeState", "{\"exit\":[{\"imageUrl\":\"" + url + "n1.png\"},{\"imageUrl\":\"" + url + "n2.webp\"},{\"imageUrl\":\"" + url + "gone.png\"}]}");
        RunUntil(() => said.Count > 0);
        Assert.Equal(new[] { ADSTATE.SHOW }, said);
        Assert.Equal(2, AD.Natives.Count);
        NativeInfoBlock png = AD.Natives.Find(n => n.index == 0), webp = AD.Natives.Find(n => n.index == 1);
        Assert.Equal(new[] { 30, 20, 12, 7 }, new[] { png.image.texture.width, png.image.texture.height, webp.image.texture.width, webp.image.texture.height });
        Assert.Equal(url + "n2.webp", webp.imageUrl);
        // "error" reports FAILED and empties the list.
        Send("onChangeNativeState", "error");
        Assert.Equal(new[] { ADSTATE.SHOW, ADSTATE.FAILED }, said);
        Assert.Empty(AD.Natives);
    }

    [Fact]
    public void IconAddressFromTheSdkIsShownOnTheHomeIconButton() {
        Serve("icon.png", Png(50, 60));
        TestScene.Boot();
        // The icon address is set before the home buttons arrive. With leftbottom "1", the game
        // asks getIconSrc and loads the image; its height of 60 gives a scale of 99 / 60 = 1.65.
        Android.Activity.iconSrc = url + "icon.png";
        Send("onChangeHomeButton", "{\"lefttop\":\"0\",\"righttop\":\"0\",\"leftbottom\":\"1\",\"rightbottom\":\"0\",\"righttop2\":\"0\"}");
        RunUntil(() => Picture("buttonIcon") != null);
        Assert.True(TestScene.Logged("SDK getIconSrc()"));
        Assert.True(TestScene.Find("buttonIcon").activeSelf);
        Assert.Equal(50, Picture("buttonIcon").texture.width);
        Assert.Equal(99f / 60f, TestScene.Find("buttonIcon").transform.Find("sprite").localScale.y, 3);
        TestScene.Tap("buttonIcon");
        Assert.True(TestScene.Logged("SDK showIconAD()"));
    }

    [Fact]
    public void MiniGameBundleFromAnAddressOrStreamingAssetsAsksForItsScene() {
        // The file is written only inside the try and deleted in finally, so no later test finds
        // it.
        string buildin = Path.Combine(Application.streamingAssetsPath, "onlinetest.unity3d");
        Serve("games/race.unity3d", Bundle("race"));
        TestScene.Boot();
        List<string> said = new List<string>();
        AD.MiniGameCallBack += s => said.Add(s);
        // "|path" downloads from the address. It reports loading, then success, loads the race
        // scene and stores home as homeName.
        Send("startMiniGame", url + "games/race.unity3d|path");
        RunUntil(() => said.Count > 1);
        Assert.Equal(new[] { "loading", "success" }, said);
        Assert.Equal(new[] { "Assets/MiniGames/race.unity" }, AD.currentMiniGameAB.GetAllScenePaths());
        Assert.Equal("home", PlayerPrefs.GetString("homeName"));
        Assert.True(TestScene.Logged("scene loaded race"));

        try {
            File.WriteAllBytes(buildin, Bundle("onlinetest"));
            // "|buildin" reads the bundle from StreamingAssets by file name, and the loaded bundle
            // is a streamed scene bundle.
            Send("startMiniGame", "onlinetest.unity3d|buildin");
            TestScene.Run(0.1f);
            Assert.Equal(new[] { "loading", "success", "loading", "success" }, said);
            Assert.True(AD.currentMiniGameAB.isStreamedSceneAssetBundle);
            Assert.True(TestScene.Logged("scene loaded onlinetest"));
        } finally { File.Delete(buildin); }

        said.Clear();
        // Once the file is deleted, the buildin load fails, and the unserved address fails too.
        // Each reports loading, then failed.
        Send("startMiniGame", "onlinetest.unity3d|buildin");
        Send("startMiniGame", url + "games/none.unity3d|path");
        RunUntil(() => said.Count > 3);
        Assert.Equal(new[] { "loading", "failed", "loading", "failed" }, said);
    }
}
