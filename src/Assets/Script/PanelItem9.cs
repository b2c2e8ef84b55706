/*
 * Turns one of several picture slots into a drag-and-snap jigsaw and plays small idle animations
 * on the finished pictures. open stores the chosen slot and resets and hides every item. It then
 * cuts that slot's sprite along marker pairs with SpriteSlicer2D, registers each slice in piece
 * with press, release and drag handlers, and pushes the slices apart with physics forces. Pressing
 * a slice strips its physics and starts a drag; releasing it near another top-level slice snaps it
 * under that slice, so groups stay one level deep. When a group holds every other slice, onCheck
 * moves it to the slot position cached by Start, shows the finished item and sends onPieceDone to
 * the panel's parent.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PanelItem9 : MonoBehaviour {

	public GameObject yinfuInstantiate;
	/// <summary>
	/// Finished pictures, one per slot: item[i - 1] pairs with child s + i, so the panel needs an s
	/// child for every entry here or transform.Find returns null in Start and open.
	/// </summary>
	public GameObject[] item;

	/// <summary>
	/// 1-based slot chosen by the last open call; onCheck reads it to pick the return position and
	/// the item to show.
	/// </summary>
	private int currentItem;

	public GameObject starInstantiate;
	/// <summary>
	/// Every slice produced by open, keyed by its GameObject; the value turns false once the slice
	/// is snapped under another, but entries are never removed, so Count stays the total number of
	/// slices.
	/// </summary>
	private Dictionary<GameObject, bool> piece = new Dictionary<GameObject, bool>();
	private bool isPiece = true;

	/// <summary>
	/// Local positions of s1..sN in item order, read by onCheck as the place an assembled picture
	/// returns to.
	/// </summary>
	private List<Vector3> listPos = new List<Vector3>();

	// Use this for initialization
	void Start () {
		// Must have run before open, because open destroys every s child except the chosen one.
		for (int i = 1; i <= item.Length; i++)
		{
			GameObject o = transform.Find("s" + i).gameObject;
			listPos.Add(o.transform.localPosition);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void open(int currentItem)
	{
		this.currentItem = currentItem;

		// Every item, the chosen one included, is reset by stop and hidden, so no finished picture
		// shows while its puzzle is played.
		for (int i = 1; i <= item.Length; i++)
		{
			if (i == currentItem)
			{
				stop(i);
				item[i-1].SetActive(false);
			}
			else
			{
				stop(i);
				item[i-1].SetActive(false);
			}
		}

		for (int i = 1; i <= item.Length; i++)
		{
			GameObject o = transform.Find("s" + i).gameObject;
			if (i == currentItem)
			{
				o.SetActive(true);

				// đường cắt
				List<cutLine> listLine = new List<cutLine>();
				// Markers are read in pairs: d1-d2 is the first cut, d3-d4 the second, and so on
				// until either marker of the next pair is missing; with markers d1..d5 there are
				// two cuts and d5 has no partner.
				int start = 1;
				int count = 1;
				while (true)
				{
					Transform t1 = o.transform.Find("d" + start);
					Transform t2 = o.transform.Find("d" + (start + 1));
					if (t1 != null && t2 != null)
					{
						cutLine line = new cutLine();
						line.vStart = t1.position;
						line.vEnd = t2.position;
						listLine.Add(line);

						start += 2;
					}
					else
					{
						break;
					}

					count += 1;
				}

				List<SpriteSlicer2DSliceInfo> l = new List<SpriteSlicer2DSliceInfo>();
				for (int j = 1; j <= listLine.Count; j++)
				{
					// Only the last cut passes the list by ref, so l holds the slice info reported
					// by that final call; the earlier cuts slice without reporting.
					if (j != listLine.Count)
					{
						SpriteSlicer2D.SliceAllSprites(listLine[j - 1].vStart, listLine[j - 1].vEnd);	
					}
					else
					{
						SpriteSlicer2D.SliceAllSprites(listLine[j - 1].vStart, listLine[j - 1].vEnd, true, ref l);
					}
				}
				listLine.Clear();
				listLine = null;

				Debug.Log(l.Count);
				if (l.Count > 0)
				{
					// Each child object of the reported slices becomes one piece: gravity off and
					// rotation frozen so it only drifts flat, named piece so onDownItem treats it
					// as a lone piece, and given tk2d press, release and drag components on the
					// touch layer. Dictionary.Add throws if the same object is reported twice.
					for (int a = 1; a <= l.Count; a++)
					{
						for (int c = 1; c <= l[a - 1].ChildObjects.Count; c++)
						{
							piece.Add(l[a - 1].ChildObjects[c - 1], true);

							l[a - 1].ChildObjects[c - 1].GetComponent<Rigidbody2D>().gravityScale = 0;
							l[a - 1].ChildObjects[c - 1].GetComponent<Rigidbody2D>().freezeRotation = true;
							l[a - 1].ChildObjects[c - 1].name = "piece";
							tk2dUIItem tk2dItem = l[a - 1].ChildObjects[c - 1].AddComponent<tk2dUIItem>();
							tk2dItem.OnDownUIItem += onDownItem;
							tk2dItem.OnReleaseUIItem += onUpItem;
							l[a - 1].ChildObjects[c - 1].AddComponent<tk2dUIDragItem>();
							l[a - 1].ChildObjects[c - 1].gameObject.layer = LayerMask.NameToLayer("touch");
						}
					}
				}

				l.Clear();
				l = null;

				float x = 360f / piece.Count;
				float y = 0;
				int f = 0;

				// Numbers 1..piece.Count are drawn without replacement below, so each piece aims
				// at a different d marker; the chosen s child needs a d marker for every number up
				// to the piece count, or Find returns null.
				List<int> listI = new List<int>();
				for (int i1 = 1; i1 <= piece.Count; i1++)
				{
					listI.Add(i1);
				}

				foreach (KeyValuePair<GameObject, bool> kvp in piece)
				{
					f += 1;

					int r = Random.Range(0, listI.Count);

					// The push is the direction from the piece to its drawn marker with z zeroed,
					// times 4; with 3 pieces the draws might be 2, 3, 1, sending the first piece
					// toward d2.
					Vector3 d1 = o.transform.Find("d" + listI[r]).position - kvp.Key.transform.position;
					listI.RemoveAt(r);
					d1 = d1.normalized;
					d1 = new Vector3(d1.x, d1.y, 0);
					y += x;
					// The force is applied at the panel's position rather than the piece's, so any
					// torque it adds is held off by freezeRotation.
					kvp.Key.GetComponent<Rigidbody2D>().AddForceAtPosition(d1 * 4, transform.position);
				}

				listI = null;
			}
			else
			{
				o.SetActive(false);
				// Unchosen slots are removed; their positions survive in listPos.
				Destroy(o);
			}
		}
	}

	/// <summary>
	/// Kills any tween on the g child of item 1, 2 or 3 and puts it back at that item's fixed rest
	/// position with no rotation; other indices are left untouched.
	/// </summary>
	void stop(int currentItem)
	{
		if (currentItem == 1) {
			item [currentItem - 1].transform.Find ("g").transform.DOKill ();
			item [currentItem - 1].transform.Find ("g").localPosition = new Vector3 (1.2f, -0.2f, 0);
			item [currentItem - 1].transform.Find ("g").localEulerAngles = new Vector3 (0, 0, 0);
		} else if (currentItem == 2) {
			item [currentItem - 1].transform.Find ("g").transform.DOKill ();
			item [currentItem - 1].transform.Find ("g").localPosition = new Vector3 (0.39f, 0, 0);
			item [currentItem - 1].transform.Find ("g").localEulerAngles = new Vector3 (0, 0, 0);
		} else if (currentItem == 3) {
			item [currentItem - 1].transform.Find ("g").transform.DOKill ();
			item [currentItem - 1].transform.Find ("g").localPosition = new Vector3 (1.26f, -0.12f, 0);
			item [currentItem - 1].transform.Find ("g").localEulerAngles = new Vector3 (0, 0, 0);
		}
	}
	void play(int currentItem)
	{
		// Spawns a copy of yinfuInstantiate with one of four sprites, 10001 to 40001, since
		// Random.Range on ints excludes the upper bound, and tilts it by -20 to 19 degrees.
		GameObject yinfu = Instantiate (yinfuInstantiate);
		yinfu.GetComponent<tk2dSprite>().SetSprite(Random.Range(1, 5) + "0001");
		yinfu.transform.localEulerAngles = new Vector3(0, 0, Random.Range(-20, 20));
		// Parented before localPosition is set below, so the random position is relative to the
		// item.
		yinfu.transform.parent = item[currentItem - 1].transform;
		if (currentItem == 1)
		{
			// The bob starts only if g is idle, so repeat calls do not stack tweens; the relative
			// move of (0.5, 1) with two yoyo loops goes out and back, ending where it began.
			if (!DOTween.IsTweening (item [currentItem - 1].transform.Find ("g"))) {
				item [currentItem - 1].transform.Find ("g").transform.DOLocalMove (new Vector3 (0.5f, 1f, 0), 0.5f).SetRelative ().SetLoops (2, LoopType.Yoyo);
				item [currentItem - 1].transform.Find ("g").transform.DOLocalRotate (new Vector3 (0, 0, Random.Range (-15, -25)), 0.5f).SetLoops (2, LoopType.Yoyo);
			}
			// Each of t1..t3 is started only when not already playing, so a repeat call does not
			// restart its animation.
			if (!item [currentItem - 1].transform.Find ("t1").GetComponent<tk2dSpriteAnimator> ().Playing) { 
				item [currentItem - 1].transform.Find ("t1").GetComponent<tk2dSpriteAnimator> ().Play ();
			}
			if (!item [currentItem - 1].transform.Find ("t2").GetComponent<tk2dSpriteAnimator> ().Playing) { 
				item [currentItem - 1].transform.Find ("t2").GetComponent<tk2dSpriteAnimator> ().Play ();
			}
			if (!item [currentItem - 1].transform.Find ("t3").GetComponent<tk2dSpriteAnimator> ().Playing) { 
				item [currentItem - 1].transform.Find ("t3").GetComponent<tk2dSpriteAnimator> ().Play ();
			}
			yinfu.transform.localPosition = new Vector3 (Random.Range (-2f, 0.6f), Random.Range (-1.1f, .27f), 0);
		} else if (currentItem == 2)
		{
			if (!DOTween.IsTweening (item [currentItem - 1].transform.Find ("g"))) {
				item [currentItem - 1].transform.Find ("g").transform.DOLocalMove (new Vector3 (0.5f, 1f, 0), 0.5f).SetRelative ().SetLoops (2, LoopType.Yoyo);
				item [currentItem - 1].transform.Find ("g").transform.DOLocalRotate (new Vector3 (0, 0, Random.Range (-15, -25)), 0.5f).SetLoops (2, LoopType.Yoyo);
			}
			if (!item [currentItem - 1].transform.Find ("t1").GetComponent<tk2dSpriteAnimator> ().Playing) {
				item [currentItem - 1].transform.Find ("t1").GetComponent<tk2dSpriteAnimator> ().Play ();
			}
			if (!item [currentItem - 1].transform.Find ("t2").GetComponent<tk2dSpriteAnimator> ().Playing) {
				item [currentItem - 1].transform.Find ("t2").GetComponent<tk2dSpriteAnimator> ().Play ();
			}
			if (!item [currentItem - 1].transform.Find ("t3").GetComponent<tk2dSpriteAnimator> ().Playing) {
				item [currentItem - 1].transform.Find ("t3").GetComponent<tk2dSpriteAnimator> ().Play ();
			}
			yinfu.transform.localPosition = new Vector3(Random.Range(-2f, 0.6f), Random.Range(-1.1f, .27f), 0);
		}
		else if (currentItem == 3)
		{
			if (!DOTween.IsTweening (item [currentItem - 1].transform.Find ("g"))) {
				item [currentItem - 1].transform.Find ("g").transform.DOLocalMove (new Vector3 (0.5f, 1f, 0), 0.5f).SetRelative ().SetLoops (2, LoopType.Yoyo);
				item [currentItem - 1].transform.Find ("g").transform.DOLocalRotate (new Vector3 (0, 0, Random.Range (-15, -25)), 0.5f).SetLoops (2, LoopType.Yoyo);
			}
			if (!item [currentItem - 1].transform.Find ("t1").GetComponent<tk2dSpriteAnimator>().Playing) {
				item [currentItem - 1].transform.Find ("t1").GetComponent<tk2dSpriteAnimator>().Play ();
			}
			if (!item [currentItem - 1].transform.Find ("t2").GetComponent<tk2dSpriteAnimator>().Playing) {
				item [currentItem - 1].transform.Find ("t2").GetComponent<tk2dSpriteAnimator>().Play ();
			}
			if (!item [currentItem - 1].transform.Find ("t3").GetComponent<tk2dSpriteAnimator>().Playing) {
				item [currentItem - 1].transform.Find ("t3").GetComponent<tk2dSpriteAnimator>().Play ();
			}
			yinfu.transform.localPosition = new Vector3(Random.Range(-2f, 0.6f), Random.Range(-1.1f, .27f), 0);
		}
		// Speed-based, so the second value is units per second: a rise of 3 units at 2 units/s
		// lasts 1.5 s, after which the spawned object is destroyed.
		yinfu.transform.DOMoveY(Random.Range(2f, 4f), Random.Range(2f, 3f)).SetSpeedBased().SetRelative().OnComplete(() => {
			Destroy(yinfu);
		});
	}

	/// <summary>
	/// Any object still carrying SlicedSprite loses it and its Rigidbody2D; the body is made static
	/// first because Destroy only takes effect at the end of the frame, so the scatter push stops
	/// at once.
	/// </summary>
	private void onDownItem(tk2dUIItem item)
	{
		if (item.GetComponent<SlicedSprite>())
		{
			item.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
			Destroy(item.GetComponent<SlicedSprite>());
			Destroy(item.GetComponent<Rigidbody2D>());
		}

		item.gameObject.layer = LayerMask.NameToLayer("touch");
		// nếu đúng là parent
		if (item.gameObject.name.Equals("parent"))
		{
			// A group root: it and its children go to sorting order -10, above the -19 used at
			// rest, and lose their physics before the whole group is dragged.
			item.GetComponent<MeshRenderer>().sortingOrder = -10;
			for (int i = 1; i <= item.transform.childCount; i++)
			{
				item.transform.GetChild(i - 1).GetComponent<MeshRenderer>().sortingOrder = -10;
				item.transform.GetChild(i - 1).gameObject.layer = LayerMask.NameToLayer("touch");
				if (item.transform.GetChild(i - 1).GetComponent<SlicedSprite>())
				{
					item.transform.GetChild(i - 1).GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
					Destroy(item.transform.GetChild(i - 1).GetComponent<SlicedSprite>());
					Destroy(item.transform.GetChild(i - 1).GetComponent<Rigidbody2D>());
				}
			}
			item.GetComponent<tk2dUIDragItem>().uiItem = item;
			item.GetComponent<tk2dUIDragItem>().ButtonDown();
		}
		else if (item.gameObject.name.Equals("piece"))
		{
			item.GetComponent<tk2dUIDragItem>().uiItem = item;
			item.GetComponent<tk2dUIDragItem>().ButtonDown();
			item.GetComponent<MeshRenderer>().sortingOrder = -10;
		}
		// nếu là child, đổi lại parent
		else
		{
			// A grouped piece was pressed, so it becomes the group's new root and the drag moves
			// the whole group: it is detached to this panel, the old root is renamed child, the
			// old root's children move under it, and finally the old root itself does.
			Transform oldParent = item.transform.parent;
			oldParent.gameObject.name = "child";
			item.transform.parent = this.transform;
			item.GetComponent<MeshRenderer>().sortingOrder = -10;
			oldParent.GetComponent<MeshRenderer>().sortingOrder = -10;
			oldParent.transform.gameObject.layer = LayerMask.NameToLayer("touch");
			if (oldParent.GetComponent<SlicedSprite>())
			{
				oldParent.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
				Destroy(oldParent.GetComponent<SlicedSprite>());
				Destroy(oldParent.GetComponent<Rigidbody2D>());
			}
			// set lại parent của cha cũ
			if (oldParent.childCount > 0)
			{
				// Children are copied to a list first because reparenting removes them from
				// oldParent and would shift GetChild indices while looping.
				List<GameObject> listChild = new List<GameObject>();
				for (int i = 1; i <= oldParent.childCount; i++)
				{
					oldParent.GetChild(i - 1).GetComponent<MeshRenderer>().sortingOrder = -10;
					listChild.Add(oldParent.GetChild(i - 1).gameObject);
				}
				for (int i = 1; i <= listChild.Count; i++)
				{
					listChild[i - 1].transform.parent = item.transform;
					listChild[i - 1].gameObject.layer = LayerMask.NameToLayer("touch");
					if (listChild[i - 1].GetComponent<SlicedSprite>())
					{
						listChild[i - 1].GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
						Destroy(listChild[i - 1].GetComponent<SlicedSprite>());
						Destroy(listChild[i - 1].GetComponent<Rigidbody2D>());
					}
				}
				listChild.Clear();
				listChild = null;
			}
			// Done after the loop so the old root is not among the children moved above.
			oldParent.parent = item.transform;
			item.GetComponent<tk2dUIDragItem>().uiItem = item;
			item.GetComponent<tk2dUIDragItem>().ButtonDown();
			item.gameObject.name = "parent";
		}
	}

	/// <summary>
	/// Ends the drag, drops the group back to order -19, then looks for a top-level slice to join.
	/// </summary>
	private void onUpItem(tk2dUIItem item)
	{
		if (item.GetComponent<tk2dUIDragItem>())
		{
			item.GetComponent<tk2dUIDragItem>().ButtonRelease();
			item.GetComponent<MeshRenderer>().sortingOrder = -19;
			if (item.transform.childCount > 0)
			{
				for (int j = 1; j <= item.transform.childCount; j++)
				{
					item.transform.GetChild(j - 1).GetComponent<MeshRenderer>().sortingOrder = -19;
				}
			}
			Transform newParent = null;
			foreach (KeyValuePair<GameObject, bool> kvp in piece)
			{
				if (kvp.Key.Equals(item.gameObject))
				{
					continue;
				}
				// Slices named child sit inside a group; only roots and lone pieces can be
				// targets, which keeps groups one level deep.
				if (kvp.Key.name.Equals("child"))
				{
					continue;
				}
				// Vector2.Distance ignores z; the first slice within 0.5 units wins, and the break
				// stops the enumeration right after piece is written to.
				if (Vector2.Distance(item.gameObject.transform.position, kvp.Key.transform.position) <= 0.5f)
				{
					newParent = kvp.Key.transform;
					item.GetComponent<Collider2D>().enabled = false;
					item.transform.parent = kvp.Key.transform;
					piece[item.gameObject] = false;
					item.gameObject.name = "child";
					newParent.gameObject.name = "parent";
					if (newParent.GetComponent<SlicedSprite>())
					{
						newParent.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
						Destroy(newParent.GetComponent<SlicedSprite>());
						Destroy(newParent.GetComponent<Rigidbody2D>());
					}
					// Moves to the target's origin at 5 units per second, so from 0.4 units away
					// the snap takes 0.08 s. On completion the star shows at the target for 1 s,
					// the collider is re-enabled, and any children the released piece carried move
					// straight under the target so the group stays flat before onCheck counts it.
					item.transform.DOLocalMove(Vector3.zero, 5).SetSpeedBased().OnComplete(() => {
							AudioManagerScript.getInstance().playFind();
							GameObject star = Instantiate(starInstantiate);
							star.transform.position = kvp.Key.transform.position;
							Destroy(star, 1);
							item.GetComponent<Collider2D>().enabled = true;
							if (item.transform.childCount > 0)
							{
								List<GameObject> listChild = new List<GameObject>();
								for (int i = 1; i <= item.transform.childCount; i++)
								{
									listChild.Add(item.transform.GetChild(i - 1).gameObject);
								}
								for (int i = 1; i <= listChild.Count; i++)
								{
									listChild[i - 1].transform.parent = newParent;
								}
								listChild.Clear();
								listChild = null;
							}
							onCheck(newParent);
						});
					break;
				}
			}
		}
	}
	private void onCheck(Transform parent)
	{
		// A group is complete when its root holds every other slice: with 5 slices, 4 children.
		// The root then moves to the cached position of the current slot, the finished item is
		// shown, the assembled slices are hidden, and onPieceDone is sent to this panel's parent.
		if (parent.childCount == piece.Count - 1)
		{
			parent.transform.DOLocalMove(listPos[currentItem - 1], 5).SetSpeedBased().OnComplete(() => {
				item[currentItem - 1].SetActive(true);
				parent.gameObject.SetActive(false);
				isPiece = false;
				transform.parent.SendMessage("onPieceDone");
			});	
		}
	}
}
