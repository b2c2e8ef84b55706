// What the scene builders make over and over: objects, blank sprites, placeholder clips, buttons
// wired the way 2D Toolkit wires them in the editor, and the dialog prefabs.
using System.Reflection;
using UnityEngine;

public static class Make {
    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0) {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>A blank placeholder clip: silence of the given length.</summary>
    public static AudioClip Clip(string name, float seconds) {
        return AudioClip.Create(name, (int)(seconds * 8000), 1, 8000, false);
    }
    public static AudioClip[] Clips(string prefix, int count, float seconds) {
        AudioClip[] a = new AudioClip[count];
        for (int i = 0; i < count; i++) a[i] = Clip(prefix + (i + 1), seconds);
        return a;
    }
    /// <summary>Gives every empty clip and clip array of a component placeholders named after the field.</summary>
    public static void FillClipArrays(Component c, int count = 8, float seconds = 1f) {
        foreach (FieldInfo f in c.GetType().GetFields())
            if (f.FieldType == typeof(AudioClip[]) && f.GetValue(c) == null) f.SetValue(c, Clips(f.Name, count, seconds));
            else if (f.FieldType == typeof(AudioClip) && f.GetValue(c) == null) f.SetValue(c, Clip(f.Name, seconds));
    }

    /// <summary>An object showing a blank tk2d sprite of the given name.</summary>
    public static GameObject Sprite(string name, Transform parent, float x, float y, float z = 0) {
        GameObject go = Obj(name, parent, x, y, z);
        go.AddComponent<tk2dSprite>().SetSprite(name);
        return go;
    }

    /// <summary>A 2D Toolkit button: collider, sprite, and a click that sends `click` to `target`.</summary>
    public static GameObject Button(string name, Transform parent, float x, float y, GameObject target, string click, float w = 1f, float h = 1f) {
        GameObject go = Sprite(name, parent, x, y);
        go.AddComponent<BoxCollider>().size = new Vector3(w, h, 0.2f);
        tk2dUIItem item = go.AddComponent<tk2dUIItem>();
        item.sendMessageTarget = target;
        item.SendMessageOnClickMethodName = click;
        return go;
    }

    /// <summary>A dialog prefab: PanelAnimation and the dialog's class on the root, buttons wired to the root.</summary>
    static GameObject Dialog<T>(string name, string[] pictures, params string[] buttons) where T : Component {
        GameObject p = Engine.Prefab(name);
        p.AddComponent<PanelAnimation>();
        p.AddComponent<T>();
        BoxCollider back = p.AddComponent<BoxCollider>();   // the dialog's backdrop: touches stop here
        back.center = new Vector3(0, 0, 0.5f);
        back.size = new Vector3(12.8f, 7.2f, 0.1f);
        foreach (string s in pictures) Sprite(s, p.transform, 0, 0.8f);
        for (int i = 0; i < buttons.Length; i += 2) Button(buttons[i], p.transform, -1.5f + 3f * (i / 2), -1.2f, p, buttons[i + 1], 2f, 1f);
        return p;
    }
    public static GameObject ExitPrefab() {
        return Dialog<PanelExit>("PanelExit", new[] { "tuichu", "fanhui", "xiuxi" }, "buttonClose", "onClose", "buttonQuit", "onQuit");
    }
    public static GameObject PayPrefab() {
        GameObject p = Dialog<PanelPay>("PanelPay", new string[0], "buttonClose", "onClose", "buttonBuy", "onBuy");
        string[] texts = { "price", "qq", "userID" };
        for (int i = 0; i < texts.Length; i++) Obj(texts[i], p.transform, 0, 1.6f - 0.8f * i).AddComponent<tk2dTextMesh>();
        return p;
    }
    public static GameObject LoadingPrefab() {
        GameObject p = Dialog<PanelLoading>("PanelLoading", new string[0]);
        tk2dSpriteAnimator a = Sprite("loading", p.transform, 0, 0).AddComponent<tk2dSpriteAnimator>();
        a.clips.Add(new tk2dSpriteAnimationClip { name = "loading", fps = 12, frameCount = 8, wrapMode = tk2dSpriteAnimationClip.WrapMode.Loop });
        return p;
    }
    /// <summary>A Tile's picture holder: the child "sprite" that the downloaded picture goes to.</summary>
    public static void Tile(GameObject go, float size) {
        go.AddComponent<Tile>().size = size;
        Obj("sprite", go.transform, 0, 0, -0.1f).AddComponent<SpriteRenderer>();
    }
    public static GameObject WXPanel(Transform parent) {
        GameObject p = Obj("panelWX", parent, 0, 0, -3);
        p.AddComponent<PanelAnimation>();
        Tile(p, 400f);
        p.AddComponent<PanelWX>();
        Button("buttonOpen", p.transform, 0, -2.4f, p, "onOpen", 2f, 0.8f);
        Button("buttonClose", p.transform, 2.4f, 2.4f, p, "onClose", 0.8f, 0.8f);
        p.SetActive(false);
        return p;
    }
}
