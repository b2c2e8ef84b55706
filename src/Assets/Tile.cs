using UnityEngine;
using System.Collections;

// A picture from the net: the home screen's WX button and the menu screen's WX panel.
// Needs a child "sprite" with a SpriteRenderer; the picture is scaled to `size` pixels (99, as the icon button).
// The object with PanelHome / PanelMenu above it (or the root) gets "onTileDone"; while the tile is inactive
// (the WX panel is, until its picture is there) the download runs on that object.
public class Tile : MonoBehaviour {

	public string id = string.Empty;
	public string path = string.Empty;
	public int listID;
	public float size = 99.0f;

	public void set(string id, string pic, string path, int listID){
		this.id = id;
		this.path = path;
		this.listID = listID;
		(gameObject.activeInHierarchy ? this : owner().GetComponent<MonoBehaviour>()).StartCoroutine(load(pic));
	}

	GameObject owner(){
		Transform t = transform;
		while (t.parent != null && t.GetComponent<PanelHome>() == null && t.GetComponent<PanelMenu>() == null) {
			t = t.parent;
		}
		return t.gameObject;
	}

	IEnumerator load(string pic){
		WWW www = new WWW(pic);
		yield return www;
		if (string.IsNullOrEmpty(www.error)) {
			Texture2D tex = www.texture;
			Transform sp = transform.Find("sprite");
			sp.GetComponent<SpriteRenderer>().sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			sp.localScale = new Vector3(size / tex.width, size / tex.height, 1.0f);
			owner().SendMessage("onTileDone");
		}
		www.Dispose();
	}
}
