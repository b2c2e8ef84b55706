// Stand-in for Sprite Slicer 2D: SliceAllSprites cuts every active sliceable sprite that the segment crosses
// (an object with an enabled PolygonCollider2D, whose local points are its polygon, and a SpriteRenderer or SlicedSprite)
// into two polygon pieces: new objects beside it with the same transform, carrying SlicedSprite, MeshRenderer,
// PolygonCollider2D and Rigidbody2D. The cut object is deactivated, and destroyed when asked.
using System.Collections.Generic;
using UnityEngine;

public class SpriteSlicer2DSliceInfo
{
    public GameObject SlicedObject;
    public List<GameObject> ChildObjects = new List<GameObject>();
}

public static class SpriteSlicer2D
{
    public static void SliceAllSprites(Vector3 worldStartPoint, Vector3 worldEndPoint)
    {
        List<SpriteSlicer2DSliceInfo> none = null;
        SliceAllSprites(worldStartPoint, worldEndPoint, true, ref none);
    }

    public static void SliceAllSprites(Vector3 worldStartPoint, Vector3 worldEndPoint, bool destroySlicedObjects, ref List<SpriteSlicer2DSliceInfo> slicedObjectInfo)
    {
        foreach (PolygonCollider2D col in Object.FindObjectsOfType<PolygonCollider2D>()) {
            GameObject go = col.gameObject;
            if (!col.enabled || !go.activeInHierarchy || (!go.GetComponent<SlicedSprite>() && !go.GetComponent<SpriteRenderer>())) continue;
            Transform t = go.transform;
            Vector2 a = t.InverseTransformPoint(worldStartPoint), b = t.InverseTransformPoint(worldEndPoint);
            List<Vector2>[] halves = split(col.points, a - col.offset, b - col.offset);
            if (halves == null) continue;
            SpriteSlicer2DSliceInfo info = new SpriteSlicer2DSliceInfo();
            info.SlicedObject = go;
            foreach (List<Vector2> half in halves) info.ChildObjects.Add(createPiece(go, half.ToArray()));
            go.SetActive(false);
            if (destroySlicedObjects) Object.Destroy(go);
            if (slicedObjectInfo != null) slicedObjectInfo.Add(info);
        }
    }

    static float cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

    // The two halves of polygon p cut by segment a-b, or null unless the segment crosses its outline exactly twice.
    static List<Vector2>[] split(Vector2[] p, Vector2 a, Vector2 b)
    {
        int n = p.Length;
        List<int> edges = new List<int>();
        List<Vector2> hits = new List<Vector2>();
        Vector2 d = b - a;
        for (int i = 0; i < n; i++) {
            Vector2 p0 = p[i], e = p[(i + 1) % n] - p0;
            float den = cross(d, e);
            if (Mathf.Abs(den) < 1e-9f) continue;
            Vector2 w = p0 - a;
            float s = cross(w, e) / den, u = cross(w, d) / den;
            if (s < 0 || s > 1 || u < 0 || u >= 1) continue;
            edges.Add(i);
            hits.Add(p0 + e * u);
        }
        if (edges.Count != 2) return null;
        List<Vector2> one = new List<Vector2>(), two = new List<Vector2>();
        add(one, hits[0]);
        for (int i = edges[0] + 1; i <= edges[1]; i++) add(one, p[i]);
        add(one, hits[1]);
        add(two, hits[1]);
        for (int i = edges[1] + 1; i <= edges[0] + n; i++) add(two, p[i % n]);
        add(two, hits[0]);
        if (area(one) < 1e-6f || area(two) < 1e-6f) return null;
        return new[] { one, two };
    }

    static void add(List<Vector2> poly, Vector2 v)
    {
        if (poly.Count == 0 || (poly[poly.Count - 1] - v).sqrMagnitude > 1e-12f) poly.Add(v);
    }

    static float area(List<Vector2> poly)
    {
        float s = 0;
        for (int i = 0; i < poly.Count; i++) s += cross(poly[i], poly[(i + 1) % poly.Count]);
        return Mathf.Abs(s) / 2;
    }

    static GameObject createPiece(GameObject original, Vector2[] polygon)
    {
        GameObject go = new GameObject(original.name + "_sliced");
        go.layer = original.layer;
        Transform t = go.transform, o = original.transform;
        t.SetParent(o.parent, false);
        t.localPosition = o.localPosition;
        t.localRotation = o.localRotation;
        t.localScale = o.localScale;
        SlicedSprite from = original.GetComponent<SlicedSprite>();
        SpriteRenderer sr = original.GetComponent<SpriteRenderer>();
        SlicedSprite sliced = go.AddComponent<SlicedSprite>();
        sliced.spriteName = from ? from.spriteName : (sr && sr.sprite ? sr.sprite.name : original.name);
        sliced.polygon = polygon;
        Renderer r = original.GetComponent<Renderer>();
        MeshRenderer mr = go.AddComponent<MeshRenderer>();
        if (r) mr.sortingOrder = r.sortingOrder;
        PolygonCollider2D col = go.AddComponent<PolygonCollider2D>();
        col.points = polygon;
        col.offset = original.GetComponent<PolygonCollider2D>().offset;
        Rigidbody2D rb = go.AddComponent<Rigidbody2D>(), orb = original.GetComponent<Rigidbody2D>();
        if (orb) {
            rb.bodyType = orb.bodyType;
            rb.gravityScale = orb.gravityScale;
            rb.freezeRotation = orb.freezeRotation;
        }
        return go;
    }
}
