/*
 * Runs a slice-and-reassemble puzzle. Start stores the local positions of children "s1".."sN",
 * with N = item.Length. open(n) hides every item, keeps only child "s"+n and destroys the others.
 * It then slices that child along lines given by its d children and turns the pieces into
 * draggable, gravity-free bodies pushed apart, all recorded in piece. Pressing a piece makes it
 * the root of its group for dragging. Releasing it within 0.5 units of another root snaps it on
 * and flattens the children into that root. When one root holds all other pieces, onCheck slides
 * it home, shows item n and sends "onPieceDone" to the parent transform.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class PanelItem2 : MonoBehaviour
{

    public GameObject yinfuInstantiate;
    public GameObject[] item;
    int currentItem;
    public GameObject starInstantiate;

    /// <summary>
    /// Keys are every slice piece from open; a value turns false once that piece is snapped onto
    /// another.
    /// </summary>
    Dictionary<GameObject,bool> piece = new Dictionary<GameObject, bool>();
    bool isPiece=true;
    /// <summary>
    /// Local resting positions of s1..sN, indexed by item number minus one; onCheck returns the
    /// assembled group here.
    /// </summary>
    List<Vector3> listPos = new List<Vector3>();

    void Start()
    {
     
        // Every child "s1" to "s"+item.Length must exist, or Find returns null and .gameObject
        // throws.
        for (int i = 1; i <= item.Length; i++)
        {
          
            GameObject go = transform.Find("s" + i).gameObject;
            listPos.Add(go.transform.localPosition);

        }
    }

    void Update()
    {
    }

    void open(int currentItem)
    {
        // Kept for onCheck, which uses it to pick the home position and the item to reveal.
        this.currentItem = currentItem;
        // All item objects are hidden here whatever the index; onCheck shows the chosen one again
        // when the puzzle is solved.
        for (int i = 1; i <= item.Length; i++)
        {
            if (i == currentItem)
            {

                stop(i);
                item[i - 1].SetActive(false);

            }
            else
            {

                stop(i);
                item[i - 1].SetActive(false);

            }
        }

        for (int j = 1; j <= item.Length; j++)
        {
            GameObject go = transform.Find("s" + j).gameObject;
            if (j == currentItem)
            {
                go.SetActive(true);

                List<cutLine> lineList = new List<cutLine>();
                int lineNum = 1;
                int count = 1;
                // Pairs d1–d2, d3–d4 and so on into cut lines, stopping at the first missing pair.
                // Example: children d1..d5 give two lines and d5 is left over.
                while (true)
                {

                    Transform d1 = go.transform.Find("d" + lineNum);
                    Transform d2 = go.transform.Find("d" +( lineNum + 1));
                    if (d1 != null && d2 != null)
                    {
                        cutLine cL = new cutLine();
                        cL.vStart = d1.position;
                        cL.vEnd = d2.position;
                        lineList.Add(cL);
                        lineNum += 2;
                    }else
                    {
                        break;
                    }
                    count++;
                }

                List<SpriteSlicer2DSliceInfo> sliceInfo = new List<SpriteSlicer2DSliceInfo>();
                for (int i = 1; i <= lineList.Count; i++)
                {
                    // Every line is cut, but only the last cut fills sliceInfo, so only the
                    // ChildObjects it reports become pieces.
                    if (i != lineList.Count)
                    {
                        SpriteSlicer2D.SliceAllSprites(lineList[i - 1].vStart, lineList[i - 1].vEnd);
                    }
                    else
                    {
                        SpriteSlicer2D.SliceAllSprites(lineList[i - 1].vStart, lineList[i - 1].vEnd, true, ref sliceInfo);
                    }
                }
                lineList.Clear();
                lineList = null;

                Debug.Log(sliceInfo.Count);

                if (sliceInfo.Count > 0)
                {
                    for (int k = 1; k <= sliceInfo.Count; k++)
                    {
                        for (int m = 1; m <= sliceInfo[k - 1].ChildObjects.Count; m++)
                        {
                            // Each piece is registered, made weightless with fixed rotation,
                            // renamed "piece", given press and release handlers plus a drag
                            // component, and moved to the "touch" layer. A repeated object would
                            // make Add throw.
                            piece.Add(sliceInfo[k - 1].ChildObjects[m - 1], true);

                            sliceInfo[k - 1].ChildObjects[m - 1].GetComponent<Rigidbody2D>().gravityScale = 0;
                            sliceInfo[k - 1].ChildObjects[m - 1].GetComponent<Rigidbody2D>().freezeRotation=true;
                            sliceInfo[k - 1].ChildObjects[m - 1].name = "piece";
                            tk2dUIItem ui = sliceInfo[k - 1].ChildObjects[m - 1].AddComponent<tk2dUIItem>();
                            ui.OnDownUIItem += onDownItem;
                            ui.OnReleaseUIItem += onUpItem;
                            sliceInfo[k - 1].ChildObjects[m - 1].AddComponent<tk2dUIDragItem>();
                            sliceInfo[k - 1].ChildObjects[m - 1].gameObject.layer = LayerMask.NameToLayer("touch");
                        }
                    }
                }
                sliceInfo.Clear();
                sliceInfo = null;


                float num = 360f /piece.Count;
                float sum = 0;
                int pieceNum = 0;

                // Numbers 1..pieceCount are drawn without repeats, so each piece is pushed toward
                // a different d child. This needs at least as many d children as pieces.
                List<int> listRandom = new List<int>();
                for (int i = 1; i <= piece.Count; i++)
                {
                    listRandom.Add(i);
                }

                foreach (GameObject item in piece.Keys)
                {
                    pieceNum++;
                    int rand = Random.Range(0, listRandom.Count);
                    Vector3 f = go.transform.Find("d" +listRandom[rand]).position - item.transform.position;
                    listRandom.RemoveAt(rand);
                    f = f.normalized;
                    f.z = 0;
                    sum += num;
                    // A force of 4 along the unit direction in the XY plane; rotation is frozen,
                    // so the off-centre application point cannot spin the piece.
                    item.GetComponent<Rigidbody2D>().AddForceAtPosition(f * 4, this.transform.position);
                }
                listRandom = null;
            }
            else
            {
                go.SetActive(false);
                Destroy(go);

            }
        }
    }

    void stop(int currentItem)
    {
        switch (currentItem)
        {
            case 1:
                break;
            case 2:

                break;
            case 3:

                break;
            default:
                break;
        }
    }

    void play(int currentItem)
    {
        // Floats a note over item currentItem. The parent is set before localPosition, so the
        // ranges are relative to that item; item numbers above 3 keep the spawn position.
        GameObject yinfu = Instantiate(yinfuInstantiate);
        yinfu.GetComponent<tk2dSprite>().SetSprite(Random.Range(1, 5) + "0001");
        yinfu.transform.localEulerAngles = new Vector3(0, 0, Random.Range(-20, 20));
        yinfu.transform.parent = item[currentItem-1].transform;
        if (currentItem == 1)
        {
            yinfu.transform.localPosition = new Vector3(Random.Range(-1f, 1f), Random.Range(0f, 1f), 0);
        }
        else if (currentItem == 2)
        {
            yinfu.transform.localPosition = new Vector3(Random.Range(-1f, 1f), Random.Range(-0.38f, 0.5f), 0);
        }
        else if (currentItem == 3)
        {
            yinfu.transform.localPosition = new Vector3(Random.Range(-1f, 1f), Random.Range(-0.5f, 0.2f), 0);
        }


        // Rises 2–4 units at 2–3 units per second, then the note is destroyed.
        yinfu.transform.DOLocalMoveY(Random.Range(2f, 4f), Random.Range(2f, 3f)).SetSpeedBased().SetRelative().OnComplete(() =>
            {
                Destroy(yinfu);




            });
    }

    /// <summary>
    /// The pressed piece leaves physics. Its body is made static first so it stops at once, since
    /// Destroy only takes effect at the end of the frame. The name then picks one of three cases:
    /// an existing group root, a loose piece, or a snapped "child".
    /// </summary>
    void onDownItem(tk2dUIItem item)
    {
        if (item.GetComponent<SlicedSprite>())
        {
            item.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            Destroy(item.GetComponent<SlicedSprite>());
            Destroy(item.GetComponent<Rigidbody2D>());
        }
    
       
        item.gameObject.layer = LayerMask.NameToLayer("touch");
        if (item.gameObject.name.Equals("parent"))
        {
            // Sorting order -10 draws dragged pieces above resting ones, which sit at -19.
            item.GetComponent<MeshRenderer>().sortingOrder = -10;

            // A root drags its whole group, so each child is raised and frozen too.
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
        else if (item.gameObject.name.Equals("piece"))//沒有child
        {
            item.GetComponent<tk2dUIDragItem>().uiItem = item;
            item.GetComponent<tk2dUIDragItem>().ButtonDown();
            item.GetComponent<MeshRenderer>().sortingOrder = -10;
        }
        else
        {
            // A pressed child becomes the new group root. Its old root is renamed "child" and the
            // pressed piece moves under the panel. The old root's remaining children are gathered
            // into a list first, because reparenting inside the index loop would shift childCount.
            // Then they move under the pressed piece, the old root follows, and the piece is
            // renamed "parent".
            Transform tsParent = item.transform.parent;
            tsParent.gameObject.name = "child";
            item.transform.parent = this.transform;

            item.GetComponent<MeshRenderer>().sortingOrder = -10;
            tsParent.GetComponent<MeshRenderer>().sortingOrder = -10;
            tsParent.gameObject.layer = LayerMask.NameToLayer("touch");

            if (tsParent.GetComponent<SlicedSprite>())
            {
                tsParent.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
                Destroy(tsParent.GetComponent<SlicedSprite>());
                Destroy(tsParent.GetComponent<Rigidbody2D>());
            }

            if (tsParent.childCount > 0)
            {
                List<GameObject> childList = new List<GameObject>();
                for (int i = 1; i <= tsParent.childCount; i++)
                {
                    tsParent.GetChild(i - 1).GetComponent<MeshRenderer>().sortingOrder = -10;
                    childList.Add(tsParent.GetChild(i - 1).gameObject);
                }

                for (int i = 1; i <= childList.Count; i++)
                {
                    childList[i - 1].transform.parent = item.transform;
                    childList[i - 1].gameObject.layer = LayerMask.NameToLayer("touch");
                    if (childList[i - 1].GetComponent<SlicedSprite>())
                    {
                        childList[i - 1].GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
                        Destroy(childList[i - 1].GetComponent<SlicedSprite>());
                        Destroy(childList[i - 1].GetComponent<Rigidbody2D>());
                    }
                }
                childList.Clear();
                childList = null;
            }
            tsParent.parent = item.transform;
            item.GetComponent<tk2dUIDragItem>().uiItem = item;
            item.GetComponent<tk2dUIDragItem>().ButtonDown();
            item.gameObject.name = "parent";
        }
    }

    void onUpItem(tk2dUIItem item)
    {
        if (item.GetComponent<tk2dUIDragItem>())
        {        
            item.GetComponent<tk2dUIDragItem>().ButtonRelease();
            // On release the piece and its children drop back to resting sort order -19.
            item.GetComponent<MeshRenderer>().sortingOrder = -19;
            if (item.transform.childCount>0)
            {
                for (int i = 1; i <= item.transform.childCount; i++)
                {
                    item.transform.GetChild(i - 1).GetComponent<MeshRenderer>().sortingOrder = -19;
                }
            }

			Transform newParent=null;
            // Looks for the first other piece not named "child" within 0.5 world units, measured
            // in XY only. Only that first match is used, because of the break.
            foreach(KeyValuePair<GameObject,bool> kvp in piece)
            {
                if (kvp.Key.Equals(item.gameObject))
                {
                    continue;
                }
                if (kvp.Key.name.Equals("child"))
                {
                    continue;
                }
				if (Vector2.Distance (item.gameObject.transform.position, kvp.Key.transform.position) <= 0.5f)
				{
					newParent = kvp.Key.transform;
                    // Its collider stays off while it slides, so it cannot be pressed mid-move. It
                    // becomes a child of the target, which is renamed "parent" and frozen like a
                    // pressed piece.
                    item.GetComponent<Collider2D>().enabled = false;
                    item.transform.parent=kvp.Key.transform;
                    piece[item.gameObject] = false;
                    item.gameObject.name = "child";
					newParent.gameObject.name = "parent";
					if (newParent.GetComponent<SlicedSprite>())
					{
						newParent.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
						Destroy(newParent.GetComponent<SlicedSprite>());
						Destroy(newParent.GetComponent<Rigidbody2D>());
					}
					// Slides to the target's origin at 5 units per second. Afterwards the sound
					// and a one-second star play, and the collider comes back on.
					item.transform.DOLocalMove(Vector3.zero,5).SetSpeedBased().OnComplete(() =>
                        {
                           
                            AudioManagerScript.getInstance().playFind();
                            GameObject star=Instantiate(starInstantiate);
                            star.transform.position=kvp.Key.transform.position;
                            Destroy(star,1);

                            item.GetComponent<Collider2D>().enabled=true;
                            // Any children the snapped piece carried are handed to newParent, so
                            // every group stays one level deep. They are collected first because
                            // reparenting changes childCount.
                            if (item.transform.childCount>0)
                            {
                                List<GameObject> childList=new List<GameObject>();
                                for (int i = 1; i <=item.transform.childCount; i++)
                                {								
                                    childList.Add(item.transform.GetChild(i-1).gameObject);
                                }

                                for (int i = 1; i <= childList.Count; i++)
                                {								
                                    childList[i-1].transform.parent=newParent;
                                }
                                childList.Clear();
                                childList=null;
                            }
						onCheck(newParent);
                        
                        });

                    break;
                }
            }
        }
    }

    void onCheck(Transform parent)
    {
		// Solved once one root directly holds every other piece. Example: with 5 pieces, it is
		// solved when the root has 4 children.
		if (parent.childCount == piece.Count - 1) 
		{
            // The group slides to listPos[currentItem-1] at 5 units per second. Then the finished
            // item appears, the pieces are hidden and the parent transform is told "onPieceDone".
            parent.transform.DOLocalMove(listPos[currentItem-1],5).SetSpeedBased().OnComplete(() =>
                {
                    item[currentItem-1].SetActive(true);
                    parent.gameObject.SetActive(false);
                    isPiece=false;
					transform.parent.SendMessage("onPieceDone");//父类Panel信息
                });

		}
    }


}
