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
    /// <summary>Gives every empty clip array of a component placeholders named after the field.</summary>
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

    public static GameObject ExitPrefab() {
        GameObject p = Engine.Prefab("PanelExit");
        p.AddComponent<PanelExit>();
        return p;
    }
    public static GameObject PayPrefab() {
        GameObject p = Engine.Prefab("PanelPay");
        p.AddComponent<PanelPay>();
        return p;
    }
    public static GameObject LoadingPrefab() {
        GameObject p = Engine.Prefab("PanelLoading");
        p.AddComponent<PanelLoading>();
        return p;
    }
    public static GameObject WXPanel(Transform parent) {
        GameObject p = Obj("panelWX", parent, 0, 0, -1);
        p.AddComponent<Tile>();
        p.AddComponent<PanelWX>();
        p.SetActive(false);
        return p;
    }
}
