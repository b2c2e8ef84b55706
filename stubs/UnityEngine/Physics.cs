// Stand-in for Unity's physics as the game uses it: Ray, RaycastHit, Physics.Raycast against enabled BoxColliders
// (axis-aligned boxes, layer mask and distance honoured, nearest first), 2D colliders with point tests
// (Physics2D.OverlapPoint), and a plain Rigidbody2D moved each frame by its velocity and gravity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
        public override string ToString() { return "Origin: " + origin + ", Dir: " + direction; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform => collider ? collider.transform : null;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// The base collider never reports a hit, so only BoxCollider can be found by a raycast in
        /// this stub, whereas Unity also raycasts sphere, capsule and mesh colliders.
        /// </summary>
        internal virtual bool raycast(Ray ray, out float distance) { distance = 0; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;

        // slab test against the box around the transformed center, scaled by lossyScale; a ray starting inside misses, as in Unity
        internal override bool raycast(Ray ray, out float distance) {
            // The box stays axis-aligned and takes only the transform's scale, not its rotation,
            // unlike Unity, where a BoxCollider turns with its transform.
            Vector3 c = transform.TransformPoint(center), s = transform.lossyScale;
            float tin = float.NegativeInfinity, tout = float.PositiveInfinity;
            for (int i = 0; i < 3; i++) {
                float h = Math.Abs(size[i] * s[i]) / 2f, o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-7f) { if (o < c[i] - h || o > c[i] + h) { distance = 0; return false; } continue; }
                float t1 = (c[i] - h - o) / d, t2 = (c[i] + h - o) / d;
                tin = Math.Max(tin, Math.Min(t1, t2)); tout = Math.Min(tout, Math.Max(t1, t2));
            }
            distance = tin;
            return tin <= tout && tin >= 0;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);   // all but "Ignore Raycast"

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
            RaycastHit[] all = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = all.Length > 0 ? all[0] : default(RaycastHit);
            return all.Length > 0;
        }
        /// <summary>
        /// Hits are sorted nearest first here, while Unity's RaycastAll gives them in no guaranteed
        /// order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
            List<RaycastHit> r = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>()) {
                float d;
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.raycast(ray, out d) && d <= maxDistance)
                    r.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
            }
            return r.OrderBy(h => h.distance).ToArray();
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        internal abstract bool containsLocal(Vector2 p);
        public bool OverlapPoint(Vector2 point) {
            if (!enabled || !gameObject.activeInHierarchy) return false;
            Vector3 l = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return containsLocal(new Vector2(l.x, l.y) - offset);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override bool containsLocal(Vector2 p) { return Math.Abs(p.x) <= size.x / 2f && Math.Abs(p.y) <= size.y / 2f; }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
        protected internal override void onCloned(Object original) { points = (Vector2[])points.Clone(); }

        // even-odd rule
        internal override bool containsLocal(Vector2 p) {
            bool inside = false;
            Vector2[] pts = points;
            for (int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
                if ((pts[i].y > p.y) != (pts[j].y > p.y) && p.x < (pts[j].x - pts[i].x) * (p.y - pts[i].y) / (pts[j].y - pts[i].y) + pts[i].x)
                    inside = !inside;
            return inside;
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        /// <summary>The collider under the point nearest the camera (lowest z).</summary>
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) { return OverlapPointAll(point, layerMask).FirstOrDefault(); }
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) {
            return Object.FindObjectsOfType<Collider2D>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapPoint(point))
                         .OrderBy(c => c.transform.position.z).ToArray();
        }
    }

    public class Rigidbody2D : Component
    {
        public float gravityScale = 1f, mass = 1f, drag, angularDrag = 0.05f, angularVelocity;
        public bool freezeRotation;
        public Vector2 velocity;
        RigidbodyType2D _bodyType;
        static Rigidbody2D() { Engine.onFrame += step; }

        public RigidbodyType2D bodyType {
            get { return _bodyType; }
            set { _bodyType = value; if (value == RigidbodyType2D.Static) { velocity = Vector2.zero; angularVelocity = 0; } }
        }

        // a Force acts for one fixed step (0.02 s), an Impulse at once; only dynamic bodies feel forces
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) {
            if (_bodyType == RigidbodyType2D.Dynamic) velocity += force / mass * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f);
        }
        /// <summary>
        /// The position argument is ignored, so no torque results, unlike Unity, which also spins
        /// the body when the force acts off its center of mass.
        /// </summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force) { AddForce(force, mode); }

        /// <summary>
        /// Bodies move once per rendered frame by Time.deltaTime, with a fixed 9.81 gravity and no
        /// collisions, unlike Unity, which integrates in fixed steps using Physics2D.gravity and
        /// resolves contacts.
        /// </summary>
        static void step() {
            float dt = Time.deltaTime;
            foreach (Rigidbody2D b in Object.FindObjectsOfType<Rigidbody2D>()) {
                if (b._bodyType == RigidbodyType2D.Static) continue;
                if (b._bodyType == RigidbodyType2D.Dynamic) {
                    b.velocity.y -= 9.81f * b.gravityScale * dt;
                    b.velocity *= 1f / (1f + b.drag * dt);
                    b.angularVelocity *= 1f / (1f + b.angularDrag * dt);
                }
                if (b.velocity != Vector2.zero) b.transform.position += new Vector3(b.velocity.x, b.velocity.y, 0) * dt;
                if (!b.freezeRotation && b.angularVelocity != 0) b.transform.Rotate(0, 0, b.angularVelocity * dt);
            }
        }
    }
}
