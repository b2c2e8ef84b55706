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
        foreach (Vector2 v in polygon) sb.Append('(').Append(v.x.ToString("0.00", CultureInfo.InvariantCulture)).Append(',').Append(v.y.ToString("0.00", CultureInfo.InvariantCulture)).Append(')');
        return sb.ToString();
    }
}
