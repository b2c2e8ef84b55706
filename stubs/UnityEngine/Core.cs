// Stand-in for Unity's object model and player loop (UnityEngine.Object, GameObject, Component,
// MonoBehaviour, Transform, coroutines, Invoke, SendMessage, Destroy, Instantiate, scene loading),
// driven frame by frame by the host through Engine.Step. Not Unity: only what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine {
    public class Object {
        internal bool destroyed;
        string _name;
        public string name {
            get { Component c = this as Component; return c != null && c.gameObject != null ? c.gameObject.name : _name ?? ""; }
            set { Component c = this as Component; if (c != null && c.gameObject != null) c.gameObject.name = value; else _name = value; }
        }
        /// <summary>
        /// The id is the runtime identity hash. Two live objects can share it in this stub, unlike
        /// Unity, whose instance ids are unique among loaded objects.
        /// </summary>
        public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b) {
            bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object ob ? this == ob : (o == null && !this); }
        public override int GetHashCode() { return GetInstanceID(); }

        protected internal virtual string dumpInfo() { return null; }
        protected internal virtual void onCloned(Object original) { }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj) Engine.destroyQueue.Add(new KeyValuePair<float, Object>(Time.time + t, obj)); }
        public static void DestroyImmediate(Object obj) { Engine.destroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj) {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go) go.transform.root.gameObject.dontDestroy = true;
        }
        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        /// <summary>
        /// Only components are collected, so FindObjectsOfType&lt;GameObject&gt;() gives an empty
        /// array and FindObjectOfType&lt;GameObject&gt;() gives null in this stub. Unity returns
        /// the active GameObjects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object {
            List<T> r = new List<T>();
            foreach (GameObject go in Engine.allObjects())
                if (go.activeInHierarchy) foreach (Component c in go.components) if (c is T t && !c.destroyed) r.Add(t);
            return r.ToArray();
        }

        public static Object Instantiate(Object original) { return Engine.clone(original, null, null); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.clone(original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.clone(original, position, rotation); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object {
            T c = (T)Engine.clone(original, null, null);
            GameObject go = c as GameObject ?? (c as Component).gameObject;
            go.transform.SetParent(parent, false);
            return c;
        }
    }

    public class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, dontDestroy, template;
        int _layer;
        public string tag = "Untagged";
        public int layer { get { return _layer; } set { _layer = value; } }
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) {
            this.name = name;
            transform = new Transform();
            transform.attach(this);
            components.Add(transform);
            template = Engine.prefabDepth > 0;
            if (!template) Engine.roots.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy {
            get {
                if (destroyed || template) return false;
                for (Transform t = transform; t != null; t = t.parent) if (!t.gameObject.active) return false;
                return true;
            }
        }

        public void SetActive(bool value) {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.activeChanged(this, now);
        }

        public T GetComponent<T>() { foreach (Component c in components) if (c is T t && !c.destroyed) return t; return default(T); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            List<T> r = new List<T>();
            collect(this, r, includeInactive);
            return r.ToArray();
        }
        static void collect<T>(GameObject go, List<T> r, bool inactive) {
            if (!inactive && !go.active) return;
            r.AddRange(go.GetComponents<T>());
            foreach (Transform c in go.transform.children.ToArray()) collect(c.gameObject, r, inactive);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.attach(this);
            components.Add(c);
            Engine.added(c);
            return c;
        }

        public void SendMessage(string methodName) { Engine.sendMessage(this, methodName, null, false); }
        public void SendMessage(string methodName, object value) { Engine.sendMessage(this, methodName, value, true); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.sendMessage(this, methodName, value, true, options == SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { Engine.sendMessage(this, methodName, null, false, options == SendMessageOptions.RequireReceiver); }
        /// <summary>
        /// Each level is sent with require set to false, so a name that nothing up the chain
        /// handles passes silently in this stub. Unity defaults to RequireReceiver and logs an
        /// error when nothing receives it.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null) {
            for (Transform t = transform; t != null; t = t.parent) Engine.sendMessage(t.gameObject, methodName, value, value != null, false);
        }
        /// <summary>
        /// No receiver is required here either: an unhandled name logs nothing in this stub, unlike
        /// Unity's default RequireReceiver, which logs an error.
        /// </summary>
        public void BroadcastMessage(string methodName, object value = null) {
            foreach (Transform t in transform.children.ToArray()) t.gameObject.BroadcastMessage(methodName, value);
            Engine.sendMessage(this, methodName, value, value != null, false);
        }
        public bool CompareTag(string t) { return tag == t; }

        public static GameObject Find(string name) {
            if (name.Contains("/")) {
                string[] parts = name.TrimStart('/').Split('/');
                foreach (GameObject r in Engine.roots.ToArray())
                    if (r.activeInHierarchy && r.name == parts[0]) {
                        Transform t = parts.Length == 1 ? r.transform : r.transform.Find(string.Join("/", parts.Skip(1)));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Engine.allObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindGameObjectWithTag(string tag) { return Engine.allObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object {
        GameObject _go;
        public GameObject gameObject { get { return _go; } }
        public Transform transform { get { return _go.transform; } }
        public string tag { get { return _go.tag; } set { _go.tag = value; } }
        internal void attach(GameObject go) { _go = go; }

        public T GetComponent<T>() { return _go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _go.GetComponent(type); }
        public T[] GetComponents<T>() { return _go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return _go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _go.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName) { _go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { _go.SendMessage(methodName, value); }
        public void SendMessageUpwards(string methodName, object value = null) { _go.SendMessageUpwards(methodName, value); }
        public void BroadcastMessage(string methodName, object value = null) { _go.BroadcastMessage(methodName, value); }
        public bool CompareTag(string t) { return _go.tag == t; }
    }

    public class Behaviour : Component {
        bool _enabled = true;
        public bool enabled {
            get { return _enabled; }
            set {
                if (_enabled == value) return;
                _enabled = value;
                if (awoken && gameObject.activeInHierarchy) Engine.call(this, value ? "OnEnable" : "OnDisable");
            }
        }
        internal bool awoken, started;
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal string name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float waitUntil;
        internal object waitFor;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<KeyValuePair<string, float[]>> invokes = new List<KeyValuePair<string, float[]>>();

        public Coroutine StartCoroutine(IEnumerator routine) { return start(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value) {
            MethodInfo m = Engine.findMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            object[] args = m.GetParameters().Length == 0 ? new object[0] : new object[] { value };
            return start((IEnumerator)m.Invoke(this, args), methodName);
        }
        Coroutine start(IEnumerator routine, string name) {
            Coroutine c = new Coroutine { owner = this, name = name };
            c.stack.Push(routine);
            if (!gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + gameObject.name + "' is inactive!");
                return c;
            }
            coroutines.Add(c);
            Engine.advance(c);
            return c;
        }
        public void StopCoroutine(string methodName) { foreach (Coroutine c in coroutines) if (c.name == methodName) c.done = true; }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in coroutines) if (c.stack.Contains(routine)) c.done = true; }

        public void Invoke(string methodName, float time) { invokes.Add(new KeyValuePair<string, float[]>(methodName, new[] { Time.time + time, -1f })); }
        public void CancelInvoke() { invokes.Clear(); }
        public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.Key == methodName); }
        public bool IsInvoking(string methodName) { return invokes.Any(i => i.Key == methodName); }
        public bool IsInvoking() { return invokes.Count > 0; }

    }

    public class Transform : Component, IEnumerable {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 _lp, _ls = Vector3.one;
        Quaternion _lr = Quaternion.identity;

        public Vector3 localPosition { get { return _lp; } set { _lp = value; } }
        public Vector3 localScale { get { return _ls; } set { _ls = value; } }
        public Quaternion localRotation { get { return _lr; } set { _lr = value; } }
        public Vector3 localEulerAngles { get { return _lr.eulerAngles; } set { _lr = Quaternion.Euler(value); } }

        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount { get { return children.Count; } }
        /// <summary>
        /// An index outside 0 to childCount-1 throws the list's ArgumentOutOfRangeException in this
        /// stub. Unity throws its own UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public Vector3 lossyScale {
            get { Vector3 s = _ls; for (Transform p = _parent; p != null; p = p._parent) s = Vector3.Scale(s, p._ls); return s; }
        }
        public Quaternion rotation {
            get { return _parent == null ? _lr : _parent.rotation * _lr; }
            set { _lr = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 position {
            get { return _parent == null ? _lp : _parent.TransformPoint(_lp); }
            set { _lp = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p) {
            Vector3 v = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays) {
            if (p == _parent) return;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            bool was = gameObject.activeInHierarchy;
            if (_parent != null) _parent.children.Remove(this); else Engine.roots.Remove(gameObject);
            _parent = p;
            if (p != null) { p.children.Add(this); gameObject.template = p.gameObject.template; }
            else if (!gameObject.template) Engine.roots.Add(gameObject);
            if (worldPositionStays) {
                position = wp; rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                _ls = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
            }
            bool now = gameObject.activeInHierarchy;
            if (was != now) Engine.activeChanged(gameObject, now);
        }

        public Transform Find(string n) {
            string[] parts = n.Split('/');
            Transform t = this;
            foreach (string part in parts) {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string n) { return Find(n); }

        /// <summary>
        /// The world-rotated step is added to the local position, so under a rotated or scaled
        /// parent the object moves differently than in Unity. Unity adds the step, rotated by the
        /// object's own rotation, to the world position.
        /// </summary>
        public void Translate(Vector3 v) { localPosition += rotation * v; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
        public void Rotate(Vector3 e) { _lr = _lr * Quaternion.Euler(e); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
    }

    public static class Time {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Input {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool down, up, downNext, upNext;
        static readonly HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 is tracked, so any other button index always reads false in this stub.
        /// Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int b) { return b == 0 && down; }
        public static bool GetMouseButtonUp(int b) { return b == 0 && up; }
        public static bool GetKeyDown(KeyCode k) { return keysDown.Contains(k); }

        // host side: what the next frame sees
        public static void SetMousePosition(Vector3 p) { mousePosition = p; }
        public static void PressMouse() { downNext = true; }
        public static void ReleaseMouse() { upNext = true; }
        public static void PressKey(KeyCode k) { keysNext.Add(k); }
        internal static void beginFrame() {
            down = downNext; up = upNext; downNext = upNext = false;
            keysDown.Clear(); keysDown.UnionWith(keysNext); keysNext.Clear();
        }
        internal static void endFrame() { down = up = false; keysDown.Clear(); }
        internal static void reset() { down = up = downNext = upNext = false; keysDown.Clear(); keysNext.Clear(); mousePosition = Vector3.zero; }
    }

    /// <summary>The stand-in's own driver: the host steps it frame by frame.</summary>
    public static class Engine {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Action> posted = new List<Action>();
        static readonly List<Behaviour> pendingAwake = new List<Behaviour>();
        static string pendingLevel;
        internal static int prefabDepth;
        static int building;

        public static readonly List<string> log = new List<string>();
        public static bool echo;
        public static string loadedLevel { get; private set; } = "";
        public static event Action onBeforeUpdate, onFrame, onReset;

        public static void Log(string text) {
            string line = "[" + Time.time.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "] " + text;
            lock (log) log.Add(line);
            if (echo) Console.WriteLine(line);
        }
        public static void Post(Action a) { lock (posted) posted.Add(a); }
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static void LoadScene(string name) { pendingLevel = name; }

        /// <summary>A template outside the scene: inactive, no lifecycle, copied by Instantiate.</summary>
        public static GameObject Prefab(string name) {
            prefabDepth++;
            try { return new GameObject(name); } finally { prefabDepth--; }
        }

        public static void Reset() {
            foreach (GameObject go in roots.ToArray()) destroyNow(go);
            roots.Clear(); destroyQueue.Clear(); scenes.Clear(); pendingAwake.Clear();
            lock (posted) posted.Clear();
            lock (log) log.Clear();
            pendingLevel = null; loadedLevel = ""; building = 0;
            Time.time = 0; Time.frameCount = 0;
            Input.reset();
            onReset?.Invoke();
        }

        public static void Run(float seconds, float dt = 1f / 60f) {
            int n = (int)Math.Round(seconds / dt);
            for (int i = 0; i < n; i++) Step(dt);
        }

        public static void Step(float dt = 1f / 60f) {
            Time.deltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            Input.beginFrame();
            Action[] ps;
            lock (posted) { ps = posted.ToArray(); posted.Clear(); }
            foreach (Action a in ps) a();
            onBeforeUpdate?.Invoke();
            List<MonoBehaviour> live = behaviours();
            foreach (MonoBehaviour b in live)
                if (!b.started && runnable(b)) { b.started = true; call(b, "Start"); }
            // Each frame runs only Start, Update, coroutines, invokes and LateUpdate. FixedUpdate
            // is never called in this stub, unlike Unity, which calls it on the fixed timestep.
            foreach (MonoBehaviour b in live) if (b.started && runnable(b)) call(b, "Update");
            foreach (MonoBehaviour b in live) {
                if (b.destroyed) continue;
                foreach (Coroutine c in b.coroutines.ToArray()) if (!c.done) resume(c);
                b.coroutines.RemoveAll(c => c.done);
                for (int i = 0; i < b.invokes.Count; i++) {
                    KeyValuePair<string, float[]> inv = b.invokes[i];
                    if (inv.Value[0] > Time.time + 1e-4f) continue;
                    if (inv.Value[1] < 0) b.invokes.RemoveAt(i--); else inv.Value[0] += Math.Max(inv.Value[1], dt);
                    if (b.gameObject.activeInHierarchy || !b.destroyed) invoke(b, inv.Key);
                }
            }
            foreach (MonoBehaviour b in live) if (b.started && runnable(b)) call(b, "LateUpdate");
            onFrame?.Invoke();
            foreach (KeyValuePair<float, Object> d in destroyQueue.ToArray())
                if (d.Key <= Time.time + 1e-4f) { destroyQueue.Remove(d); destroyNow(d.Value); }
            Input.endFrame();
            if (pendingLevel != null) { string l = pendingLevel; pendingLevel = null; load(l); }
        }

        static bool runnable(Behaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        static void load(string name) {
            Action build;
            if (!scenes.TryGetValue(name, out build) && AssetBundle.holdsScene(name)) build = () => { };   // a bundle's scene: its content is not here
            if (build == null) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
            foreach (GameObject go in roots.ToArray()) if (!go.dontDestroy) destroyNow(go);
            destroyQueue.RemoveAll(d => !d.Value);
            loadedLevel = name;
            Log("scene loaded " + name);
            Build(build);
        }

        /// <summary>Runs a scene builder: the fields it sets are in place before any Awake, as in a loaded scene.</summary>
        public static void Build(Action build) {
            building++;
            try { build(); } finally { building--; }
            if (building == 0) flushAwake();
        }

        static void flushAwake() {
            while (pendingAwake.Count > 0) {
                Behaviour[] list = pendingAwake.ToArray();
                pendingAwake.Clear();
                foreach (Behaviour b in list) if (!b.destroyed && b.gameObject.activeInHierarchy) awake(b);
            }
        }

        internal static IEnumerable<GameObject> allObjects() {
            foreach (GameObject r in roots.ToArray())
                foreach (GameObject g in walk(r)) yield return g;
        }
        static IEnumerable<GameObject> walk(GameObject g) {
            if (g.destroyed) yield break;
            yield return g;
            foreach (Transform c in g.transform.children.ToArray())
                foreach (GameObject x in walk(c.gameObject)) yield return x;
        }
        static List<MonoBehaviour> behaviours() {
            List<MonoBehaviour> r = new List<MonoBehaviour>();
            foreach (GameObject g in allObjects()) foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour m && m.awoken) r.Add(m);
            return r;
        }

        internal static void added(Component c) {
            Behaviour b = c as Behaviour;
            if (b == null || c.gameObject.template || !c.gameObject.activeInHierarchy) return;
            if (building > 0) pendingAwake.Add(b); else awake(b);
        }
        static void awake(Behaviour b) {
            if (b.awoken) return;
            b.awoken = true;
            call(b, "Awake");
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) call(b, "OnEnable");
        }

        internal static void activeChanged(GameObject go, bool now) {
            foreach (GameObject g in walk(go).ToList()) {
                if (!g.active && g != go) continue;
                foreach (Component c in g.components.ToArray()) {
                    Behaviour b = c as Behaviour;
                    if (b == null || b.destroyed) continue;
                    if (now) {
                        if (!b.awoken) { if (building > 0) pendingAwake.Add(b); else awake(b); }
                        else if (b.enabled) call(b, "OnEnable");
                    } else if (b.awoken) {
                        if (b.enabled) call(b, "OnDisable");
                        if (b is MonoBehaviour m) { m.coroutines.ForEach(x => x.done = true); m.coroutines.Clear(); }
                    }
                }
            }
        }

        internal static void destroyNow(Object obj) {
            if (!obj) return;
            if (obj is GameObject go) {
                // as Unity: the whole hierarchy gets OnDisable while all of it is still alive, then it is destroyed
                foreach (GameObject g in walk(go).Where(x => x.activeInHierarchy).ToList())
                    foreach (Component c in g.components.ToArray()) if (c is Behaviour b && b.awoken && b.enabled && !b.destroyed) call(b, "OnDisable");
                destroyTree(go);
            } else if (obj is Component c) {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                if (c is Behaviour b && b.awoken) {
                    if (b.enabled && c.gameObject.activeInHierarchy) call(b, "OnDisable");
                    call(b, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            } else obj.destroyed = true;
        }
        static void destroyTree(GameObject go) {
            if (go.destroyed) return;
            foreach (Transform c in go.transform.children.ToArray()) destroyTree(c.gameObject);
            foreach (Component c in go.components.ToArray()) {
                if (c is Behaviour b && b.awoken && !c.destroyed) call(b, "OnDestroy");
                c.destroyed = true;
            }
            go.destroyed = true;
            if (go.transform._parent != null) go.transform._parent.children.Remove(go.transform);
            roots.Remove(go);
        }

        // ---- reflection calls ----
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static MethodInfo findMethod(Type t, string name) {
            string key = t.FullName + ":" + name;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type x = t; x != null && m == null; x = x.BaseType)
                m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(mi => mi.Name == name && mi.GetParameters().Length <= 1).OrderBy(mi => mi.GetParameters().Length).FirstOrDefault();
            methods[key] = m;
            return m;
        }
        internal static void call(Component c, string name, params object[] args) {
            MethodInfo m = findMethod(c.GetType(), name);
            if (m == null) return;
            invokeMethod(c, m, m.GetParameters().Length == 0 ? new object[0] : args);
        }
        static void invoke(MonoBehaviour b, string name) {
            MethodInfo m = findMethod(b.GetType(), name);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + name + " couldn't be called."); return; }
            invokeMethod(b, m, new object[m.GetParameters().Length]);
        }
        static object invokeMethod(object target, MethodInfo m, object[] args) {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) {
                Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " in " + m.DeclaringType.Name + "." + m.Name);
                if (ThrowErrors) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                return null;
            }
        }
        /// <summary>Tests set this to see the game's exceptions; Unity (and the host) log them and go on.</summary>
        public static bool ThrowErrors;

        public static void ApplicationPause(bool paused) {
            foreach (MonoBehaviour b in behaviours()) if (runnable(b)) call(b, "OnApplicationPause", paused);
        }

        internal static void sendMessage(GameObject go, string name, object value, bool hasValue, bool require = true) {
            if (!go.activeInHierarchy) return;
            bool found = false;
            foreach (Component c in go.components.ToArray()) {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                MethodInfo m = findMethod(c.GetType(), name);
                if (m == null) continue;
                found = true;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { invokeMethod(c, m, new object[0]); continue; }
                if (hasValue && value != null && !ps[0].ParameterType.IsInstanceOfType(value)) {
                    Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + ": the argument " + value.GetType().Name + " is not a " + ps[0].ParameterType.Name);
                    continue;
                }
                invokeMethod(c, m, new object[] { hasValue ? value : (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            }
            if (!found && require) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---- coroutines ----
        internal static void advance(Coroutine c) {
            if (c.done) return;
            if (c.waitFor != null) {
                if (c.waitFor is Coroutine w) { if (!w.done) return; }
                else if (c.waitFor is CustomYieldInstruction y) { if (y.keepWaiting) return; }
                else if (c.waitFor is AsyncOperation a) { if (!a.isDone) return; }
                c.waitFor = null;
            }
            if (c.waitUntil > Time.time + 1e-4f) return;
            c.waitUntil = 0;
            while (c.stack.Count > 0) {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) {
                    Debug.LogError(e.GetType().Name + ": " + e.Message + " in coroutine of " + c.owner.GetType().Name);
                    c.done = true;
                    if (ThrowErrors) throw;
                    return;
                }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                object cur = top.Current;
                if (cur is WaitForSeconds ws) { c.waitUntil = Time.time + ws.seconds; return; }
                if (cur is Coroutine || cur is CustomYieldInstruction || cur is AsyncOperation) { c.waitFor = cur; return; }
                if (cur is IEnumerator sub) { c.stack.Push(sub); continue; }
                // A coroutine that yields WaitForEndOfFrame here resumes only after the next
                // frame's Update. Unity resumes it at the end of the same frame.
                return;   // null, WaitForEndOfFrame and anything else: next frame
            }
            c.done = true;
        }
        static void resume(Coroutine c) {
            if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
            advance(c);
        }

        // ---- Instantiate ----
        internal static Object clone(Object original, Vector3? pos, Quaternion? rot) {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            building++;
            GameObject copy;
            try {
                copy = copyTree(src, null, map);
                foreach (KeyValuePair<Object, Object> kv in map)
                    if (kv.Key is Component oc && !(oc is Transform)) copyFields(oc, (Component)kv.Value, map);
                copy.name = src.name + "(Clone)";
                if (pos.HasValue) copy.transform.position = pos.Value;
                if (rot.HasValue) copy.transform.rotation = rot.Value;
                foreach (KeyValuePair<Object, Object> kv in map) kv.Value.onCloned(kv.Key);
            } finally { building--; }
            if (building == 0) flushAwake();
            return original is GameObject ? copy : map[original];
        }
        static GameObject copyTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
            GameObject g = new GameObject(src.name);
            map[src] = g; map[src.transform] = g.transform;
            g.tag = src.tag; g.layer = src.layer; g.active = src.active;
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            if (parent != null) { roots.Remove(g); g.transform._parent = parent; parent.children.Add(g.transform); }
            foreach (Component c in src.components) {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.attach(g);
                g.components.Add(n);
                map[c] = n;
            }
            foreach (Transform ch in src.transform.children) copyTree(ch.gameObject, g.transform, map);
            return g;
        }
        static void copyFields(Component from, Component to, Dictionary<Object, Object> map) {
            for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsInitOnly && f.DeclaringType.Assembly == typeof(Engine).Assembly && (f.Name == "coroutines" || f.Name == "invokes")) continue;
                    if (f.Name == "awoken" || f.Name == "started") continue;
                    // Every instance field is copied, private and non-serialized ones included,
                    // with references into the copied tree remapped to the copies. Unity's
                    // Instantiate copies only serialized fields and leaves the rest as the
                    // constructor set them.
                    f.SetValue(to, remap(f.GetValue(from), map));
                }
            Engine.added(to);
        }
        static object remap(object v, Dictionary<Object, Object> map) {
            if (v is Object o) { Object r; return map.TryGetValue(o, out r) ? r : v; }
            if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType())) {
                Array n = (Array)a.Clone();
                for (int i = 0; i < n.Length; i++) n.SetValue(remap(n.GetValue(i), map), i);
                return n;
            }
            if (v is IList l && v.GetType().IsGenericType && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0])) {
                IList n = (IList)Activator.CreateInstance(v.GetType());
                foreach (object x in l) n.Add(remap(x, map));
                return n;
            }
            return v;
        }

        // ---- scene dump: what the renderer would show ----
        public static string Dump() {
            StringBuilder sb = new StringBuilder();
            sb.Append("scene ").Append(loadedLevel).Append(" t=").Append(Time.time.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)).Append('\n');
            foreach (GameObject r in roots.ToArray()) dump(r, 0, sb);
            return sb.ToString();
        }
        static void dump(GameObject g, int depth, StringBuilder sb) {
            sb.Append(' ', depth * 2).Append(g.name);
            if (!g.active) sb.Append(" [inactive]");
            Transform t = g.transform;
            sb.Append(" pos=").Append(t.position.ToString());
            if (t.localScale != Vector3.one) sb.Append(" scale=").Append(t.localScale.ToString());
            if (Math.Abs(t.localEulerAngles.z) > 0.01f) sb.Append(" rot=").Append(t.localEulerAngles.z.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture));
            foreach (Component c in g.components) { string s = c.dumpInfo(); if (!string.IsNullOrEmpty(s)) sb.Append(' ').Append(s); }
            sb.Append('\n');
            if (g.active) foreach (Transform c in t.children.ToArray()) dump(c.gameObject, depth + 1, sb);
        }
    }

    public class AsyncOperation : YieldInstruction {
        /// <summary>
        /// isDone starts true, so a coroutine that yields an AsyncOperation here simply resumes on
        /// the next frame. In Unity it waits until the operation completes.
        /// </summary>
        public bool isDone { get; internal set; } = true;
    }
}
