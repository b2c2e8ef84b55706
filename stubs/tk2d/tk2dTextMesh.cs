// Stand-in for 2D Toolkit's tk2dTextMesh: no font or mesh, it keeps the text the game sets and shows it in the scene dump.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour {
    public string text = "";

    protected internal override string dumpInfo() { return "text=\"" + text + "\""; }
}
