/*
 * Turns a picture into a drag-and-join puzzle. open shows the chosen s child and cuts its sprite
 * along lines given by pairs of d markers. Each fragment from the final cut becomes a draggable
 * piece pushed in a random direction, and the other s children are destroyed. Pressing a piece
 * makes it the root of its group, and releasing it snaps it onto the first other root within 0.5
 * units, merging both groups under that root. onCheck finishes once one root holds every other
 * piece. The piece dictionary and the names "piece", "parent" and "child" are the shared state
 * that tracks grouping.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class PanelItem7 : MonoBehaviour
{
    public GameObject yinfuInstantiate;
    public GameObject[] item;
    private int currentItem;
    public GameObject starInstantiate;
    /// <summary>
    /// Every fragment made by open, keyed by object; the value is set false once the fragment is
    /// attached to another, but it is not read.
    /// </summary>
    private Dictionary<GameObject,bool> piece=new Dictionary<GameObject,bool>();
    private bool isPiece = true;
    /// <summary>
    /// Home local positions of s1..sN, where s_i is at index i-1, recorded in Start so onCheck can
    /// move a finished puzzle back.
    /// </summary>
    private List<Vector3> listPos = new List<Vector3>();
    // Use this for initialization
    void Start()
    {
        // Requires children named s1 to sN for N = item.Length; if one is missing, Find returns
        // null and this line throws.
        for(int i=1;i<=item.Length;i++){
            GameObject game = transform.Find("s" + i).gameObject;
            listPos.Add(game.transform.localPosition);
        }

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Expects currentItem from 1 to item.Length. Every item object is hidden first; the matching
    /// one is shown again only when onCheck completes.
    /// </summary>
    void open(int currentItem)
    {
        this.currentItem = currentItem;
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

        for (int i = 1; i <= item.Length; i++)
        {
            GameObject game = transform.Find("s" + i).gameObject;
            if (i == currentItem)
            {
                game.SetActive(true);
                List<cutLine> list=new List<cutLine>();

                int index = 1;
                int count = 1;

                // Markers are read in pairs: d1-d2 is the first cut line, d3-d4 the second, and so
                // on until a pair is incomplete. Five markers give two lines, and d5 is ignored.
                do
                {
                    Transform tran = game.transform.Find("d" + index);
                    Transform tran2 = game.transform.Find("d" + (index + 1));

                    if (tran != null && tran2 != null)
                    {
                        cutLine cutLine=new cutLine();
                        cutLine.vStart=tran.position;
                        cutLine.vEnd=tran2.position;
                        list.Add(cutLine);
                        index += 2;
                    }
                    else
                    {
                        break;
                    }

                    count += 1;
                } while(true);

                List<SpriteSlicer2DSliceInfo> hitList = new List<SpriteSlicer2DSliceInfo>();
                // Only the last slice passes hitList, so only the fragments that final cut returns
                // become pieces.
                for (int k = 1; k <= list.Count; k++)
                {
                    if (k != list.Count)
                    {
                        SpriteSlicer2D.SliceAllSprites(list[k - 1].vStart, list[k - 1].vEnd);
                    }
                    else
                    {
                        SpriteSlicer2D.SliceAllSprites(list[k - 1].vStart, list[k - 1].vEnd, true, ref hitList);
                    }
                }
                list.Clear();
                list = null;
                Debug.Log(hitList.Count);
                if (hitList.Count > 0)
                {
                    for (int j = 1; j <= hitList.Count; j++)
                    {
                    
                        for (int y = 1; y <= hitList[j - 1].ChildObjects.Count; y++)
                        {
                            // Each fragment has gravity off and rotation frozen so it only drifts.
                            // It is named "piece" for onDownItem and gets tk2d press, release and
                            // drag components on the touch layer.
                            piece.Add(hitList[j - 1].ChildObjects[y - 1],true);
                            hitList[j - 1].ChildObjects[y - 1].GetComponent<Rigidbody2D>().gravityScale = 0;
                            hitList[j - 1].ChildObjects[y - 1].GetComponent<Rigidbody2D>().freezeRotation = true;
                            hitList[j - 1].ChildObjects[y - 1].name = "piece";
                            tk2dUIItem tk2dui = hitList[j - 1].ChildObjects[y - 1].AddComponent<tk2dUIItem>();
                            tk2dui.OnDownUIItem += onDownItem;
                            tk2dui.OnReleaseUIItem += onUpItem;
                            hitList[j - 1].ChildObjects[y - 1].AddComponent<tk2dUIDragItem>();
                            hitList[j - 1].ChildObjects[y - 1].gameObject.layer = LayerMask.NameToLayer("touch");
                        }        
                    }
                }
                hitList.Clear();
                hitList = null;
                float degree = 360f / piece.Count;
                float total = 0f;
                int currentIndex = 0;
                List<int> list2=new List<int>();

                // list2 holds marker numbers 1..piece.Count, and each piece draws one without
                // replacement. With 4 pieces, d1 to d4 are each used once, so at least as many d
                // markers as pieces must exist or Find returns null.
                for (int n = 1; n <= piece.Count; n++)
                {
                    list2.Add(n);
                }

                foreach(GameObject game1 in piece.Keys){
                    currentIndex+=1;
                    int random2=Random.Range(0,list2.Count);
                    Vector3 dir = game.transform.Find("d" + list2[random2]).position - game1.transform.position;
                    list2.RemoveAt(random2);
                    dir = dir.normalized;
                    dir.z = 0;
                    total += degree;
                    // Force of 4 along the unit direction, applied at this object's position
                    // rather than at the piece.
                    game1.GetComponent<Rigidbody2D>().AddForceAtPosition(dir * 4, this.transform.position);
                }

                list2 = null;
            }
            else
            {
                // Pictures other than the chosen one are hidden and destroyed.
                game.SetActive(false);
                Destroy(game);
            }
        }
    }

    void stop(int currentItem)
    {
        if (currentItem == 1)
        {
        }
        else if (currentItem == 2)
        {
            
        }
        else if (currentItem == 3)
        {
        }
    }

    /// <summary>
    /// Spawns a note under item[currentItem - 1], placed at a random local point in the same box
    /// for items 1 to 3; other values leave it where it was spawned. It floats up 2 to 4 units at 2
    /// to 3 units per second and is then destroyed.
    /// </summary>
    void play(int currentItem)
    {
         GameObject yinfu=UnityEngine.Object.Instantiate(yinfuInstantiate);
         yinfu.GetComponent<tk2dSprite>().SetSprite(Random.Range(1, 5) + "0001");
         yinfu.transform.localEulerAngles = new Vector3(0, 0, Random.Range(-20, 20));
         yinfu.transform.parent = item[currentItem - 1].transform;
         if (currentItem == 1)
         {
             yinfu.transform.localPosition = new Vector3(Random.Range(-2f,1.6f), Random.Range(-1.1f,0.27f), 0);
         }
         else if (currentItem == 2)
         {
             yinfu.transform.localPosition =new Vector3(Random.Range(-2f,1.6f), Random.Range(-1.1f,0.27f), 0);
         }
         else if (currentItem == 3)
         {
             yinfu.transform.localPosition = new Vector3(Random.Range(-2f,1.6f), Random.Range(-1.1f,0.27f), 0);
         }

         yinfu.transform.DOMoveY(Random.Range(2f, 4f), Random.Range(2f, 3f)).SetSpeedBased().SetRelative().OnComplete(() =>
         {
             Destroy(yinfu);
         });
    }

    void onDownItem(tk2dUIItem item)
    {
        // Removing SlicedSprite and Rigidbody2D ends the drift started in open; the body is made
        // static first because Destroy only takes effect at the end of the frame.
        if (item.GetComponent<SlicedSprite>())
        {
            item.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            Destroy(item.GetComponent<SlicedSprite>());
            Destroy(item.GetComponent<Rigidbody2D>());
        }

          
        item.gameObject.layer = LayerMask.NameToLayer("touch");
        // "parent" is a group root. It and its children are raised to sortingOrder -10, which
        // onUpItem drops back to -19, and they lose physics before the drag starts.
        if (item.gameObject.name.Equals("parent"))
        {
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
        else
        {
            // Otherwise the pressed object is a "child" inside a group, so the group is re-rooted
            // at it. For root A with children B and C, pressing B moves B under this object, then
            // C and finally A under B, and B is renamed "parent".
            Transform parent = item.transform.parent;
            parent.gameObject.name = "child";

            item.transform.parent = this.transform;

            item.GetComponent<MeshRenderer>().sortingOrder = -10;
            parent.GetComponent<MeshRenderer>().sortingOrder = -10;

            parent.gameObject.layer = LayerMask.NameToLayer("touch");
            if (parent.GetComponent<SlicedSprite>())
            {
                parent.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
                Destroy(parent.GetComponent<SlicedSprite>());
                Destroy(parent.GetComponent<Rigidbody2D>());
            }

            if (parent.childCount > 0)
            {
                // Children are copied to a list first, because reparenting removes them from
                // parent and would shift the GetChild indexes mid-loop.
                List<GameObject> child = new List<GameObject>();
                for (int i = 1; i <= parent.childCount; i++)
                {
                    parent.GetChild(i - 1).GetComponent<MeshRenderer>().sortingOrder = -10;
                    child.Add(parent.GetChild(i - 1).gameObject);
                }

                for (int j = 1; j <= child.Count; j++)
                {
                    child[j - 1].transform.parent = item.transform;
                    child[j - 1].gameObject.layer = LayerMask.NameToLayer("touch");
                    if (child[j - 1].GetComponent<SlicedSprite>())
                    {
                        child[j - 1].GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
                        Destroy(child[j - 1].GetComponent<SlicedSprite>());
                        Destroy(child[j - 1].GetComponent<Rigidbody2D>());
                    }
                }

                child.Clear();
                child = null;
            }

            parent.parent = item.transform;

            item.GetComponent<tk2dUIDragItem>().uiItem = item;
            item.GetComponent<tk2dUIDragItem>().ButtonDown();

            item.gameObject.name = "parent";
        }
            
    }


    /// <summary>
    /// Releasing snaps the dragged root onto the first other piece not named "child" whose position
    /// is within 0.5 units, checked in dictionary order. If none is that close, the group stays
    /// where it was dropped.
    /// </summary>
    void onUpItem(tk2dUIItem item)
    {
        if (item.GetComponent<tk2dUIDragItem>())
        {
            item.GetComponent<tk2dUIDragItem>().ButtonRelease();
            // -19 puts released pieces back behind anything being dragged at -10.
            item.GetComponent<MeshRenderer>().sortingOrder = -19;
            if (item.transform.childCount > 0)
            {
                for (int i = 1; i <= item.transform.childCount; i++)
                {
                    item.transform.GetChild(i - 1).GetComponent<MeshRenderer>().sortingOrder = -19;
                }
            }

            Transform newParent = null;

            foreach (KeyValuePair<GameObject, bool> kvp in piece)
            {
                if(kvp.Key.Equals(item.gameObject)){
                    continue;
                }

                if (kvp.Key.name.Equals("child"))
                {
                    continue;
                }

                float distance=Vector2.Distance(item.gameObject.transform.position,kvp.Key.transform.position);

                if (distance <= 0.5f)
                {
                    newParent = kvp.Key.transform;
                    // The collider stays off while the item slides into place, so presses cannot
                    // hit it mid-move.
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

                    // The item moves to the target's centre at 5 units per second. On arrival its
                    // own children move up to newParent, so groups stay one level deep: a dragged
                    // root with 2 children joining a root that has 1 leaves that root with 4.
                    item.transform.DOLocalMove(Vector3.zero, 5).SetSpeedBased().OnComplete(() =>
                    {
                        AudioManagerScript.getInstance().playFind();
                        GameObject star=Instantiate(starInstantiate);
                        star.transform.position = kvp.Key.transform.position;
                        Destroy(star, 1);
                        item.GetComponent<Collider2D>().enabled = true;
                        if (item.transform.childCount > 0)
                        {
                            List<GameObject> child = new List<GameObject>();
                            for (int i = 1; i <= item.transform.childCount; i++)
                            {
                                child.Add(item.transform.GetChild(i - 1).gameObject);
                            }

                            for (int i = 1; i <= child.Count; i++)
                            {
                                child[i - 1].transform.parent = newParent;
                            }
                            child.Clear();
                            child = null;
                        }
                        // Runs only after the merge tween, so the child count it reads already
                        // includes the moved pieces.
                        onCheck(newParent);
                    });
                    // Stop at the first match so one drop joins only one group.
                    break;
                }
            }
        }
    }

    private void onCheck(Transform parent)
    {
        // Complete when one root directly holds every other piece, for example 6 pieces and 5
        // children. The root then slides to its s position at speed 5, the matching item replaces
        // the pieces, and onPieceDone is sent to this object's parent.
        if (parent.childCount == piece.Count - 1)
        {
            parent.transform.DOLocalMove(listPos[currentItem - 1], 5).SetSpeedBased().OnComplete(() =>
            {
                item[currentItem - 1].SetActive(true);
                parent.gameObject.SetActive(false);
                isPiece = false;
                transform.parent.SendMessage("onPieceDone");
            });
        }
    }
}
