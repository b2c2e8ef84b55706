// The three screens of the other version (HomeControl, PanelPianoFree, PanelGu): nothing in this version
// leads to them, so each test builds its scene as the editor laid it out and loads it, then acts as
// the player would (taps, Back) and checks what is seen and heard.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds its screen by hand, loads it through Engine, and then judges it only from
/// outside: from the lines TestScene logs ("play X on Y", "animate name clip", "scene loaded name",
/// "SDK ..."), from sprite alpha and colour, and from enabled flags. Times passed to Run are chosen
/// just past the durations the screens use.
/// </summary>
public class OtherVersionTests {
    // ---- the scenes ----

    /// <summary>Boots, lets the menu's greeting (voice 1, 6 s) end,
    /// registers the scenes the screen leads to (empty), and loads it.</summary>
    static void Open(string name, Action build, params string[] leadsTo) {
        TestScene.Boot();
        TestScene.Run(6f);
        // Set before Reload, so the flag is already true when the home scene is built and started;
        // the home test later taps "product" and expects the icon ad.
        Exchange.isShowProductIcon = true;
        // Each lead-to scene gets an empty builder, so loading it succeeds and logs "scene loaded"
        // without building anything; for example, Open("pianoFree", PianoFree, "piano") lets the
        // keyboard button reach "piano".
        foreach (string s in leadsTo) Engine.RegisterScene(s, () => { });
        Engine.RegisterScene(name, build);
        Reload(name);
    }
    static void Reload(string name) {
        Application.LoadLevel(name);
        // Half a second of frames lets Start and the first updates run before anything is
        // asserted; the tests reuse Reload to come back to a screen after leaving it.
        TestScene.Run(0.5f);
    }

