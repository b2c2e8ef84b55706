/*
 * Runs a slice-and-reassemble puzzle. open(n) keeps only holder "s"+n, cuts its sprites along
 * lines given by pairs of "d" markers, turns each slice into a draggable "piece" and pushes the
 * slices apart. Pressing a slice stops its physics and drags it along with its group. Releasing it
 * within 0.5 units of another slice attaches it there, and that slice becomes the group root. When
 * one root holds every other slice, the group slides to the holder's recorded position, the
 * finished item is shown and the parent object receives "onPieceDone".
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
public class PanelItem6 : MonoBehaviour {

        public GameObject yinfuInstantiate;
        /// <summary>
        /// Finished pictures; item[k-1] pairs with holder child "s"+k.
        /// </summary>
        public GameObject[] item;
        /// <summary>
        /// 1-based number of the open puzzle, 0 until open runs; onCheck uses it to index listPos
        /// and item.
        /// </summary>
        private int currentItem = 0;

        public GameObject starInstantiate;

        /// <summary>
        /// Every slice made by open, stored with true; onUpItem sets a slice's entry to false once
        /// it is attached under another.
        /// </summary>
        private Dictionary<GameObject,bool> piece = new Dictionary<GameObject, bool>();

        private bool isPiece = true;

        /// <summary>
        /// Local positions of holders "s1".."sN", recorded before open destroys the unused holders,
        /// so onCheck can still return the assembled group there.
        /// </summary>
        private List<Vector3> listPos = new List<Vector3>();
	// Use this for initialization
	void Start () {
        
            for (int i = 1; i <= item.Length; i++)
            {
                GameObject part1 = transform.Find("s" + i).gameObject;
                listPos.Add(part1.transform.localPosition);
            }

	}
	
	// Update is called once per frame
	void Update () {
        
	}

    /// <summary>
    /// Hides every finished item, sets up holder currentItem, and destroys the other holders.
    /// </summary>
    private void open(int currentItem) {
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
             GameObject part1 = transform.Find("s" + i).gameObject;
             if (i == currentItem)
             {
                 part1.SetActive(true);
                 List<cutLine> listLine = new List<cutLine>(); ;
                 int index = 1;
                 int num = 1;
                 // Markers pair up as cuts: d1–d2, d3–d4 and so on. The loop stops at the first
                 // pair with a missing end, so five markers give two cuts and d5 is ignored.
                 while (true)
                 {
                     Transform part2 = part1.transform.Find("d" + index);
                     Transform part3 = part1.transform.Find("d" + (index+1));
                     if (part2!=null&&part3!=null)
                     {

                         cutLine line = new cutLine();
                        line.vStart = part2.position;
                        line.vEnd = part3.position;
                         listLine.Add(line);
                         index += 2;
                     }
                     else
                     {
                         break;
                     }
                        
                     num++;
                 }

                 List<SpriteSlicer2DSliceInfo> ss = new List<SpriteSlicer2DSliceInfo>();
                 for (int i1 = 1; i1 <= listLine.Count; i1++)
                 {
                     // Every cut slices all sprites, but only the last cut is passed ss, so ss
                     // receives that final cut's slice results.
                     if ((i1 != listLine.Count))
                     {
                         SpriteSlicer2D.SliceAllSprites(listLine[i1-1].vStart, listLine[i1-1].vEnd);
                     }
                     else
                     {
                         SpriteSlicer2D.SliceAllSprites(listLine[i1 - 1].vStart, listLine[i1 - 1].vEnd, true,ref ss);
                     }
                 }
                 listLine.Clear();
                 listLine = null;
                 Debug.Log(ss.Count);
                 if (ss.Count>0)
                 {
                     for (int i2 = 1; i2 <= ss.Count; i2++)
                     {
                         for (int i3 = 1; i3 <= ss[i2-1].ChildObjects.Count; i3++)
                         {
                           // Each slice gets no gravity and frozen rotation, so it moves only when
                           // pushed. It is named "piece" and given press/release hooks and a drag
                           // component on the "touch" layer.
                           piece.Add(ss[i2-1].ChildObjects[i3-1],true);
                           ss[i2 - 1].ChildObjects[i3 - 1].GetComponent<Rigidbody2D>().gravityScale = 0;
                           ss[i2 - 1].ChildObjects[i3 - 1].GetComponent<Rigidbody2D>().freezeRotation = true;
                           ss[i2 - 1].ChildObjects[i3 - 1].name = "piece";
                           tk2dUIItem p = ss[i2 - 1].ChildObjects[i3 - 1].AddComponent<tk2dUIItem>();
                           p.OnDownUIItem += onDownItem;
                           p.OnReleaseUIItem += onUpItem;
                           ss[i2 - 1].ChildObjects[i3 - 1].AddComponent<tk2dUIDragItem>();
                           ss[i2 - 1].ChildObjects[i3 - 1].gameObject.layer = LayerMask.NameToLayer("touch");
                         }
                     }
                 }
                 ss.Clear();
                 ss = null;
                 float yRot1 =360f / piece.Count;
                 float yRot = 0;
                 int count = 0;
                 // al holds marker numbers 1..piece.Count, each drawn once at random, so every
                 // slice is pushed toward a different marker. The holder therefore needs at least
                 // that many "d" children; for example, 4 slices draw d1–d4 in shuffled order.
                 List<int> al = new List<int>();
                 for (int i4 = 1; i4 <=piece.Count; i4++)
                 {
                     al.Add(i4);
                 }
                 foreach (GameObject go in piece.Keys)
                 {
                     count++;
                     int rand1 = Random.Range(0, al.Count);
                     
                     Vector3 dir = part1.transform.Find("d" + al[rand1]).position- go.transform.position;
                     al.RemoveAt(rand1);
                     dir = dir.normalized;
                     dir.z = 0;
                     yRot += yRot1;
                     // The direction is normalized with z cleared, so each push has strength 4
                     // whatever the distance.
                     go.GetComponent<Rigidbody2D>().AddForceAtPosition(dir * 4, transform.position);
                 }
                 al = null;


             }
             else
             {
                 part1.SetActive(false);
                 Destroy(part1);
             }
        
        }
    
    }



    private void stop(int currentItem) { 
      if(currentItem==1){
        
      }else if(currentItem==2){
      }else if(currentItem==3){}

        
    
    }



    /// <summary>
    /// Spawns a note under item[currentItem-1]. For items 1–3 it is placed at a random local point
    /// with x from −2 to 1.6 and y from −1.1 to 0.27. It rises 2–4 units at 2–3 units per second,
    /// then is destroyed.
    /// </summary>
    private void play(int currentItem) { 
      GameObject yinfu = Instantiate(yinfuInstantiate);
      yinfu.GetComponent<tk2dSprite>().SetSprite(Random.Range(1, 5) + "0001");
      yinfu.transform.localEulerAngles = new Vector3(0, 0, Random.Range(-20, 20));
       yinfu.transform.parent = item[currentItem - 1].transform;
       if (currentItem == 1)
       {
           yinfu.transform.localPosition = new Vector3(Random.Range(-2.0f, 1.6f), Random.Range(-01.1f, 0.27f), 0);

       }
       else if (currentItem == 2)
       {
           yinfu.transform.localPosition = new Vector3(Random.Range(-2.0f, 1.6f), Random.Range(-01.1f, 0.27f), 0);

       }
       else if (currentItem == 3)
       {
           yinfu.transform.localPosition = new Vector3(Random.Range(-2.0f, 1.6f), Random.Range(-01.1f, 0.27f), 0);

       }
       yinfu.transform.DOMoveY(Random.Range(2f, 4f), Random.Range(2.0f, 3.0f)).SetSpeedBased(true).SetRelative(true).OnComplete(()=>{
            Destroy(yinfu);
       });
    }




    /// <summary>
    /// Pressing removes the slice's physics so it follows the drag. Sorting order −10 draws it
    /// above resting slices at −19. The path depends on the name: "parent" drags a whole group,
    /// "piece" drags a loose slice, and anything else is a slice inside a group.
    /// </summary>
    void onDownItem(tk2dUIItem item) { 
      if(item.GetComponent<SlicedSprite>()){
        item.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
        Destroy(item.GetComponent<SlicedSprite>());
        Destroy(item.GetComponent<Rigidbody2D>());
      
      }
        item.gameObject.layer = LayerMask.NameToLayer("touch");
      if(item.gameObject.name.Equals("parent")){
       
        item.GetComponent<MeshRenderer>().sortingOrder=-10;
        for(int i=1;i<=item.transform.childCount;i++){
        item.transform.GetChild(i-1).GetComponent<MeshRenderer>().sortingOrder=-10;
        item.transform.GetChild(i - 1).gameObject.layer = LayerMask.NameToLayer("touch");
         if (    item.transform.GetChild(i-1).GetComponent<SlicedSprite>()){
             item.transform.GetChild(i - 1).GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
             Destroy(item.transform.GetChild(i - 1).GetComponent<SlicedSprite>());
             Destroy(item.transform.GetChild(i - 1).GetComponent<Rigidbody2D>());
          
          
         }
        
        }
        item.GetComponent<tk2dUIDragItem>().uiItem=item;
        item.GetComponent<tk2dUIDragItem>().ButtonDown();
      }else if(item.gameObject.name.Equals("piece")){
        item.GetComponent<tk2dUIDragItem>().uiItem=item;
        item.GetComponent<tk2dUIDragItem>().ButtonDown();
        item.GetComponent<MeshRenderer>().sortingOrder=-10;
      }else
      {
        // Pressed a "child", so the group is rebuilt under the pressed slice. The slice moves to
        // this panel, then the old root's children and finally the old root itself become its
        // children, and it is renamed "parent". Dragging then moves the whole group from the
        // touched slice.
        Transform parent = item.transform.parent;
        parent.gameObject.name = "child";
          item.transform.parent = transform;  
        item.GetComponent<MeshRenderer>().sortingOrder=-10;
        parent.GetComponent<MeshRenderer>().sortingOrder=-10;
        parent.gameObject.layer = LayerMask.NameToLayer("touch");
        if (parent.GetComponent<SlicedSprite>())
        {
            parent.GetComponent<Rigidbody2D>().bodyType =RigidbodyType2D.Static;
            Destroy(parent.GetComponent<SlicedSprite>());
            Destroy(parent.GetComponent<Rigidbody2D>());


        }
        if(parent.childCount>0){
             // Children are copied to a list first because reparenting them changes
             // parent.childCount and the child indexes during the loop.
             List<GameObject> temp = new List<GameObject>();
             for (int i = 1; i <= parent.childCount; i++)
          {
              parent.GetChild(i - 1).GetComponent<MeshRenderer>().sortingOrder = -10;
             temp.Add(parent.GetChild(i - 1).gameObject);
          }
             for (int i = 1; i <= temp.Count; i++)
             {
                 temp[i - 1].transform.parent = item.transform;
                 temp[i - 1].gameObject.layer = LayerMask.NameToLayer("touch");
                 if (temp[i - 1].GetComponent<SlicedSprite>())
                 {
                     temp[i - 1].GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
                     Destroy(temp[i - 1].GetComponent<SlicedSprite>());
                     Destroy(temp[i - 1].GetComponent<Rigidbody2D>());

                 }

             }
           temp.Clear();
             temp = null;
        }

             parent.transform.parent = item.transform;
            item.GetComponent<tk2dUIDragItem>().uiItem = item;
            item.GetComponent<tk2dUIDragItem>().ButtonDown();
            item.gameObject.name = "parent";



        }
    
    }


    /// <summary>
    /// On release, the dragged slice and its children return to order −19. The first other slice in
    /// dictionary order that isn't named "child" and lies within 0.5 world units becomes the new
    /// parent; only roots and loose slices can receive.
    /// </summary>
    void onUpItem(tk2dUIItem item)
    {
        if (item.GetComponent<tk2dUIDragItem>())
        {
            item.GetComponent<tk2dUIDragItem>().ButtonRelease();
            item.GetComponent<MeshRenderer>().sortingOrder = -19;
            if (item.transform.childCount > 0)
            {
                for (int i = 1; i <= item.transform.childCount; i++)
                {
                    item.transform.GetChild(i - 1).GetComponent<MeshRenderer>().sortingOrder = -19;
                }
            }

            Transform newParent=null;
            
            
            foreach (KeyValuePair<GameObject, bool> kvp in piece)
            {
                if(kvp.Key.Equals(item.gameObject)){
                  continue;
                }
                if (kvp.Key.name.Equals("child"))
                {
                    continue;
                }
                if (Vector2.Distance(item.gameObject.transform.position, kvp.Key.transform.position) <= 0.5)
                {
                    newParent = kvp.Key.transform;
                    // The collider stays off while the slice glides to its new parent's origin at
                    // 5 units per second, and is turned back on when that move ends.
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
                    item.transform.DOLocalMove(Vector3.zero, 5).SetSpeedBased(true).OnComplete(()=>{
                        
                     AudioManagerScript.getInstance().playFind();
                      GameObject tempgo =Instantiate(starInstantiate);
                      tempgo.transform.position = kvp.Key.transform.position;
                      Destroy(tempgo, 1);
                      item.GetComponent<Collider2D>().enabled = true;

                      // Slices the item carried move up to newParent, so a group keeps one flat
                      // root whose childCount is the number of attached slices.
                      if (item.transform.childCount > 0)
                      {
                          List<GameObject> temp = new List<GameObject>();
                          for (int i = 1; i <= item.transform.childCount; i++)
                          {

                              temp.Add(item.transform.GetChild(i - 1).gameObject);
                          }
                          for (int i = 1; i <= temp.Count; i++)
                          {
                              temp[i - 1].transform.parent = newParent;

                          }

                          temp.Clear();
                          temp = null;
                      }
                      // This check runs after the flattening above, so onCheck sees the full
                      // count.
                      onCheck(newParent);
                    
                    });
                  break;
                }
            }
 
        }


    }




    /// <summary>
    /// The puzzle is done when the root's direct children are all the other slices; for example, 6
    /// slices need 5 children. The group then moves to the holder's recorded position, the finished
    /// item replaces it, and onPieceDone is sent to this object's parent, which must exist.
    /// </summary>
    void onCheck(Transform parent) { 
       if(piece.Count-1==parent.childCount){
       parent.transform.DOLocalMove(listPos[currentItem-1], 5).SetSpeedBased(true).OnComplete(()=>{
              item[currentItem-1].SetActive(true);
              parent.gameObject.SetActive(false);
              isPiece = false;
              transform.parent.SendMessage("onPieceDone");
       });
      }
    
    }
}

/// <summary>
/// Start and end world positions of one cut, read from a pair of "d" markers.
/// </summary>
public class cutLine
{

    public Vector3 vStart;

    public Vector3 vEnd;

}
