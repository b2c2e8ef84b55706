// Stand-in for Sprite Slicer 2D's SlicedSprite: marks a piece cut by SpriteSlicer2D and keeps its sprite name
// and polygon (local points) for the scene dump.
using System.Globalization;
using System.Text;
using UnityEngine;

public class SlicedSprite : MonoBehaviour
{
    public string spriteName;
    public Vector2[] polygon;

    protected internal override string dumpInfo()
    {
        StringBuilder sb = new StringBuilder("sprite=" + spriteName + " piece=");
        foreach (Vector2 v in polygon) sb.Append('(').Append(f(v.x)).Append(',').Append(f(v.y)).Append(')');
        return sb.ToString();
    }

    static string f(float x) { return (System.Math.Round(x, 2) + 0.0).ToString("0.00", CultureInfo.InvariantCulture); }
}
