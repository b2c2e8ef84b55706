/*
 * Turns one outline into a drag-together puzzle and shows the matching item once the puzzle is
 * rebuilt. open slices the chosen "s" outline along pairs of marker points, registers each slice
 * in piece and pushes the slices apart. onDownItem and onUpItem then drag pieces and snap a
 * dropped piece onto a loose piece or group root within 0.5 units, keeping every group one level
 * deep. Names carry the state: "piece" is loose, "parent" is a group root and "child" is a merged
 * piece. onCheck ends the puzzle when one root holds every other piece.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class PanelItem4 : MonoBehaviour {

	public GameObject yinfuInstantiate;

	public GameObject[] item;
	private int currentItem;

	public GameObject starInstantiate;

	//piece and isParent
	private Dictionary<GameObject,bool> piece = new Dictionary<GameObject, bool>();
	private bool isPiece = true;

	/// <summary>
	/// Local positions of s1..sN, taken in Start before open destroys the other outlines;
	/// listPos[n-1] is where onCheck returns finished puzzle n.
	/// </summary>
	private List<Vector3> listPos = new List<Vector3>();

	// Use this for initialization
	void Start () {
		for (int i = 1; i <= item.Length;i++)
		{
			GameObject obj = transform.Find("s"+i).gameObject;
			listPos.Add(obj.transform.localPosition);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void open(int currentItem)
	{
		this.currentItem = currentItem;

		// Every item is stopped and hidden whichever number is chosen; only onCheck shows the
		// finished item again.
		for (int i = 1; i <= item.Length;i++)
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

		for (int j = 1; j <= item.Length; j++)
		{
			GameObject obj = transform.Find("s"+j).gameObject;
			if (j == currentItem)
			{
				obj.SetActive(true);

				List<cutLine> list = new List<cutLine>();
				int ii = 1;

				int nn = 1;
				// Markers are read in pairs d1-d2, d3-d4 and so on, stopping at the first missing
				// one. So d1..d6 give three cuts, and an odd last marker is ignored.
				while (true)
				{
					Transform point1 = obj.transform.Find("d" + ii);
					Transform point2 = obj.transform.Find("d" + (ii + 1));
					if (point1 != null && point2 != null)
					{
						cutLine line = new cutLine();
						line.vStart = point1.position;
						line.vEnd = point2.position;
						list.Add(line);
						ii = ii + 2;
					}
					else
					{
						break;
					}

					nn++;
				}
					
				List<SpriteSlicer2DSliceInfo> sliceInfoList = new List<SpriteSlicer2DSliceInfo>();
				for (int i = 1; i <= list.Count; i++)
				{
					// Only the last cut passes sliceInfoList, so the pieces registered below are
					// the ChildObjects that cut reports; earlier cuts slice without collecting
					// results.
					if (i!=list.Count)
					{
						SpriteSlicer2D.SliceAllSprites(list[i-1].vStart, list[i-1].vEnd);
					}else
					{
						SpriteSlicer2D.SliceAllSprites(list[i-1].vStart, list[i-1].vEnd, true, ref sliceInfoList);
					}
				}
				list.Clear();
				list = null;
					
				Debug.Log(sliceInfoList.Count);
				if (sliceInfoList.Count>0)
				{
					for (int k = 1; k <= sliceInfoList.Count; k++)
					{
						for (int z = 1; z <= sliceInfoList[k-1].ChildObjects.Count; z++)
						{
							piece.Add(sliceInfoList[k-1].ChildObjects[z-1],true);

							// Zero gravity and frozen rotation keep the pieces from falling or
							// spinning while they are pushed apart.
							sliceInfoList[k-1].ChildObjects[z-1].GetComponent<Rigidbody2D>().gravityScale = 0;
							sliceInfoList[k-1].ChildObjects[z-1].GetComponent<Rigidbody2D>().freezeRotation = true;
							sliceInfoList[k-1].ChildObjects[z-1].name = "piece";

							// Each piece gets its own press and release handlers plus a drag
							// component, which onDownItem and onUpItem start and stop by hand.
							tk2dUIItem ui = sliceInfoList[k-1].ChildObjects[z-1].AddComponent<tk2dUIItem>();
							ui.OnDownUIItem += onDownItem;
							ui.OnReleaseUIItem += onUpItem;

							sliceInfoList[k-1].ChildObjects[z-1].AddComponent<tk2dUIDragItem>();

							sliceInfoList[k-1].ChildObjects[z-1].gameObject.layer = LayerMask.NameToLayer("touch");
						}
					}
				}
				sliceInfoList.Clear();
				sliceInfoList = null;

				//以结果的大小和位置为基础，给结果添加一些向外的推力以便方便查看结果，请不要刪除此段代码
				float onceAngle = 360f / piece.Count; //每次递增角度
				float angle = 0;

				int j_index = 0;

				// Indices 1..piece.Count are drawn without replacement below, so each piece aims
				// at a different marker. The outline therefore needs markers d1 up to d plus the
				// piece count; for example, 4 pieces need d1..d4.
				List<int> listIndex = new List<int>();
				for (int m = 1; m <= piece.Count;m++)
				{
					listIndex.Add(m);
				}

				foreach (var kvp in piece)
				{
					j_index ++ ;

					int index = UnityEngine.Random.Range(0,listIndex.Count);
					Vector3 vdir = obj.transform.Find("d"+listIndex[index]).position - kvp.Key.transform.position;
					listIndex.RemoveAt(index);

					vdir = vdir.normalized;
					vdir.z = 0;
					angle = angle + onceAngle;
					// A force of 4 along the unit direction toward the chosen marker, applied at
					// this panel's position rather than at the piece.
					kvp.Key.GetComponent<Rigidbody2D>().AddForceAtPosition(vdir * 4f, transform.position);
				}
				listIndex = null;
			}
			else
			{
				obj.SetActive(false);
				// Every outline but the chosen one is destroyed, and only listPos keeps their
				// positions.
				Destroy(obj);
			}
		}
	}

	private void stop(int currentItem)
	{
		if (currentItem == 1)
		{
			// DOKill(false) stops the tweens where they are without jumping to their end, then "g"
			// is set to its rest pose; numbers other than 1 to 3 change nothing.
			item[currentItem-1].transform.Find("g").transform.DOKill(false);
			item[currentItem-1].transform.Find("g").localPosition = new Vector3(-1.38f,-1,0);
			item[currentItem-1].transform.Find("g").localEulerAngles = new Vector3(0,0,75.47f);
		}
		else if (currentItem == 2)
		{
			item[currentItem-1].transform.Find("g").transform.DOKill(false);
			item[currentItem-1].transform.Find("g").localPosition = new Vector3(-1.38f,-1,0);
			item[currentItem-1].transform.Find("g").localEulerAngles = new Vector3(0,0,75.47f);
		}
		else if (currentItem == 3)
		{
			item[currentItem-1].transform.Find("g").transform.DOKill(false);
			item[currentItem-1].transform.Find("g").localPosition = new Vector3(-1.38f,-1,0);
			item[currentItem-1].transform.Find("g").localEulerAngles = new Vector3(0,0,75.47f);
		}
	}

	private void play(int currentItem)
	{

		GameObject yinfu = GameObject.Instantiate<GameObject>(yinfuInstantiate);
		yinfu.GetComponent<tk2dSprite>().SetSprite(UnityEngine.Random.Range(1,5)+"0001");
		yinfu.transform.localEulerAngles = new Vector3(0,0,UnityEngine.Random.Range(-20,20));
		yinfu.transform.parent = item[currentItem-1].transform;

		if (currentItem == 1)
		{
			// A new swing starts only when "g" has no running tween, so repeated calls do not
			// stack. Two Yoyo loops of 0.5 s take it out to 80 to 89 degrees and back in 1 s.
			if (!DOTween.IsTweening(item[currentItem - 1].transform.Find("g")))
			{
				item[currentItem-1].transform.Find("g").transform.DOLocalMove(new Vector3(-0.15f,-1.42f,0),0.5f).SetLoops(2,LoopType.Yoyo);
				item[currentItem-1].transform.Find("g").transform.DOLocalRotate(new Vector3(0,0,UnityEngine.Random.Range(80,90)),0.5f).SetLoops(2,LoopType.Yoyo);
			}

			if (!item[currentItem-1].transform.Find("t1").GetComponent<tk2dSpriteAnimator>().Playing)
			{
				item[currentItem-1].transform.Find("t1").GetComponent<tk2dSpriteAnimator>().Play();
			}

			if (!item[currentItem-1].transform.Find("t2").GetComponent<tk2dSpriteAnimator>().Playing)
			{
				item[currentItem-1].transform.Find("t2").GetComponent<tk2dSpriteAnimator>().Play();
			}

			// The note starts at a random local point with x from -2.0 to 0.6 and y from -1.1 to
			// 0.27.
			yinfu.transform.localPosition = new Vector3(UnityEngine.Random.Range(-2.0f,0.6f),UnityEngine.Random.Range(-1.1f,0.27f),0);
		}
		else if (currentItem == 2)
		{
			if (!DOTween.IsTweening(item[currentItem - 1].transform.Find("g")))
			{
				item[currentItem-1].transform.Find("g").transform.DOLocalMove(new Vector3(-0.15f,-1.42f,0),0.5f).SetLoops(2,LoopType.Yoyo);
				item[currentItem-1].transform.Find("g").transform.DOLocalRotate(new Vector3(0,0,UnityEngine.Random.Range(80,90)),0.5f).SetLoops(2,LoopType.Yoyo);
			}

			if (!item[currentItem-1].transform.Find("t1").GetComponent<tk2dSpriteAnimator>().Playing)
			{
				item[currentItem-1].transform.Find("t1").GetComponent<tk2dSpriteAnimator>().Play();
			}

			if (!item[currentItem-1].transform.Find("t2").GetComponent<tk2dSpriteAnimator>().Playing)
			{
				item[currentItem-1].transform.Find("t2").GetComponent<tk2dSpriteAnimator>().Play();
			}

			yinfu.transform.localPosition = new Vector3(UnityEngine.Random.Range(-2.0f,0.6f),UnityEngine.Random.Range(-1.1f,0.27f),0);
		}
		else if (currentItem == 3)
		{
			if (!DOTween.IsTweening(item[currentItem - 1].transform.Find("g")))
			{
				item[currentItem-1].transform.Find("g").transform.DOLocalMove(new Vector3(-0.15f,-1.42f,0),0.5f).SetLoops(2,LoopType.Yoyo);
				item[currentItem-1].transform.Find("g").transform.DOLocalRotate(new Vector3(0,0,UnityEngine.Random.Range(80,90)),0.5f).SetLoops(2,LoopType.Yoyo);
			}

			if (!item[currentItem-1].transform.Find("t1").GetComponent<tk2dSpriteAnimator>().Playing)
			{
				item[currentItem-1].transform.Find("t1").GetComponent<tk2dSpriteAnimator>().Play();
			}

			if (!item[currentItem-1].transform.Find("t2").GetComponent<tk2dSpriteAnimator>().Playing)
			{
				item[currentItem-1].transform.Find("t2").GetComponent<tk2dSpriteAnimator>().Play();
			}

			yinfu.transform.localPosition = new Vector3(UnityEngine.Random.Range(-2.0f,0.6f),UnityEngine.Random.Range(-1.1f,0.27f),0);
		}

		yinfu.transform.DOMoveY(UnityEngine.Random.Range(2.0f,4.0f),UnityEngine.Random.Range(2.0f,3.0f)).SetSpeedBased().SetRelative().OnComplete(()=>
		{
			Destroy(yinfu);
		});
	}

	private void onDownItem(tk2dUIItem item)
	{
		// A grabbed slice that still has physics gets a static body, then loses SlicedSprite and
		// Rigidbody2D, so the push force no longer moves it while dragged.
		if (item.GetComponent<SlicedSprite>())
		{
			item.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
			Destroy(item.GetComponent<SlicedSprite>());
			Destroy(item.GetComponent<Rigidbody2D>());
		}

		item.gameObject.layer = LayerMask.NameToLayer("touch");

		// A "parent" picks up its whole group. It and its children are drawn at -10, in front of
		// the -19 set on release, and the children lose their physics too.
		if (item.gameObject.name.Equals("parent"))
		{
			item.GetComponent<MeshRenderer>().sortingOrder = -10;
			for (int i = 1; i <= item.transform.childCount;i++)
			{
				item.transform.GetChild(i-1).GetComponent<MeshRenderer>().sortingOrder = -10;
				item.transform.GetChild(i-1).gameObject.layer = LayerMask.NameToLayer("touch");

				if (item.transform.GetChild(i-1).GetComponent<SlicedSprite>())
				{
					item.transform.GetChild(i-1).GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
					Destroy(item.transform.GetChild(i-1).GetComponent<SlicedSprite>());
					Destroy(item.transform.GetChild(i-1).GetComponent<Rigidbody2D>());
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
		else
		{
			// Any other name means a merged "child" was grabbed. It becomes the new root: it
			// detaches to this panel, takes its old root's remaining children, then takes the old
			// root itself. For example, root R with children A and B becomes A holding B and R
			// when A is grabbed.
			Transform newChildTran = item.transform.parent;
			newChildTran.gameObject.name = "child";

			item.transform.parent = transform;

			item.GetComponent<MeshRenderer>().sortingOrder = -10;
			newChildTran.GetComponent<MeshRenderer>().sortingOrder = -10;
			newChildTran.gameObject.layer = LayerMask.NameToLayer("touch");

			if (newChildTran.GetComponent<SlicedSprite>())
			{
				newChildTran.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
				Destroy(newChildTran.GetComponent<SlicedSprite>());
				Destroy(newChildTran.GetComponent<Rigidbody2D>());
			}

			if (newChildTran.childCount>0)
			{
				// The children are copied to a list first because reparenting them while indexing
				// GetChild would shift the indices.
				List<GameObject> listChilds = new List<GameObject>();

				for (int i = 1; i <=newChildTran.childCount;i++)
				{
					newChildTran.GetChild(i-1).GetComponent<MeshRenderer>().sortingOrder = -10;
					listChilds.Add(newChildTran.GetChild(i-1).gameObject);
				}

				for (int i = 1; i <= listChilds.Count; i++)
				{
					listChilds[i-1].transform.parent = item.transform;
					listChilds[i-1].gameObject.layer = LayerMask.NameToLayer("touch");

					if (listChilds[i-1].GetComponent<SlicedSprite>())
					{
						listChilds[i-1].GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
						Destroy (listChilds[i-1].GetComponent<SlicedSprite>());
						Destroy (listChilds[i-1].GetComponent<Rigidbody2D>());
					}
				}
				listChilds.Clear();
				listChilds = null;
			}
			newChildTran.parent = item.transform;

			item.GetComponent<tk2dUIDragItem>().uiItem = item;
			item.GetComponent<tk2dUIDragItem>().ButtonDown();

			item.gameObject.name = "parent";
		}
	}

	private void onUpItem(tk2dUIItem item)
	{
		if (item.GetComponent<tk2dUIDragItem>())
		{
			item.GetComponent<tk2dUIDragItem>().ButtonRelease();

			// Release puts the object and its direct children back at sorting order -19.
			item.GetComponent<MeshRenderer>().sortingOrder = -19;

			if (item.transform.childCount>0)
			{
				for (int i = 1; i <=item.transform.childCount;i++)
				{
					item.transform.GetChild(i-1).GetComponent<MeshRenderer>().sortingOrder = -19;
				}
			}

			Transform newParent = null;
			// The target is the first other entry not named "child" within 0.5 world units, that
			// is, a loose piece or a group root.
			foreach (var kvp in piece)
			{
				if (kvp.Key.Equals(item.gameObject))
				{
					continue;
				}

				if (kvp.Key.name.Equals("child"))
				{
					continue;
				}

				if (Vector2.Distance(item.gameObject.transform.position,kvp.Key.transform.position)<=0.5f)
				{
					newParent = kvp.Key.transform;
					// The collider stays off while the piece slides, so it cannot be grabbed
					// mid-move; the slide's callback turns it back on.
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

					// Slides the dropped piece onto the target's origin at 5 units per second.
					item.transform.DOLocalMove(Vector3.zero,5.0f).SetSpeedBased().OnComplete(()=>
					{
						AudioManagerScript.getInstance().playFind();

						GameObject obj = GameObject.Instantiate<GameObject>(starInstantiate);
						obj.transform.position = kvp.Key.transform.position;
						Destroy(obj,1);

						item.GetComponent<Collider2D>().enabled = true;

						// The dropped piece's own children move up to the target, so a group
						// dropped on another becomes one flat group and onCheck can count direct
						// children.
						if (item.transform.childCount>0)
						{
							List<GameObject> listChilds = new List<GameObject>();
							for (int i = 1; i <= item.transform.childCount;i++)
							{
								listChilds.Add(item.transform.GetChild(i-1).gameObject);
							}

							for (int i = 1; i <=listChilds.Count;i++)
							{
								listChilds[i-1].transform.parent = newParent;
							}
							listChilds.Clear();
							listChilds = null;
						}

						onCheck(newParent);
					});
					// Only one snap happens per release, and the loop ends right after piece was
					// written, so the enumerator is not advanced after the change.
					break;
				}
			}


		}
	}
		
	private void onCheck(Transform parent)
	{
		
		// The puzzle is done when the root's direct children are all the other pieces; with 6
		// pieces, that is 5 children. The flattening in onDownItem and onUpItem is what lets this
		// count reach the total.
		if (parent.childCount == piece.Count-1)
		{
			// Moves the finished group to the current item's recorded spot at 5 units per second.
			// It then shows the item, hides the group and sends onPieceDone to this object's
			// parent, which must exist.
			parent.transform.DOLocalMove(listPos[currentItem-1],5.0f).SetSpeedBased().OnComplete(()=>
			{
				item[currentItem-1].SetActive(true);
				parent.gameObject.SetActive(false);
				isPiece = false;
				transform.parent.SendMessage("onPieceDone");
			});

		}
	}
}
