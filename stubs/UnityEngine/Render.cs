// Stand-in for Unity's rendering types: Texture/Texture2D (a size read from PNG/JPEG headers, no pixels), Sprite,
// Renderer/MeshRenderer/SpriteRenderer (what the scene dump shows), the legacy ParticleEmitter, and an orthographic
// Camera that converts between screen pixels (Screen size) and world units (orthographicSize, camera position).
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Takes the size of a PNG or JPEG; anything else leaves Unity's 8×8 "?" texture and returns false.</summary>
        public bool LoadImage(byte[] data) {
            int w, h;
            bool ok = imageSize(data, out w, out h);
            width = ok ? w : 8; height = ok ? h : 8;
            return ok;
        }

        internal static bool imageSize(byte[] b, out int w, out int h) {
            w = h = 0;
            if (b == null) return false;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G') {
                w = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
                h = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
                return w > 0 && h > 0;
            }
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return false;
            for (int p = 2; p + 9 < b.Length;) {
                if (b[p] != 0xFF) return false;
                int m = b[p + 1];
                if (m == 0xFF) { p++; continue; }
                if (m == 0x01 || (m >= 0xD0 && m <= 0xD8)) { p += 2; continue; }
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) {   // start of frame
                    h = b[p + 5] << 8 | b[p + 6];
                    w = b[p + 7] << 8 | b[p + 8];
                    return w > 0 && h > 0;
                }
                p += 2 + (b[p + 2] << 8 | b[p + 3]);
            }
            return false;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture ? texture.name : "" };
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        protected internal override string dumpInfo() { return enabled ? null : "hidden"; }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        protected internal override string dumpInfo() {
            string s = sprite ? "sprite=" + (sprite.name != "" || !sprite.texture ? sprite.name : sprite.texture.width + "x" + sprite.texture.height) + (color != Color.white ? " color=" + color : "") : null;
            return enabled ? s : (s + " hidden").Trim();
        }
    }

    // Unity's legacy particle emitter: only its emit switch is used
    public class ParticleEmitter : Component
    {
        bool _emit;
        public bool emit {
            get { return _emit; }
            // Turning emit on only writes a log line here, whereas Unity's legacy emitter spawns
            // particles.
            set { if (value && !_emit) Engine.Log("emit " + gameObject.name); _emit = value; }
        }
        protected internal override string dumpInfo() { return _emit ? "emitting" : null; }
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f, depth, nearClipPlane = 0.3f, farClipPlane = 1000f;

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");
        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();

        // world units per screen pixel; 2D: the camera's rotation is ignored
        float unit => orthographicSize * 2f / Screen.height;

        /// <summary>
        /// The conversion uses orthographic math even when orthographic is false, unlike Unity,
        /// whose perspective cameras map through the field of view.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w) {
            Vector3 c = transform.position;
            return new Vector3((w.x - c.x) / unit + Screen.width / 2f, (w.y - c.y) / unit + Screen.height / 2f, w.z - c.z);
        }
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), Vector3.forward); }
    }
}
