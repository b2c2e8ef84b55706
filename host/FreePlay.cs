// The one builder of every free-play scene game<N>: PanelGame<N> with its inspector fields, the instrument items
// t1..tK (a1..aK as well for game 5) that its Update finds by raycast (tag "item"), the pitch zones 1..Z on layer
// "down" under the items of the games with clip1s.. arrays (3, 4, 7, 9), the note and circle prefabs, Mode and Home.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FreePlay {
    /// <summary>Items per game for the games with one clip per item (index = game); the others have one item per clip<N>s array.</summary>
    static readonly int[] itemCount = { 0, 6, 7, 0, 0, 4, 8, 0, 7, 0, 0, 8, 8, 3 };
    /// <summary>Pitch zones under each item of games 3, 4, 7, 9, from the bottom of the item up; its top strip has none.</summary>
    public const int Zones = 5;

    public static void Build(int game) {
        GameObject root = Make.Obj("PanelGame" + game);
        Transform r = root.transform;
        Type type = typeof(PanelGame1).Assembly.GetType("PanelGame" + game);
        Component pg = root.AddComponent(type);
        bool zoned = type.GetField("clip1s") != null;
        int k = zoned ? 0 : itemCount[game];
        if (zoned) while (type.GetField("clip" + (k + 1) + "s") != null) k++;
        Make.FillClipArrays(pg, zoned ? Zones : k, 1f);

        GameObject yinfu = Engine.Prefab("yinfu");
        yinfu.AddComponent<tk2dSprite>().SetSprite("10001");
        set(pg, "yinfuInstantiate", yinfu);
        if (game == 8) {
            GameObject circle = Engine.Prefab("circle");
            circle.AddComponent<tk2dSprite>().SetSprite("circle");
            set(pg, "circleInstantiate", circle);
        }
        set(pg, "panelExitInstantiate", Make.ExitPrefab());
        set(pg, "panelPayInstantiate", Make.PayPrefab());
        set(pg, "bg", Make.Sprite("bg", r, 0, 0, 1));

        List<GameObject> items = new List<GameObject>();
        float w = Math.Min(1.6f, 12f / k), h = zoned ? 4f : 2f;
        foreach (string prefix in game == 5 ? new[] { "t", "a" } : new[] { "t" })
            for (int i = 1; i <= k; i++) {
                float y = game != 5 ? -0.3f : prefix == "t" ? 1f : -1.5f;
                items.Add(item(prefix + i, r, (i - (k + 1) / 2f) * w, y, w * 0.9f, h, root, game, zoned));
            }
        set(pg, "items", items.ToArray());

        Make.Button("buttonHome", r, -5.6f, 2.9f, root, "onButtonHome");
        Make.Button("buttonMode", r, 5.6f, 2.9f, root, "onButtonMode");
    }

    static GameObject item(string name, Transform parent, float x, float y, float w, float h, GameObject root, int game, bool zoned) {
        GameObject go = Make.Obj(name, parent, x, y);
        go.tag = "item";
        go.AddComponent<BoxCollider>().size = new Vector3(w, h, 0.2f);
        tk2dBaseSprite s = game == 11 ? (tk2dBaseSprite)go.AddComponent<tk2dSlicedSprite>() : go.AddComponent<tk2dSprite>();
        s.SetSprite(game == 12 ? "htt_key_white" : name);
        if (game != 6 && game != 8 && game != 11 && game != 12)   // these four show a tint, a circle or a key instead
            go.AddComponent<tk2dSpriteAnimator>().clips.Add(new tk2dSpriteAnimationClip {
                name = "play", fps = 12, frameCount = 6, wrapMode = tk2dSpriteAnimationClip.WrapMode.Once });
        tk2dUIItem ui = go.AddComponent<tk2dUIItem>();
        ui.sendMessageTarget = root;
        ui.SendMessageOnClickMethodName = "onClickItem";
        ui.SendMessageOnUpMethodName = "onUpItem";
        // the zones lie behind the item's collider, so the plain raycast finds the item and the "down" one the zone
        float zh = (h - 1f) / Zones;
        for (int z = 1; zoned && z <= Zones; z++) {
            GameObject zone = Make.Obj(z.ToString(), go.transform, 0, -h / 2 + (z - 0.5f) * zh, 0.2f);
            zone.layer = LayerMask.NameToLayer("down");
            zone.AddComponent<BoxCollider>().size = new Vector3(w, zh, 0.1f);
        }
        return go;
    }

    static void set(Component c, string field, object value) { c.GetType().GetField(field).SetValue(c, value); }
}
