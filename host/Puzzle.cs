// The one builder of every puzzle scene game<N>_1: PanelControl2 (its songs, buttons, cameras and the full-screen
// touch it gets after the puzzle) and, under it, the game's PanelItem with three sliceable pictures s1..s3 and
// their figures. The PanelItems differ in code, not in what they find, so one layout serves all of them.
using System;
using System.Reflection;
using UnityEngine;

public static class Puzzle {
    /// <summary>The PanelItem class number of a game.</summary>
    public static int Item(int game) { return game == 1 ? 9 : game == 2 ? 13 : game - 1; }

    public static void Build(int game) {
        GameObject root = Make.Obj("PanelControl2");
        Transform r = root.transform;
        BoxCollider touch = root.AddComponent<BoxCollider>();   // behind the buttons; PanelControl2 enables it when the picture is whole
        // 12.8 by 7.2 is the view of the cameras below at 16:9 (orthographic size 3.6, so height 2
        // × 3.6), which lets this touch cover the whole screen.
        touch.size = new Vector3(12.8f, 7.2f, 0.2f);
        touch.center = new Vector3(0, 0, 2);
        tk2dUIItem ui = root.AddComponent<tk2dUIItem>();
        ui.sendMessageTarget = root;
        ui.SendMessageOnDownMethodName = "onTouch";
        PanelControl2 pc = root.AddComponent<PanelControl2>();
        pc.au = root.AddComponent<AudioSource>();
        pc.au.playOnAwake = false;
        pc.clips = Make.Clips("song", 3, 4f);
        pc.pressInstantiate = Prefab("press");
        pc.panelExitInstantiate = Make.ExitPrefab();
        pc.panelPayInstantiate = Make.PayPrefab();
        pc.bg = Make.Sprite("bg", r, 0, 0, 3);
        pc.Camera2d = Cam("Camera2d", r);
        pc.Camera3d = Cam("Camera3d", r);
        Make.Button("buttonHome", r, -5.6f, 2.9f, root, "onButtonHome");
        Make.Button("buttonMode", r, 5.6f, 2.9f, root, "onButtonMode");
        Make.Button("buttonPre", r, -5.6f, 0, root, "onButtonPre");
        Make.Button("buttonNext", r, 5.6f, 0, root, "onButtonNext");
        Make.Button("buttonPic", r, 5.6f, -2.9f, root, "onButtonPic");

        // Assembly.GetType gives null for a game with no matching PanelItem class, and the next
        // line then throws.
        Type type = typeof(PanelControl2).Assembly.GetType("PanelItem" + Item(game));
        pc.panelItem = Make.Obj(type.Name, r, 0, -0.3f);
        Component item = pc.panelItem.AddComponent(type);
        // PanelItem12 finds s1..s3 by name and sizes its loops by its item array (three figures),
        // so both counts must stay three.
        for (int i = 1; i <= 3; i++) Picture("game" + game + "_" + i, "s" + i, pc.panelItem.transform);
        bool animated = type == typeof(PanelItem4) || type == typeof(PanelItem9);   // they swing g and play t1..t3
        // GetFields returns public fields only. Each GameObject[] field gets its own three
        // figures. Each GameObject field gets the prefab named after it without "Instantiate", so
        // yinfuInstantiate loads "yinfu".
        foreach (FieldInfo f in type.GetFields())
            if (f.FieldType == typeof(GameObject[])) f.SetValue(item, Figures(pc.panelItem.transform, animated));
            else if (f.FieldType == typeof(GameObject)) f.SetValue(item, Prefab(f.Name.Replace("Instantiate", "")));
    }

    /// <summary>A picture the slicer can cut (polygon collider, sprite), hidden until open(), with the cut markers:
    /// d1-d2 down the middle, then d3-d4 across both halves. Only the last cut's pieces become draggable, so it
    /// must cross every piece; and each piece drifts towards one marker, so there are as many markers as pieces.</summary>
    static void Picture(string sprite, string name, Transform parent) {
        GameObject s = Make.Obj(name, parent);
        SpriteRenderer sr = s.AddComponent<SpriteRenderer>();
        sr.sprite = Sprite.Create(new Texture2D(400, 300), new Rect(0, 0, 400, 300), new Vector2(0.5f, 0.5f));
        sr.sprite.name = sprite;
        s.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-2, -1.5f), new Vector2(2, -1.5f), new Vector2(2, 1.5f), new Vector2(-2, 1.5f) };
        // The first cut runs from d1 (0,2) to d2 (0,-2) and the second from d3 (-2.5,0) to d4
        // (2.5,0). Both run past the 4 by 3 picture (±2, ±1.5), so each cuts clean through and
        // leaves four pieces for four markers.
        float[] d = { 0, 2, 0, -2, -2.5f, 0, 2.5f, 0 };
        for (int k = 0; k < 4; k++) Make.Obj("d" + (k + 1), s.transform, d[2 * k], d[2 * k + 1]);
        s.SetActive(false);
    }

    /// <summary>The three figures that sing; the animated ones carry g (swings) and t1..t3 (tk2d animations).</summary>
    static GameObject[] Figures(Transform parent, bool animated) {
        GameObject[] a = new GameObject[3];
        for (int i = 0; i < 3; i++) {
            a[i] = Make.Sprite("figure" + (i + 1), parent, 0, 0);
            if (!animated) continue;
            Make.Sprite("g", a[i].transform, -1.38f, -1);
            for (int k = 1; k <= 3; k++)
                Make.Sprite("t" + k, a[i].transform, k - 2, 1).AddComponent<tk2dSpriteAnimator>().clips.Add(
                    new tk2dSpriteAnimationClip { name = "sing", fps = 10, frameCount = 5, wrapMode = tk2dSpriteAnimationClip.WrapMode.Once });
        }
        return a;
    }

    static GameObject Prefab(string name) {
        GameObject p = Engine.Prefab(name);
        p.AddComponent<tk2dSprite>().SetSprite(name);
        return p;
    }

    static GameObject Cam(string name, Transform parent) {
        // At z -10 the camera sits in front of the sprites at z 0.
        GameObject go = Make.Obj(name, parent, 0, 0, -10);
        go.AddComponent<Camera>().orthographicSize = 3.6f;
        return go;
    }
}
