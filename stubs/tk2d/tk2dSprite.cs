// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite): no mesh, they keep
// the sprite name, colour and scale the game sets, and show them in the scene dump.
using System.Globalization;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour {
    public string spriteName = "";
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;   // the sprite's own scale (tk2d scales the mesh, not the transform)

    /// <summary>
    /// Stores any name; tk2d looks names up in its collection.
    /// </summary>
    public void SetSprite(string name) { spriteName = name; }

    protected internal override string dumpInfo() {
        string s = string.Format(CultureInfo.InvariantCulture, "sprite={0} color=({1:0.##},{2:0.##},{3:0.##},{4:0.##})", spriteName, color.r, color.g, color.b, color.a);
        if (scale != Vector3.one) s += " spriteScale=" + scale;
        return s;
    }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite { }
