// Stand-in for Unity's Screen, Application, PlayerPrefs, Debug and JsonUtility: the host sets the screen size,
// platform, language and persistent data folder; PlayerPrefs live in a JSON file there; Debug writes to Engine.Log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Screen
    {
        static ScreenOrientation _orientation = ScreenOrientation.LandscapeLeft;
        static Screen() { Engine.onReset += () => { width = 1280; height = 720; _orientation = ScreenOrientation.LandscapeLeft; }; }
        /// <summary>
        /// Unity's Screen.width and height have no setter; this stub lets them be assigned.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        // turning the phone: a portrait screen is taller than wide, a landscape one wider than tall
        public static ScreenOrientation orientation {
            get => _orientation;
            set {
                _orientation = value;
                bool portrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
                bool landscape = value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight;
                if ((portrait && width > height) || (landscape && width < height)) { int w = width; width = height; height = w; }
                Engine.Log("screen orientation " + value);
            }
        }
    }

    public static class Application
    {
        static string _persistent = Path.Combine(Path.GetTempPath(), "unity-stand-in", "persistent");
        static Application() { Engine.onReset += () => { isQuit = false; }; }
        /// <summary>
        /// In Unity, platform and systemLanguage are read-only and come from the device; here they
        /// can be set and have fixed defaults.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.ChineseSimplified;
        public static string streamingAssetsPath => AppContext.BaseDirectory + "Assets/StreamingAssets";
        public static string persistentDataPath {
            get => _persistent;
            set { _persistent = value; PlayerPrefs.reload(); }
        }
        public static string loadedLevelName => Engine.loadedLevel;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Fixed at true here, whereas Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        /// <summary>Set by Quit(); the host stops on it.</summary>
        public static bool isQuit;
        public static void LoadLevel(string name) { Engine.LoadScene(name); }
        /// <summary>
        /// Unlike Unity, nothing shuts down here: Quit only logs and sets isQuit.
        /// </summary>
        public static void Quit() { Engine.Log("application quit"); isQuit = true; }
    }

    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }
        static readonly JsonSerializerOptions opts = new JsonSerializerOptions { IncludeFields = true };
        static Store store;
        static PlayerPrefs() { Engine.onReset += reload; }
        static string file => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        internal static void reload() { store = null; }
        static Store data {
            get {
                if (store == null)
                    store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file), opts) ?? new Store() : new Store();
                return store;
            }
        }
        static void write() {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, JsonSerializer.Serialize(data, opts));
        }
        static void remove(string key) { data.ints.Remove(key); data.floats.Remove(key); data.strings.Remove(key); }

        public static int GetInt(string key, int defaultValue = 0) => data.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => data.floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => data.strings.TryGetValue(key, out string v) ? v : defaultValue;
        /// <summary>
        /// Each setter writes the whole store to disk at once, whereas Unity keeps changes in
        /// memory until Save or a normal quit.
        /// </summary>
        public static void SetInt(string key, int value) { remove(key); data.ints[key] = value; write(); }
        public static void SetFloat(string key, float value) { remove(key); data.floats[key] = value; write(); }
        public static void SetString(string key, string value) { remove(key); data.strings[key] = value; write(); }
        public static void DeleteAll() { store = new Store(); write(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log("log: " + message); }
        public static void LogError(object message) { Engine.Log("error: " + message); }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions opts = new JsonSerializerOptions { IncludeFields = true };

        // the public fields named in the JSON are overwritten, the others keep their values
        public static void FromJsonOverwrite(string json, object objectToOverwrite) {
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json); } catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            using (doc) {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) return;
                foreach (JsonProperty p in doc.RootElement.EnumerateObject()) {
                    FieldInfo f = objectToOverwrite.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public);
                    if (f == null) continue;
                    try { f.SetValue(objectToOverwrite, read(p.Value, f.FieldType)); } catch (Exception) { }
                }
            }
        }
        static object read(JsonElement e, Type t) {
            if (t == typeof(string) && e.ValueKind != JsonValueKind.String) return e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
            return JsonSerializer.Deserialize(e.GetRawText(), t, opts);
        }
        public static T FromJson<T>(string json) {
            object o = Activator.CreateInstance(typeof(T), true);
            FromJsonOverwrite(json, o);
            return (T)o;
        }
        public static string ToJson(object obj) {
            Dictionary<string, object> d = new Dictionary<string, object>();
            // Only public fields are written here; Unity's JsonUtility also writes private fields
            // marked SerializeField and skips fields marked NonSerialized.
            foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) d[f.Name] = f.GetValue(obj);
            return JsonSerializer.Serialize(d, opts);
        }
    }
}