    /// <summary>The first clip is the default one and loops; the others play once (0.5 s).</summary>
    static GameObject Anim(GameObject go, params string[] clips) {
        tk2dSpriteAnimator a = go.AddComponent<tk2dSpriteAnimator>();
        // The Count test runs before each Add, so only the first clip sees zero and loops;
        // Anim(go, "normal", "smile") gives a looping normal and a one-shot smile of 5 frames at
        // 10 fps.
        foreach (string c in clips)
            a.clips.Add(new tk2dSpriteAnimationClip { name = c, fps = 10, frameCount = 5, wrapMode = a.clips.Count == 0 ? tk2dSpriteAnimationClip.WrapMode.Loop : tk2dSpriteAnimationClip.WrapMode.Once });
        return go;
    }
    static GameObject Tree(string name, Transform r, float x, float y, string click) {
        GameObject t = Make.Button(name, r, x, y, r.gameObject, click);
        // The 2-degree z sway is what the tree tests watch: it is disabled right after a tap and
        // enabled again later.
        t.AddComponent<TweenRotation>().to = new Vector3(0, 0, 2);
        return t;
    }
    /// <summary>A tk2dButton (ButtonDownEvent on press) with a collider and a sprite.</summary>
    static GameObject Pad(string name, Transform r, float x, float y) {
        GameObject b = Make.Sprite(name, r, x, y);
        // The 1×1 collider is what lets a tap on the pad land.
        b.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.2f);
        b.AddComponent<tk2dButton>();
        return b;
    }
    static GameObject Fireworks(string name, Transform r) {
        GameObject l = Anim(Make.Sprite(name, r, 0, 0, -1), "lihua");
        // Fireworks start inactive; the song-end and twentieth-hit checks expect activeSelf to
        // become true.
        l.SetActive(false);
        return l;
    }
    static GameObject Prefab(string name, string child = null) {
        GameObject p = Engine.Prefab(name);
        // With a child name, the sprite sits on a child, so the clone is found as "beeFly(Clone)"
        // while its alpha is read from "bee".
        if (child == null) p.AddComponent<tk2dSprite>(); else Make.Sprite(child, p.transform, 0, 0);
        return p;
    }
    /// <summary>Every public GameObject / tk2dSprite field still empty gets a blank sprite named after the field.</summary>
    static void Fill(MonoBehaviour p) {
        // GetFields() with no flags returns only public fields, and fields of other types (arrays,
        // components) are left alone.
        foreach (FieldInfo f in p.GetType().GetFields())
            if (f.GetValue(p) == null && (f.FieldType == typeof(GameObject) || f.FieldType == typeof(tk2dSprite))) {
                // The blank sprites sit at z 2, apart from the wired objects at z 0.
                GameObject go = Make.Sprite(f.Name, p.transform, 0, 0, 2);
                f.SetValue(p, f.FieldType == typeof(GameObject) ? go : go.GetComponent<tk2dSprite>());
            }
    }

    static void Home() {
        GameObject root = Make.Obj("HomeControl");
        HomeControl h = root.AddComponent<HomeControl>();
        Transform r = root.transform;
        h.t1 = Tree("t1", r, -5, 1.5f, "onTree1");
        h.t2 = Make.Button("t2", r, -3, 1.5f, root, "onTree2");
        Make.Button("bush3", r, -5, -1, root, "onTree3");
        Make.Button("bush4", r, -3, -1, root, "onTree4");
        h.role1 = Anim(Make.Sprite("role1", r, 0, 1.5f), "normal");
        h.role1.GetComponent<tk2dSpriteAnimator>().DefaultClip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Once;   // Start makes it loop
        h.role2 = Anim(Make.Button("role2", r, 2, 1.5f, root, "onRole2"), "normal", "smile");
        h.role3 = Anim(Make.Button("role3", r, 4, 1.5f, root, "onRole3"), "normal", "smile");
        // The note pads are tk2dButtons, not message buttons, so their taps go through
        // ButtonDownEvent.
        h.yinfus = new[] { Pad("yinfu1", r, 3, 3), Pad("yinfu2", r, 5, 3) };
        Make.Button("piano", r, -1, -2.5f, root, "onPiano");
        Make.Button("muqin", r, 1, -2.5f, root, "onMuqin");
        Make.Button("drum", r, 3, -2.5f, root, "onGu");
        h.productIconButton = Make.Button("product", r, 5.6f, -2.9f, root, "onProduct");
        h.yeziInstantiate = Prefab("yezi");
        h.beeInstantiate = Prefab("beeFly", "bee");
        h.butterflyInstantiate = Prefab("butterflyFly", "butterfly");
        Fill(h);
    }

    static void PianoFree() {
        GameObject root = Make.Obj("PanelPianoFree");
        PanelPianoFree p = root.AddComponent<PanelPianoFree>();
        Transform r = root.transform;
        // The background collider spans 12.8×7.2 at z 1, so a tap on "bg" lands even with no
        // button under it; each piano note is one such tap.
        Make.Obj("bg", r, 0, 0, 1).AddComponent<BoxCollider>().size = new Vector3(12.8f, 7.2f, 0.1f);
        p.tree1 = Tree("tree1", r, -5, 1.5f, "onTree1");
        p.tree2 = Make.Button("tree2", r, 5, 1.5f, root, "onTree2");
        p.role1 = Anim(Make.Sprite("role1", r, -2, 1.5f), "normal");
        p.role2 = Anim(Make.Button("role2", r, 0, 1.5f, root, "onRole2"), "normal", "smile");
        p.role3 = Anim(Make.Sprite("role3", r, 2, 1.5f), "normal");
        p.lihua1 = Fireworks("lihua1", r);
        p.lihua2 = Fireworks("lihua2", r);
        p.fish = Make.Sprite("fish", r, 1.9f, -2.2f);
        p.fish.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.2f);
        // The splash child is what the fish tap is expected to start playing.
        Anim(Make.Sprite("shuizhu", p.fish.transform, 0, 0), "splash");
        p.yinfu1 = Make.Obj("yinfu1", r);
        p.yinfu2 = Make.Obj("yinfu2", r);
        p.yinfu3 = Make.Obj("yinfu3", r);
        // Each note object gets an emitter so the "emit yinfuN" log and the emit flag can be
        // checked.
        foreach (GameObject y in new[] { p.yinfu1, p.yinfu2, p.yinfu3 }) y.AddComponent<ParticleEmitter>();
        p.buttonPlayAuto = Make.Button("buttonPlayAuto", r, 5.6f, -2.9f, root, "onPlayMode");
        Make.Button("next", r, 4.4f, -2.9f, root, "onNextSong");
        Make.Button("back", r, 3.2f, -2.9f, root, "onBackSong");
        Make.Button("keyboard", r, -4.4f, -2.9f, root, "onKeyBoard");
        Make.Button("menu", r, -5.6f, 2.9f, root, "onMenu");
        p.touchInstantiate = Prefab("touch");
        Fill(p);
    }

    static void Gu() {
        GameObject root = Make.Obj("PanelGu");
        PanelGu g = root.AddComponent<PanelGu>();
        Transform r = root.transform;
        // The pads are named "1" to "8" and set 1.5 apart: i = 1 gives x -5.25 and i = 8 gives
        // -5.25 + 10.5 = 5.25. With these names a tap on i.ToString() is expected to log "play gu"
        // + i.
        g.buttons = Enumerable.Range(1, 8).Select(i => Pad(i.ToString(), r, -5.25f + 1.5f * (i - 1), -1.5f)).ToArray();
        g.guTXInstantiate = Prefab("guTX");
        g.tree1 = Tree("tree1", r, -5, 1.5f, "onTree1");
        g.tree2 = Make.Button("tree2", r, 5, 1.5f, root, "onTree2");
        g.role1 = Anim(Make.Button("role1", r, -1, 1.5f, root, "onRole1"), "normal", "smile");
        g.role2 = Anim(Make.Sprite("role2", r, 1, 1.5f), "normal");
        g.lihua1 = Fireworks("lihua1", r);
        g.lihua2 = Fireworks("lihua2", r);
        Make.Button("menu", r, -5.6f, 2.9f, root, "onMenu");
        Fill(g);
    }

    // ---- acting and looking ----

    static void Back() { Input.PressKey(KeyCode.Escape); Engine.Step(); }
    static T Get<T>(string name) where T : Component { return TestScene.Find(name).GetComponent<T>(); }
    static float Alpha(string name) { return Get<tk2dSprite>(name).color.a; }
    /// <summary>
    /// An enabled collider on the object tagged "locker" counts as input being blocked; it is
    /// expected while a scene change is pending and while fireworks play.
    /// </summary>
    static bool Locked() { return GameObject.FindGameObjectWithTag("locker").GetComponent<BoxCollider>().enabled; }
    static void TapTimes(string name, int n) { for (int i = 0; i < n; i++) TestScene.Tap(name); }

    // ---- the jobs ----

    [Fact]
    public void HomeOfTheOtherVersionPlaysItsSceneryAndLeadsToTheInstruments() {
        Open("home", Home);
        Assert.True(TestScene.Logged("SDK showTableScreen(home)"));
        Assert.True(TestScene.Logged("play 1 on audio"));
        Assert.True(GameObject.FindGameObjectWithTag("audio").GetComponent<ItselfAudio>().m_AudioBG.isPlaying);
        Assert.True(Get<tk2dSpriteAnimator>("role1").Playing && Get<tk2dSpriteAnimator>("role3").Playing);
        Assert.Equal(tk2dSpriteAnimationClip.WrapMode.Loop, Get<tk2dSpriteAnimator>("role1").DefaultClip.wrapMode);

        TestScene.Tap("t1");
        Assert.True(TestScene.Logged("play tree on audio") && TestScene.Logged("play fall on audio"));
        // The sway stops at once on the tap and is checked again after 1.5 s; by then the leaf
        // clone has moved more than 0.5 in x, and it is gone 1.2 s later.
        Assert.False(Get<TweenRotation>("t1").enabled);
        float leafX = TestScene.Find("yezi(Clone)").transform.position.x;
        TestScene.Run(1.5f);
        Assert.True(Get<TweenRotation>("t1").enabled);
        Assert.True(Math.Abs(TestScene.Find("yezi(Clone)").transform.position.x - leafX) > 0.5f);
        TestScene.Run(1.2f);
        Assert.Null(TestScene.Find("yezi(Clone)"));

        // Each row holds the bush to tap, the sprite child whose alpha fades, and the clone name;
        // the butterfly's sound is logged as "butterFly".
        foreach (string[] b in new[] { new[] { "bush3", "bee", "beeFly(Clone)" }, new[] { "bush4", "butterfly", "butterflyFly(Clone)" } }) {
            TestScene.Tap(b[0]);
            Assert.True(TestScene.Logged("play caocong on audio") && TestScene.Logged("play " + (b[1] == "bee" ? "bee" : "butterFly") + " on audio"));
            float y = TestScene.Find(b[2]).transform.position.y;
            TestScene.Run(1.3f);
            // Within 1.3 s the flyer has risen more than one unit and started fading; 0.5 s later
            // it is destroyed.
            Assert.True(TestScene.Find(b[2]).transform.position.y > y + 1f);
            Assert.True(Alpha(b[1]) < 1f);
            TestScene.Run(0.5f);
            Assert.Null(TestScene.Find(b[2]));
        }

        // role3 plays the "shame" sound, but its animation is still "smile". "normal" comes back
        // only once the 0.5 s one-shot ends, which is why it is checked both before and after the
        // 0.6 s wait.
        foreach (string[] role in new[] { new[] { "role2", "smile" }, new[] { "role3", "shame" } }) {
            TestScene.ClearLog();
            TestScene.Tap(role[0]);
            Assert.True(TestScene.Logged("play " + role[1] + " on audio") && TestScene.Logged("animate " + role[0] + " smile"));
            Assert.False(TestScene.Logged("animate " + role[0] + " normal"));
            TestScene.Run(0.6f);
            Assert.True(TestScene.Logged("animate " + role[0] + " normal"));
        }

        TestScene.Tap("yinfu1");
        TestScene.Run(0.5f);
        // After 0.5 s of fading the pad is below 0.8 alpha; a second tap during the fade must not
        // replay the sound, so the count stays at 1.
        Assert.True(Alpha("yinfu1") < 0.8f);
        TestScene.Tap("yinfu1");
        Assert.Equal(1, TestScene.Count("play yinfu on audio"));
        TestScene.Run(1.6f);
        // By 2.1 s after the first tap the pad is opaque and enabled again, and the next tap
        // sounds.
        Assert.True(Alpha("yinfu1") > 0.95f && Get<tk2dButton>("yinfu1").enabled);
        TestScene.Tap("yinfu1");
        Assert.Equal(2, TestScene.Count("play yinfu on audio"));

        Back();
        Assert.True(TestScene.Logged("SDK showExitAD()"));
        TestScene.Tap("product");
        Assert.True(TestScene.Logged("SDK showIconAD()"));

        // piano and drum go on into their real scenes, unlocked: the first key of song 1 and the first drum answer a tap
        foreach (string[] go in new[] { new[] { "piano", "pianoFree", "normal", "scenePiano", "bg", "play 1 on PanelPianoFree" }, new[] { "muqin", "muQinFree", "back", "sceneMuqin" }, new[] { "drum", "gu", "2", "sceneGu", "1", "play gu1 on audio" } }) {
            Open("home", Home, "muQinFree");
            // These are registered after Open, so both names build their real screens; "muQinFree"
            // keeps its empty builder, and so that row ends at the length-4 check.
            Engine.RegisterScene("pianoFree", PianoFree);
            Engine.RegisterScene("gu", Gu);
            TestScene.Tap(go[0]);
            Assert.True(TestScene.Logged("play " + go[2] + " on audio") && TestScene.Logged("play " + go[3] + " on audio"));
            Assert.True(Locked());
            // The scene must not load by 0.8 s and must have loaded by 1.1 s after the tap, while
            // the locker stays enabled.
            TestScene.Run(0.8f);
            Assert.False(TestScene.Logged("scene loaded " + go[1]));
            TestScene.Run(0.3f);
            Assert.True(TestScene.Logged("scene loaded " + go[1]));
            // Once the next scene has loaded, the home reference in Exchange is cleared and input
            // is unlocked.
            Assert.Null(Exchange.home);
            Assert.False(Locked());
            if (go.Length == 4) continue;
            // The extra 0.5 s lets the new screen start before its first key or drum is tapped.
            TestScene.Run(0.5f);
            TestScene.Tap(go[4]);
            Assert.True(TestScene.Logged(go[5]));
        }
    }

    [Fact]
    public void PianoFreePlaysTheSongTapByTap() {
        Open("pianoFree", PianoFree, "piano");
        // On load the play screen shows the table-screen ad for "play" and plays effect6; the log
        // is then cleared so that later counts start at zero.
        Assert.True(TestScene.Logged("SDK showTableScreen(play)") && TestScene.Logged("play effect6 on audio"));
        TestScene.ClearLog();
        TestScene.Tap("bg");
        Assert.True(TestScene.Logged("play 1 on PanelPianoFree"));
        // A single tap plays clip 1, starts role1 and role3, emits from the first note object and
        // spawns a touch clone; after 0.7 s, role1 is paused again.
        Assert.True(TestScene.Logged("animate role1 normal") && TestScene.Logged("animate role3 normal") && TestScene.Logged("emit yinfu1"));
        Assert.NotNull(TestScene.Find("touch(Clone)"));
        TestScene.Run(0.7f);
        Assert.True(Get<tk2dSpriteAnimator>("role1").Paused);
        Assert.False(Get<ParticleEmitter>("yinfu2").emit);

        // 23 more taps reach clip 24 with no cheer; the next tap, the 25th, ends song 1.
        TapTimes("bg", 23);
        Assert.True(TestScene.Logged("play 24 on PanelPianoFree"));
        Assert.False(TestScene.Logged("play cheer on audio"));
        TestScene.Tap("bg");
        Assert.True(TestScene.Logged("play 25 on PanelPianoFree") && TestScene.Logged("play cheer on audio") && TestScene.Logged("play pao on audio"));
        GameObject lihua = TestScene.Find("lihua1");
        Assert.True(lihua.activeSelf && Locked());
        // This tap falls while the screen is locked, so clip 1 is still counted once; after 2.1 s
        // the lock is gone and the next tap starts the song over.
        TestScene.Tap("bg");
        Assert.Equal(1, TestScene.Count("play 1 on PanelPianoFree"));
        TestScene.Run(2.1f);
        Assert.False(Locked());
        TestScene.Tap("bg");
        Assert.Equal(2, TestScene.Count("play 1 on PanelPianoFree"));

        TestScene.ClearLog();
        TestScene.Tap("buttonPlayAuto");
        // The auto button shows "stop" while auto play runs; within 0.5 s it has played up to clip
        // 4 with no taps.
        Assert.Equal("stop", Get<tk2dSprite>("buttonPlayAuto").spriteName);
        TestScene.Run(0.5f);
        Assert.True(TestScene.Logged("play 4 on PanelPianoFree"));
        TestScene.Tap("buttonPlayAuto");
        Assert.Equal("play", Get<tk2dSprite>("buttonPlayAuto").spriteName);
        TestScene.ClearLog();
        TestScene.Run(1f);
        // After auto play is stopped, a full second passes with no clip, and by then the fireworks
        // are off.
        Assert.False(TestScene.Logged("on PanelPianoFree"));
        Assert.False(lihua.activeSelf);

        TestScene.Tap("fish");
        Assert.True(TestScene.Logged("play fish on audio") && Get<tk2dSpriteAnimator>("shuizhu").Playing);
        TestScene.Tap("role2");
        Assert.True(TestScene.Logged("play smile on audio") && TestScene.Logged("animate role2 smile"));
        TestScene.Tap("tree1");
        Assert.True(TestScene.Logged("play tree on audio") && !Get<TweenRotation>("tree1").enabled);

        TestScene.Tap("keyboard");
        // "keyboard" loads "piano"; after a reload, "menu" and Back each load home, so home is
        // loaded twice in all.
        Assert.True(TestScene.Logged("scene loaded piano"));
        Reload("pianoFree");
        TestScene.Tap("menu");
        Reload("pianoFree");
        Back();
        TestScene.Run(0.1f);
        Assert.Equal(2, TestScene.Count("scene loaded home"));
    }

    [Fact]
    public void PianoFreeSongsWrapBothWays() {
        Open("pianoFree", PianoFree);
        TestScene.Tap("back");                 // 1 → 5: 48 clips
        TapTimes("bg", 47);
        Assert.False(TestScene.Logged("play cheer on audio"));
        TestScene.Tap("bg");
        Assert.True(TestScene.Logged("play 48 on PanelPianoFree") && TestScene.Logged("play cheer on audio"));
        // The 2.1 s wait outlasts the song-end lock, so the taps that follow count.
        TestScene.Run(2.1f);
        TestScene.Tap("next");                 // 5 → 1: 25 clips
        TapTimes("bg", 25);
        // The 25 taps finish song 1 and set off the second cheer.
        Assert.Equal(2, TestScene.Count("play cheer on audio"));
    }

    [Fact]
    public void GuHighlightsADrumAndCheersAfterTwentyHits() {
        Open("gu", Gu);
        Assert.True(TestScene.Logged("SDK showTableScreen(play)") && TestScene.Logged("play effect7 on audio"));
        PanelGu g = UnityEngine.Object.FindObjectOfType<PanelGu>();
        // The lit drum is taken as the button nearest the "gu" highlight, so lit() follows the
        // highlight wherever it moves.
        Func<string> lit = () => g.buttons.OrderBy(b => Vector3.Distance(b.transform.position, g.gu.transform.position)).First().name;
        Color c = Get<tk2dSprite>("gu").color;
        // A single frame is enough to change the highlight's colour, which shows that it animates.
        Engine.Step();
        Assert.NotEqual(c, Get<tk2dSprite>("gu").color);

        string other = g.buttons.First(b => b.name != lit()).name;
        // A drum that is not lit sounds, but no role animates.
        TestScene.Tap(other);
        Assert.True(TestScene.Logged("play gu" + other + " on audio"));
        Assert.False(TestScene.Logged("animate role1"));
        var seen = new System.Collections.Generic.HashSet<string>();
        // Twenty hits on whichever drum is lit, each starting both roles; no cheer may come before
        // the twentieth.
        for (int hits = 1; hits <= 20; hits++) {
            Assert.False(TestScene.Logged("play cheer on audio"));
            seen.Add(lit());
            TestScene.ClearLog();
            TestScene.Tap(lit());
            Assert.True(TestScene.Logged("animate role1 normal") && TestScene.Logged("animate role2 normal"));
        }
        // The highlight has to land on more than one drum over the twenty hits.
        Assert.True(seen.Count > 1);
        Assert.True(TestScene.Logged("play cheer on audio") && TestScene.Logged("play pao on audio"));
        Assert.True(TestScene.Find("lihua2").activeSelf && Locked());
        // This lock lasts past 3 s, where the piano's lasted 2.1 s.
        TestScene.Run(3.1f);
        Assert.False(Locked());

        for (int i = 1; i <= 8; i++) {
            TestScene.ClearLog();
            TestScene.Tap(i.ToString());
            Assert.True(TestScene.Logged("play gu" + i + " on audio"));
            // Each drum spawns its effect clone within 0.2 of itself, and the clone is gone 0.5 s
            // later.
            Assert.True(Vector3.Distance(TestScene.Find("guTX(Clone)").transform.position, g.buttons[i - 1].transform.position) < 0.2f);
            TestScene.Run(0.3f);
            if (i >= 6) Assert.NotEqual(0f, TestScene.Find("t" + (i == 6 ? 1 : i - 4)).transform.localEulerAngles.z);   // 6, 7, 8 shake t1, t3, t4
            TestScene.Run(0.2f);
            Assert.Null(TestScene.Find("guTX(Clone)"));
        }

        TestScene.Tap("tree1");
        Assert.True(TestScene.Logged("play tree on audio") && !Get<TweenRotation>("tree1").enabled);
        TestScene.Tap("role1");
        Assert.True(TestScene.Logged("play shame on audio") && TestScene.Logged("animate role1 smile"));
        TestScene.Run(0.6f);
        // role1's smile plays once and then stops, and no "normal" follows it here.
        Assert.False(Get<tk2dSpriteAnimator>("role1").Playing);

        TestScene.Tap("menu");
        Reload("gu");
        Back();
        TestScene.Run(0.1f);
        Assert.Equal(2, TestScene.Count("scene loaded home"));
    }
}
