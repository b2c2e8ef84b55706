// The scenes the game loads, built as the Unity editor would have laid them out: the objects each
// scene's scripts find, with their inspector fields filled (placeholder clips and blank sprites for
// the missing art). Shared by the start (Program) and the tests.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Builders {
    /// <summary>The games of the menu (there is no game 10).</summary>
    public static readonly int[] Games = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 11, 12, 13 };
    /// <summary>The tag of the boot object whose tag is the XOR key of the sound bundle.</summary>
    public const string SoundKey = "sytatra";

    /// <summary>Sets the stand-in up as the phone would be and loads the boot scene.</summary>
    public static void Start(string dataDir, SystemLanguage language) {
        Engine.Reset();
        Application.persistentDataPath = dataDir;
        Application.platform = RuntimePlatform.Android;
        Application.systemLanguage = language;
        // 1280×720 is exactly 16:9: 1280·9 = 11520 = 720·16, so UIadaptation.IsScreenAbove16_9 is
        // false and ScreenScale_Base16_9 and getOnly are both 1.
        Screen.width = 1280; Screen.height = 720;
        Android.Activity.Install();
        Engine.RegisterScene("boot", Boot);
        Engine.RegisterScene("home", Home);
        Engine.RegisterScene("menu", Menu);
        foreach (int n in Games) {
            // g is a copy of n, so each lambda keeps its own game number when it runs later, at
            // scene load.
            int g = n;
            // Each game gets two scenes: "game<N>_1" built by Puzzle and "game<N>" built by
            // FreePlay, so the 12 games give 24 scenes besides boot, home and menu.
            Engine.RegisterScene("game" + g + "_1", () => Puzzle.Build(g));
            Engine.RegisterScene("game" + g, () => FreePlay.Build(g));
        }
        Engine.LoadScene("boot");
        Engine.Step();
    }

    static void Boot() {
        GameObject cam = Make.Obj("Main Camera", null, 0, 0, -10);
        cam.tag = "MainCamera";
        Camera c = cam.AddComponent<Camera>();
        // A half-height of 3.6 shows 7.2 units vertically, which is 12.8 units across at 16:9;
        // these match the 12.8×7.2 backdrop of the dialogs.
        c.orthographic = true; c.orthographicSize = 3.6f;
        // The camera survives scene loads, so Touch.Point can always use Camera.main.
        UnityEngine.Object.DontDestroyOnLoad(cam);

        GameObject android = Make.Obj("Android");
        android.tag = "Android";
        AndroidUnityInteraction aui = android.AddComponent<AndroidUnityInteraction>();
        aui.isSDK = true;
        // The child "key" carries the SoundKey tag and is handed to AndroidUnityInteraction as its
        // go.
        aui.go = Make.Obj("key", android.transform);
        aui.go.tag = SoundKey;

        GameObject ad = Make.Obj("ADControl");
        ad.AddComponent<ADControlInterface>().panelExitInstantiate = Make.ExitPrefab();

        GameObject audio = Make.Obj("audio");
        audio.tag = "audio";
        ItselfAudio ia = audio.AddComponent<ItselfAudio>();
        ia.m_AudioBG = audio.AddComponent<AudioSource>();
        ia.m_AudioBG.clip = Make.Clip("bgMusic", 60f);
        ia.m_AudioBG.loop = true;
        ia.m_AudioPaint = audio.AddComponent<AudioSource>();
        ia.m_AudioPaint.clip = Make.Clip("paint", 1f);
        ia.m_AudioPaint.playOnAwake = false;
        ia.GamingSource = audio.AddComponent<AudioSource>();
        ia.effects = Make.Clips("effect", 11, 2f);
        ia.canvasButton = Make.Clips("canvas", 12, 1f);
        ia.haha = Make.Clips("haha", 6, 1.5f);
        ia.bg = Make.Clips("bg", 3, 30f);
        // This call runs after the four arrays above are set, so it only fills the clip fields
        // still null, with 8 clips per array.
        Make.FillClipArrays(ia);

        GameObject locker = Make.Obj("locker", null, 0, 0, -5);
        locker.tag = "locker";
        BoxCollider lb = locker.AddComponent<BoxCollider>();
        // The collider is far larger than the view and sits at z -5, in front of the scene; it
        // starts disabled.
        lb.size = new Vector3(100, 100, 0.1f);
        lb.enabled = false;
        locker.AddComponent<Itself>();

        GameObject masker = Make.Obj("masker", null, 0, 0, -4);
        masker.tag = "masker";
        masker.AddComponent<MeshRenderer>().enabled = false;
        masker.AddComponent<ItselfMask>();

        Make.Obj("keyMonitor").AddComponent<ItselfKeyMonitor>();
        // Fresh needs to come last, once the boot objects exist.
        Fresh();
    }

    /// <summary>
    /// Holds each non-singleton static field with the value it had when Fresh first ran.
    /// </summary>
    static Dictionary<FieldInfo, object> firstValues;

    /// <summary>A new app process: the game's statics start over, its singletons finding the boot objects.</summary>
    static void Fresh() {
        // The type list skips compiler-generated types (names starting with "<") and open generic
        // types.
        Type[] types = typeof(ADControl).Assembly.GetTypes().Where(t => !t.Name.StartsWith("<") && !t.ContainsGenericParameters).ToArray();
        // Only static fields declared on each type are taken, leaving out constants and readonly
        // fields.
        IEnumerable<FieldInfo> statics = types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly);
        // On the first call, every class constructor is run so that the snapshot holds initialized
        // values. The snapshot leaves out fields whose type is their own declaring type, and
        // nothing is reset.
        if (firstValues == null) {
            foreach (Type t in types) RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            firstValues = statics.Where(f => f.FieldType != f.DeclaringType).ToDictionary(f => f, f => f.GetValue(null));
            return;
        }
        // On later calls every snapshot value is restored, and each self-typed static is given a
        // new instance. The true argument to CreateInstance lets a non-public constructor be used.
        foreach (KeyValuePair<FieldInfo, object> kv in firstValues) kv.Key.SetValue(null, kv.Value);
        foreach (FieldInfo f in statics.Where(f => f.FieldType == f.DeclaringType)) f.SetValue(null, Activator.CreateInstance(f.FieldType, true));
    }

    static void Home() {
        GameObject root = Make.Obj("PanelMenu");
        PanelMenu pm = root.AddComponent<PanelMenu>();
        Transform r = root.transform;
        pm.bg = Make.Sprite("bg", r, 0, 0, 1);
        pm.panelExitInstantiate = Make.ExitPrefab();
        pm.panelPayInstantiate = Make.PayPrefab();
        pm.start = Make.Button("start", r, 0, -1.5f, root, "onStart", 2.4f, 1.2f);
        Make.Button("quit", r, -5.6f, 2.9f, root, "onQuit");
        pm.buttonParent = Make.Button("buttonParent", r, -4.4f, 2.9f, root, "showParentsCenter");
        pm.buttonOma = Make.Button("buttonOma", r, 5.6f, 2.9f, root, "showGameCenter");
        pm.buttonPay = Make.Button("buttonPay", r, 4.4f, 2.9f, root, "onShowPay");
        pm.buttonApps = Make.Button("buttonApps", r, 5.6f, -2.9f, root, "showGameRecommend");
        pm.buttonIcon = Make.Button("buttonIcon", r, -5.6f, -2.9f, root, "showIconAD");
        // Like a Tile, the icon button gets a child "sprite" with a SpriteRenderer for its
        // picture.
        Make.Obj("sprite", pm.buttonIcon.transform).AddComponent<SpriteRenderer>();
        pm.buttonFeeds = Make.Button("buttonFeeds", r, 4.4f, -2.9f, root, "showFeeds");
        pm.buttonFeeds.SetActive(false);
        pm.buttonWX = Make.Button("buttonWX", r, 0, 2.9f, root, "showWX");
        Make.Tile(pm.buttonWX, 99f);
    }

    static void Menu() {
        GameObject root = Make.Obj("PanelHome");
        PanelHome ph = root.AddComponent<PanelHome>();
        Transform r = root.transform;
        ph.bg = Make.Sprite("bg", r, 0, 0, 1);
        ph.panelExitInstantiate = Make.ExitPrefab();
        ph.panelPayInstantiate = Make.PayPrefab();
        ph.panelLoadingInstantiate = Make.LoadingPrefab();
        // The push prefab is the same object as the loading prefab.
        ph.pushInstantiate = ph.panelLoadingInstantiate;
        GameObject content = Make.Obj("content", r);
        root.AddComponent<tk2dUIScrollableArea>().contentContainer = content;
        // Buttons are laid out six to a row, two units apart from x -5. The index decides the row.
        // For example, game 11 is at index 9: column 9 % 6 = 3 gives x = 1, and since 9 ≥ 6, y =
        // -1.5. Each button has no target and its collider is disabled.
        ph.buttons = Games.Select((n, i) => {
            GameObject b = Make.Button("button" + n, content.transform, -5f + (i % 6) * 2f, i < 6 ? 1f : -1.5f, null, null, 1.6f, 1.6f);
            b.GetComponent<BoxCollider>().enabled = false;
            return b;
        }).ToArray();
        Make.Button("back", r, -5.6f, 2.9f, root, "onMenu");
        ph.panelWX = Make.WXPanel(r);
    }
}
