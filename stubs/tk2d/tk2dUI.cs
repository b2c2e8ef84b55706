// Stand-in for 2D Toolkit's touch UI (tk2dUIItem, tk2dButton, tk2dUIDragItem, tk2dUIScrollableArea and the
// touch manager behind them): before each frame's Update, a press of the pointer goes to the nearest collider
// under it (3D raycast or 2D point, lowest z wins; per camera, Camera.main first); if that object has an enabled tk2dUIItem /
// tk2dButton it is pressed (any other collider blocks the touch). The release goes to the pressed one, and is
// a click when the pointer is still over it. Messages go to sendMessageTarget with the item as argument.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour {
    public GameObject sendMessageTarget;
    public string SendMessageOnDownMethodName = "", SendMessageOnUpMethodName = "", SendMessageOnClickMethodName = "", SendMessageOnReleaseMethodName = "";
    public event Action OnDown, OnUp, OnClick;
    public event Action<tk2dUIItem> OnDownUIItem, OnReleaseUIItem, OnClickUIItem;
    bool isPressed;

    void Awake() { tk2dUITouch.hook(); }

    internal void press() {
        isPressed = true;
        OnDown?.Invoke();
        OnDownUIItem?.Invoke(this);
        send(SendMessageOnDownMethodName);
    }
    internal void release(bool over) {
        isPressed = false;
        OnUp?.Invoke();
        send(SendMessageOnUpMethodName);
        if (over) {
            OnClick?.Invoke();
            OnClickUIItem?.Invoke(this);
            send(SendMessageOnClickMethodName);
        }
        OnReleaseUIItem?.Invoke(this);
        send(SendMessageOnReleaseMethodName);
    }
    void send(string method) {
        if (sendMessageTarget != null && !string.IsNullOrEmpty(method)) sendMessageTarget.SendMessage(method, this);
    }

    // Unity does not copy event handlers or the press into an Instantiate'd copy.
    protected internal override void onCloned(UnityEngine.Object original) { OnDown = OnUp = OnClick = null; OnDownUIItem = OnReleaseUIItem = OnClickUIItem = null; isPressed = false; }
}

public class tk2dButton : MonoBehaviour {
    public delegate void ButtonHandlerDelegate(tk2dButton source);
    public event ButtonHandlerDelegate ButtonDownEvent, ButtonUpEvent, ButtonPressedEvent;

    void Awake() { tk2dUITouch.hook(); }

    internal void down() { ButtonDownEvent?.Invoke(this); }
    internal void up(bool over) {
        ButtonUpEvent?.Invoke(this);
        if (over) ButtonPressedEvent?.Invoke(this);
    }

    protected internal override void onCloned(UnityEngine.Object original) { ButtonDownEvent = ButtonUpEvent = ButtonPressedEvent = null; }
}

/// <summary>Between ButtonDown and ButtonRelease the object follows the pointer (world x, y; z kept).</summary>
public class tk2dUIDragItem : MonoBehaviour {
    public tk2dUIItem uiItem;
    Vector3 offset;
    bool dragging;

    public void ButtonDown() {
        offset = transform.position - pointer();
        dragging = true;
    }
    public void ButtonRelease() { dragging = false; }

    void Update() {
        if (!dragging) return;
        Vector3 p = pointer() + offset;
        transform.position = new Vector3(p.x, p.y, transform.position.z);
    }
    static Vector3 pointer() { return Camera.main.ScreenToWorldPoint(Input.mousePosition); }
}

public class tk2dUIScrollableArea : MonoBehaviour {
    public GameObject contentContainer;
}

/// <summary>The touch manager: one handler on Engine.onBeforeUpdate, hooked by the first item or button.</summary>
static class tk2dUITouch {
    static bool hooked;
    static tk2dUIItem item;
    static tk2dButton button;

    internal static void hook() {
        if (hooked) return;
        hooked = true;
        Engine.onBeforeUpdate += update;
        Engine.onReset += () => { item = null; button = null; };
    }

    static void update() {
        if (Input.GetMouseButtonDown(0)) {
            GameObject go = under();
            item = go != null ? live(go.GetComponent<tk2dUIItem>()) : null;
            button = go != null ? live(go.GetComponent<tk2dButton>()) : null;
            if (item != null) item.press();
            if (button != null) button.down();
        }
        if (Input.GetMouseButtonUp(0) && (item != null || button != null)) {
            GameObject go = under();
            tk2dUIItem i = item;
            tk2dButton b = button;
            item = null;
            button = null;
            if (i != null) i.release(go == i.gameObject);
            if (b != null) b.up(go == b.gameObject);
        }
    }

    static T live<T>(T b) where T : Behaviour { return b != null && b.enabled && b.gameObject.activeInHierarchy ? b : null; }

    /// <summary>The object of the nearest collider under the pointer, for the first camera that sees one.</summary>
    static GameObject under() {
        List<Camera> cams = new List<Camera>();
        if (Camera.main != null) cams.Add(Camera.main);
        foreach (Camera c in Camera.allCameras) if (!cams.Contains(c)) cams.Add(c);
        Vector3 mouse = Input.mousePosition;
        foreach (Camera cam in cams) {
            GameObject best = null;
            float z = float.MaxValue;
            RaycastHit hit;
            if (Physics.Raycast(cam.ScreenPointToRay(mouse), out hit)) { best = hit.collider.gameObject; z = hit.point.z; }
            Collider2D c2 = Physics2D.OverlapPoint(cam.ScreenToWorldPoint(mouse));
            if (c2 != null && c2.transform.position.z < z && c2.transform.position.z >= cam.transform.position.z) best = c2.gameObject;
            if (best != null) return best;
        }
        return null;
    }
}
