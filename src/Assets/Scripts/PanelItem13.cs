/*
 * A cut-and-reassemble puzzle: Start records the local position of each root "s1".."sN", and
 * open(n) hides all items, slices root n's sprites along marker lines and turns each fragment into
 * a weightless draggable piece kept in the piece dictionary. Pressing a piece strips its physics
 * and makes it, with everything attached to it, the dragged group; releasing snaps it under a
 * nearby group, merging hierarchies. When one group holds all other pieces, onCheck moves it home,
 * reveals the finished item and notifies the parent object.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class PanelItem13 : MonoBehaviour {
	public GameObject yinfuInstantiate;

	public GameObject[] item;

	int currentItem;

	public GameObject starInstantiate;

	/// <summary>
	/// Value true marks a piece not yet attached; onUpItem sets it false once the piece is snapped
	/// under another.
	/// </summary>
	Dictionary<GameObject, bool> piece = new Dictionary<GameObject, bool>();

	bool isPiece = true;

	List<Vector3> listPos = new List<Vector3>();

	// Use this for initialization
	void Start () {
		// Roots "s1".."sN" must exist, one per item, so listPos[i-1] pairs with item[i-1].
		for (int i = 1; i <= item.Length; i++) {
			GameObject temp = transform.Find ("s" + i).gameObject;
			listPos.Add (temp.transform.localPosition);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void open(int currentItem) {
		this.currentItem = currentItem;
		// Every item is stopped and hidden regardless of index, leaving only the pieces visible.
		for (int i = 1; i <= item.Length; i++) {
			if (i == currentItem) {
				stop (i);
				item [i - 1].SetActive (false);
			} else {
				stop (i);
				item [i - 1].SetActive (false);
			}
		}
		//生成切割图片
		for (int i = 1; i <= item.Length; i++) {
			GameObject pieceRoot = transform.Find ("s" + i).gameObject;
			if (i == currentItem) {
				pieceRoot.SetActive (true);

				List<cutLine> listCutLine = new List<cutLine> ();
				int index1 = 1;
				int index = 1;
				// Markers pair as d1-d2, d3-d4 and so on; the first missing pair ends the loop,
				// e.g. d1..d5 yields two lines.
				while (true) {
					Transform start = pieceRoot.transform.Find ("d" + index1);
					Transform end = pieceRoot.transform.Find ("d" + (index1 + 1));
					if (start != null && end != null) {
						cutLine obj = new cutLine ();
						obj.vStart = start.position;
						obj.vEnd = end.position;
						listCutLine.Add (obj);
						index1 += 2;
					} else {
						break;
					}
					index++;
				}

				List<SpriteSlicer2DSliceInfo> listPiece = new List<SpriteSlicer2DSliceInfo> ();
				// Only the final call passes the result list, so listPiece holds just the
				// fragments that call reports.
				for (int k = 1; k <= listCutLine.Count; k++) {
					if (k != listCutLine.Count) {
						SpriteSlicer2D.SliceAllSprites (listCutLine [k - 1].vStart,listCutLine [k - 1].vEnd);
					} else {
						SpriteSlicer2D.SliceAllSprites (listCutLine [k - 1].vStart, listCutLine [k - 1].vEnd,true,ref listPiece);
					}
				}
				listCutLine.Clear ();
				listCutLine = null;
				Debug.Log (listPiece.Count);
				if (listPiece.Count > 0) {
					for (int n = 1; n <= listPiece.Count; n++) {
						for (int k = 1; k <= listPiece [n - 1].ChildObjects.Count; k++) {
							// Dictionary.Add throws on a repeated key, so each fragment must
							// appear once.
							piece.Add (listPiece [n - 1].ChildObjects [k - 1], true);
							// Zero gravity and frozen rotation keep pieces drifting flat after the
							// push below.
							listPiece [n - 1].ChildObjects [k - 1].GetComponent<Rigidbody2D> ().gravityScale = 0;
							listPiece [n - 1].ChildObjects [k - 1].GetComponent<Rigidbody2D> ().freezeRotation = true;
							listPiece [n - 1].ChildObjects [k - 1].name = "piece";

							tk2dUIItem tt = listPiece [n - 1].ChildObjects [k - 1].AddComponent<tk2dUIItem> ();
							tt.OnDownUIItem += onDownItem;
							tt.OnReleaseUIItem += onUpItem;
							listPiece [n - 1].ChildObjects [k - 1].AddComponent<tk2dUIDragItem> ();
							listPiece [n - 1].ChildObjects [k - 1].gameObject.layer = LayerMask.NameToLayer (layerTouch.touch.ToString ());
						}
					}
				}
				listPiece.Clear ();
				listPiece = null;
				float rotV = 360.0f / piece.Count;
				float rot = 0.0f;
				int index2 = 0;

				// Numbers 1..Count are drawn without replacement, so each piece is pushed toward a
				// distinct marker; markers d1 up to d(piece count) must exist.
				List<int> listRandom = new List<int> ();
				for (int k = 1; k <= piece.Count; k++) {
					listRandom.Add (k);
				}
				foreach (GameObject key in piece.Keys) {
					index2++;
					int randomIndex = UnityEngine.Random.Range (0, listRandom.Count);
					Vector3 v1 = pieceRoot.transform.Find ("d" + listRandom [randomIndex]).position - key.transform.position;
					listRandom.RemoveAt (randomIndex);
					v1 = v1.normalized;
					v1.z = 0.0f;
					rot += rotV;
					// Force of magnitude 4 along the unit direction, applied at the panel's
					// position.
					key.GetComponent<Rigidbody2D> ().AddForceAtPosition (v1 * 4.0f, transform.position);
				}
				listRandom = null;
			} else {
				// Roots other than the chosen one are hidden and destroyed.
				pieceRoot.SetActive (false);
				Destroy (pieceRoot);
			}
		}
	}

	void stop(int currentItem) {
		if (currentItem == 1) {
		} else if (currentItem == 2) {
		} else if (currentItem == 3) {
		}
	}

	void play(int currentItem) {
		GameObject yinfu;
		yinfu = GameObject.Instantiate (yinfuInstantiate);
		yinfu.GetComponent<tk2dSprite> ().SetSprite (UnityEngine.Random.Range (1, 5) + "0001");
		yinfu.transform.localEulerAngles = new Vector3 (0.0f, 0.0f, UnityEngine.Random.Range (-20, 20));
		// Parented to the item so the note sits in its local space; only items 1 to 3 get a random
		// local position.
		yinfu.transform.parent = item [currentItem - 1].transform;
		if (currentItem == 1) {
			yinfu.transform.localPosition = new Vector3 (UnityEngine.Random.Range (-2.0f, 7.5f), UnityEngine.Random.Range (-1.1f, 0.27f), 0);
		} else if (currentItem == 2) {
			yinfu.transform.localPosition = new Vector3 (UnityEngine.Random.Range (-2.0f, 7.5f), UnityEngine.Random.Range (-1.1f, 0.27f), 0);
		} 
		else if (currentItem == 3) {
			yinfu.transform.localPosition = new Vector3 (UnityEngine.Random.Range (-2.0f, 7.5f), UnityEngine.Random.Range (-1.1f, 0.27f), 0);
		}
		yinfu.transform.DOLocalMoveY (UnityEngine.Random.Range (2.0f, 4.0f), UnityEngine.Random.Range (2.0f, 3.0f)).SetSpeedBased (true).SetRelative (true)
		.OnComplete (() => {
			GameObject.Destroy (yinfu);
		});
	}

	/// <summary>
	/// Three cases by name: an existing group parent, a lone piece, or a child, which is promoted
	/// to parent of its whole group.
	/// </summary>
	void onDownItem(tk2dUIItem item) {
		if (item.GetComponent<SlicedSprite> ()) {
			// Making the body static stops motion at once, since Destroy takes effect only at the
			// end of the frame.
			item.GetComponent<Rigidbody2D> ().bodyType = RigidbodyType2D.Static;
			Destroy (item.GetComponent<SlicedSprite> ());
			Destroy (item.GetComponent<Rigidbody2D> ());
		}

		item.gameObject.layer = LayerMask.NameToLayer (layerTouch.touch.ToString ());
		if (item.gameObject.name.Equals (typeObj.parent.ToString ())) {
			//父节点图片优先显示
			item.GetComponent<MeshRenderer> ().sortingOrder = -10;
			for (int i = 1; i <= item.transform.childCount; i++) {
				item.transform.GetChild (i - 1).GetComponent<MeshRenderer> ().sortingOrder = -10;
				item.transform.GetChild (i - 1).gameObject.layer = LayerMask.NameToLayer (layerTouch.touch.ToString ());
				if (item.transform.GetChild (i - 1).GetComponent<SlicedSprite> ()) {
					item.transform.GetChild (i - 1).GetComponent<Rigidbody2D> ().bodyType = RigidbodyType2D.Static;
					Destroy (item.transform.GetChild (i - 1).GetComponent<SlicedSprite> ());
					Destroy (item.transform.GetChild (i - 1).GetComponent<Rigidbody2D> ());
				}
			}
			item.GetComponent<tk2dUIDragItem> ().uiItem = item;
			item.GetComponent<tk2dUIDragItem> ().ButtonDown ();
		} else if (item.gameObject.name.Equals (typeObj.piece.ToString ())) {
			//副节点图片优先显示
			item.GetComponent<tk2dUIDragItem> ().uiItem = item;
			item.GetComponent<tk2dUIDragItem> ().ButtonDown ();
			item.GetComponent<MeshRenderer> ().sortingOrder = -10;
		} else {
			// The old parent is renamed child, the touched item is lifted to the panel, and the
			// old parent and its children are moved under the item.
			Transform temp = item.transform.parent;
			temp.gameObject.name = typeObj.child.ToString ();
			item.transform.parent = transform;
			//副节点图片优先显示
			item.GetComponent<MeshRenderer> ().sortingOrder = -10;

			//副节点图片优先显示
			temp.GetComponent<MeshRenderer> ().sortingOrder = -10;
			temp.gameObject.layer = LayerMask.NameToLayer (layerTouch.touch.ToString ());
			if (temp.GetComponent<SlicedSprite> ()) {
				temp.GetComponent<Rigidbody2D> ().bodyType = RigidbodyType2D.Static;
				Destroy (temp.GetComponent<SlicedSprite> ());
				Destroy (temp.GetComponent<Rigidbody2D> ());
			}
			if (temp.childCount > 0) {
				// Children are copied first because reparenting changes childCount and indices
				// mid-loop.
				List<GameObject> child = new List<GameObject> ();
				for (int i = 1; i <= temp.childCount; i++) {
					temp.GetChild (i - 1).GetComponent<MeshRenderer> ().sortingOrder = -10;
					child.Add (temp.GetChild (i - 1).gameObject);
				}
				for (int i = 1; i <= child.Count; i++) {
					child [i - 1].transform.parent = item.transform;
					child [i - 1].gameObject.layer = LayerMask.NameToLayer (layerTouch.touch.ToString ());
					if (child [i - 1].GetComponent<SlicedSprite> ()) {
						child [i - 1].GetComponent<Rigidbody2D> ().bodyType = RigidbodyType2D.Static;
						Destroy (child [i - 1].GetComponent<SlicedSprite> ());
						Destroy (child [i - 1].GetComponent<Rigidbody2D> ());
					}
				}
				child.Clear ();
				child = null;
			}
			temp.parent = item.transform;
			item.GetComponent<tk2dUIDragItem> ().uiItem = item;
			item.GetComponent<tk2dUIDragItem> ().ButtonDown ();
			item.gameObject.name = typeObj.parent.ToString ();
		}
	}

	/// <summary>
	/// Only pieces carrying a drag component are handled.
	/// </summary>
	void onUpItem(tk2dUIItem item) {
		if (item.GetComponent<tk2dUIDragItem> ()) {
			item.GetComponent<tk2dUIDragItem> ().ButtonRelease ();

			//按键松开的时候进行归位
			item.GetComponent<MeshRenderer> ().sortingOrder = -19;
			if (item.transform.childCount > 0) {
				for (int i = 1; i <= item.transform.childCount; i++) {
					item.transform.GetChild (i - 1).GetComponent<MeshRenderer> ().sortingOrder = -19;
				}
			}

			Transform newParent = null;

			//用字典变化维护父节点
			Dictionary<GameObject, bool>.Enumerator p1 = piece.GetEnumerator ();
			// The first other non-child piece within 0.5 world units becomes the new parent; child
			// pieces are skipped so snapping always targets a group head.
			while (p1.MoveNext ()) {
				KeyValuePair<GameObject, bool> kvp = p1.Current;	
				if (kvp.Key.Equals (item.gameObject)) {
					continue;
				}
				if (kvp.Key.name.Equals (typeObj.child.ToString ())) {
					continue;
				}
				if (Vector2.Distance (item.gameObject.transform.position, kvp.Key.transform.position) <= 0.5f) {
					newParent = kvp.Key.transform;

					// The collider stays off during the snap tween so the piece cannot be grabbed
					// mid-move.
					item.GetComponent<Collider2D> ().enabled = false;
					//挂接父节点
					item.transform.parent = kvp.Key.transform;
					//挂接关系存储
					piece [item.gameObject] = false;
					//更改移动的自己
					item.gameObject.name = typeObj.child.ToString ();

					//新的父节点名称修改
					newParent.gameObject.name = typeObj.parent.ToString ();
					if (newParent.GetComponent<SlicedSprite> ()) {
						newParent.GetComponent<Rigidbody2D> ().bodyType = RigidbodyType2D.Static;
						Destroy (newParent.GetComponent<SlicedSprite> ());
						Destroy (newParent.GetComponent<Rigidbody2D> ());
					}

					//当前物体进行归位（微调防止视线错位）
					item.transform.DOLocalMove (new Vector3 (0, 0, 0), 5.0f).SetSpeedBased (true).OnComplete (() => {
						AudioManagerScript.getInstance().playFind();
						GameObject star = GameObject.Instantiate(starInstantiate);
						star.transform.position = kvp.Key.transform.position;
						Destroy(star,1.0f);

						//归位结束
						item.GetComponent<Collider2D> ().enabled = true;
						if (item.transform.childCount > 0) {
							List<GameObject> tempList = new List<GameObject> ();
							for (int i = 1; i <= item.transform.childCount; i++) {
								tempList.Add (item.transform.GetChild (i - 1).gameObject);
							}
							for (int i = 1; i <= tempList.Count; i++) {
								tempList [i - 1].transform.parent = newParent;
							}
							tempList.Clear ();
							tempList = null;
						}
						onCheck (newParent);
					});
					// Only one target is snapped per release.
					break;
				}
			}
		}
	}

	/// <summary>
	/// 拼合完成检测
	/// </summary>
	void onCheck(Transform parent) {
		// Done when every other piece is a direct child, e.g. 6 pieces need 5 children.
		if (parent.childCount == (piece.Count - 1)) {
			parent.transform.DOLocalMove (listPos [currentItem - 1], 5.0f).SetSpeedBased (true)
				.OnComplete (() => {
					item[currentItem-1].SetActive(true);
					parent.gameObject.SetActive(false);
					isPiece = false;

					// Requires this panel to have a parent; SendMessage reports an error by
					// default if no receiver handles the method.
					transform.parent.SendMessage("onPieceDone");
				});
		}
	}
}
