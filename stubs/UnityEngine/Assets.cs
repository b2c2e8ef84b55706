// Stand-in for Unity's asset loading: Resources (files under Assets/Resources beside the program, plus assets the
// host registers for missing art), AssetBundle (the stand-in's own format: a zip of asset files, WAV entries become
// AudioClips) and WWW (files read at once, http(s) on a background thread, finished inside the frame loop).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static Resources() { Engine.onReset += cache.Clear; }

        /// <summary>Host side: what Load(path) gives when the art is missing.</summary>

        public static Object Load(string path) {
            Object o;
            if (cache.TryGetValue(path, out o)) return o;
            string file = AppContext.BaseDirectory + "Assets/Resources/" + path;
            foreach (string ext in new[] { ".wav", ".png", ".jpg" })
                if (File.Exists(file + ext)) { o = AssetBundle.makeAsset(Path.GetFileName(path), ext, File.ReadAllBytes(file + ext)); break; }
            if (o != null) cache[path] = o;
            return o;
        }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        bool unloaded;
        static readonly List<AssetBundle> live = new List<AssetBundle>();
        static AssetBundle() { Engine.onReset += live.Clear; }
        AssetBundle() { }

        internal static Object makeAsset(string name, string ext, byte[] bytes) {
            if (ext == "" || ext == ".wav") return AudioClip.FromWav(name, bytes);
            if (ext != ".png" && ext != ".jpg" && ext != ".jpeg") return null;
            Texture2D t = new Texture2D(8, 8) { name = name };
            t.LoadImage(bytes);
            return t;
        }

        public static AssetBundle LoadFromMemory(byte[] binary) {
            try {
                using (ZipArchive zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read)) {
                    AssetBundle b = new AssetBundle { name = "Memory" };
                    foreach (ZipArchiveEntry e in zip.Entries) {
                        if (e.Name.Length == 0) continue;
                        using (Stream s = e.Open()) { MemoryStream m = new MemoryStream(); s.CopyTo(m); b.entries[e.FullName] = m.ToArray(); }
                    }
                    live.Add(b);
                    return b;
                }
            } catch (Exception) {
                Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
                return null;
            }
        }

        static bool isScene(string path) { return path.EndsWith(".unity", StringComparison.OrdinalIgnoreCase); }
        public bool isStreamedSceneAssetBundle => entries.Keys.Any(isScene);
        public string[] GetAllScenePaths() { return entries.Keys.Where(isScene).ToArray(); }
        /// <summary>Whether a loaded bundle holds a scene of that name (its file name), which LoadLevel can then load.</summary>
        internal static bool holdsScene(string name) {
            return live.Any(b => b.GetAllScenePaths().Any(p => Path.GetFileNameWithoutExtension(p) == name));
        }

        /// <summary>The entry whose path, file name, or file name without extension (in any folder) is name.</summary>
        public Object LoadAsset(string name) {
            if (unloaded) { Debug.LogError("AssetBundle " + this.name + " is unloaded: can't load " + name); return null; }
            Object o;
            if (loaded.TryGetValue(name, out o)) return o;
            foreach (KeyValuePair<string, byte[]> e in entries) {
                string file = Path.GetFileName(e.Key);
                if (e.Key.Equals(name, StringComparison.OrdinalIgnoreCase) || file.Equals(name, StringComparison.OrdinalIgnoreCase)
                    || Path.GetFileNameWithoutExtension(file).Equals(name, StringComparison.OrdinalIgnoreCase)) {
                    o = makeAsset(Path.GetFileNameWithoutExtension(file), Path.GetExtension(file).ToLowerInvariant(), e.Value);
                    break;
                }
            }
            if (o != null) loaded[name] = o;
            return o;
        }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name) as T; }

        public void Unload(bool unloadAllLoadedObjects) {
            unloaded = true;
            live.Remove(this);
            if (unloadAllLoadedObjects) foreach (Object o in loaded.Values) DestroyImmediate(o);
            loaded.Clear();
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        byte[] _bytes;
        Texture2D _texture;
        AssetBundle _bundle;

        public string url { get; private set; }
        public bool isDone { get; private set; }
        /// <summary>null when the bytes arrived; else what went wrong (a missing file, an HTTP status, a network failure).</summary>
        public string error { get; private set; }
        public override bool keepWaiting => !isDone;

        public WWW(string url) {
            this.url = url;
            bool web = url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
            Func<Task> load = async () => {
                byte[] b = null; string err = null;
                try {
                    if (web) {
                        using (HttpResponseMessage r = await http.GetAsync(url)) {
                            if (r.IsSuccessStatusCode) b = await r.Content.ReadAsByteArrayAsync();
                            else err = (int)r.StatusCode + " " + r.ReasonPhrase;
                        }
                    } else {
                        string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
                        if (File.Exists(path)) b = File.ReadAllBytes(path); else err = "Couldn't open file " + path;
                    }
                } catch (Exception e) { err = e.Message; }
                Engine.Post(() => { _bytes = b; error = err; isDone = true; });
            };
            // a file is read at once and done in the next frame, as on the phone; http waits for the network on a background thread
            if (web) Task.Run(load); else load();
        }

        public byte[] bytes => _bytes ?? new byte[0];
        public string text => _bytes == null ? "" : Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF');
        public Texture2D texture {
            get {
                if (_texture == null && _bytes != null) { _texture = new Texture2D(8, 8); _texture.LoadImage(_bytes); }
                return _texture;
            }
        }
        public AssetBundle assetBundle {
            get { if (_bundle == null && _bytes != null) _bundle = AssetBundle.LoadFromMemory(_bytes); return _bundle; }
        }
        public void Dispose() { _bytes = null; _texture = null; _bundle = null; }
    }
}
