/*
 * Breaks a chosen picture into pieces and lets the player drag them back together. open(n) keeps
 * child "s"+n, slices it along lines given by its "d" marker children, registers the resulting
 * objects in the piece dictionary with press and release handlers, and pushes them apart with
 * small forces; the other "s" children are destroyed. Pressing a piece removes the slicer's
 * physics from it and starts a drag, and releasing it within 0.5 units of another free piece
 * reparents it under that piece and slides it into place. When one root holds every other piece,
 * onCheck moves it to the position stored in Start, shows item[currentItem - 1] and sends
 * onPieceDone to this object's parent.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
/// <summary>
/// 三X六、变换超市、窗口脚本
/// </summary>
public class PanelItem12 : MonoBehaviour
{
    /// <summary>
    /// 复制音符
    /// </summary>
    public GameObject yinfuInstantiate;
    /// <summary>
    /// 三种可用的素材
    /// </summary>
    public GameObject[] item;
    /// <summary>
    /// 当前可用的素材
    /// </summary>
    int currentItem;
    /// <summary>
    /// 复制星星特效
    /// </summary>
    public GameObject starInstantiate;
    /// <summary>
    /// 储存碎片，当为true是没有拼接的，反之已经插入
    /// </summary>
    Dictionary<GameObject, bool> piece = new Dictionary<GameObject, bool>();
    /// <summary>
    /// 是否能拼接
    /// </summary>
    bool isPiece = true;
    /// <summary>
    /// 储存三个可用素材的初始位置
    /// </summary>
    List<Vector3> listPos = new List<Vector3>();
    // Use this for initialization
    void Start()
    {
        //遍历得到三个可用素材的初始位置
        for (int i = 1; i <= item.Length; i++)
        {
            // Children are looked up by the names s1, s2 and so on, one for each entry in item; if
            // a name is absent, Find returns null and .gameObject throws.
            GameObject _go = transform.Find("s" + i).gameObject;
            listPos.Add(_go.transform.localPosition);
        }

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 激活、隐藏、初始或者素材
    /// </summary>
    /// <param name="currentItem"></param>
    void open(int currentItem)
    {
        // currentItem is 1-based and is kept after open returns, because onCheck uses it to pick
        // listPos and item.
        this.currentItem = currentItem;
        //隐藏所有的视图对象
        for (int i = 1; i <= item.Length; i++)
        {
            // Every entry of item is hidden here; the matching one is shown again only by onCheck
            // once the picture is complete.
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

        //循环得到素材
        for (int i = 1; i <= item.Length; i++)
        {
            // The same "s"+i names must resolve here as well, because this loop destroys the
            // unchosen children as it goes.
            GameObject _go = transform.Find("s" + i).gameObject;
            //所选素材
            if (i == currentItem)
            {
                _go.SetActive(true);
                #region 数据源
                List<cutLine> lineList = new List<cutLine>();
                // Markers are read in pairs: d1 to d2 is the first cut, d3 to d4 the second, and
                // so on. The loop stops at the first pair with a missing marker, so markers d1 to
                // d5 give two lines and d5 is not used.
                int markerIndex = 1;
                int count = 1;
                while (true)
                {
                    Transform _start = _go.transform.Find("d" + markerIndex);
                    Transform _end = _go.transform.Find("d" + (markerIndex + 1));

                    if (_start != null && _end != null)
                    {
                        cutLine line = new cutLine();
                        line.vStart = _start.position;
                        line.vEnd = _end.position;
                        lineList.Add(line);

                        markerIndex = markerIndex + 2;
                    }
                    else
                    {
                        break;
                    }
                    count++;
                }
                #endregion
                //循环切割
                List<SpriteSlicer2DSliceInfo> infoList = new List<SpriteSlicer2DSliceInfo>();
                for (int j = 1; j <= lineList.Count; j++)
                {
                    if (j != lineList.Count)
                    {
                        // Every line but the last is sliced without collecting results; only the
                        // final call is given infoList, so only the objects it reports are
                        // registered as pieces.
                        SpriteSlicer2D.SliceAllSprites(lineList[j - 1].vStart, lineList[j - 1].vEnd);
                    }
                    else
                    {
                        SpriteSlicer2D.SliceAllSprites(lineList[j - 1].vStart, lineList[j - 1].vEnd, true, ref infoList);
                    }
                }
                lineList.Clear();
                lineList = null;
                Debug.Log(infoList.Count);
                //对切割好的素材赋予点击脚本，激活碰撞，计入字典
                if (infoList.Count > 0)
                {
                    for (int j = 1; j <= infoList.Count; j++)
                    {
                        for (int t = 1; t <= infoList[j - 1].ChildObjects.Count; t++)
                        {
                            // true marks a piece that has not been merged into another;
                            // Dictionary.Add throws if the same object is reported twice.
                            piece.Add(infoList[j - 1].ChildObjects[t - 1], true);
                            infoList[j - 1].ChildObjects[t - 1].GetComponent<Rigidbody2D>().gravityScale = 0;
                            infoList[j - 1].ChildObjects[t - 1].GetComponent<Rigidbody2D>().freezeRotation = true;
                            // The name "piece" sends its first press to onDownItem's plain drag
                            // branch; the code later renames pieces "parent" and "child" to track
                            // groups.
                            infoList[j - 1].ChildObjects[t - 1].name = "piece";
                            tk2dUIItem ui = infoList[j - 1].ChildObjects[t - 1].AddComponent<tk2dUIItem>();
                            ui.OnDownUIItem += onDownItem;
                            ui.OnReleaseUIItem += onUpItem;
                            infoList[j - 1].ChildObjects[t - 1].AddComponent<tk2dUIDragItem>();
                            // Gravity off, rotation frozen and the "touch" layer set, so the piece
                            // drifts flat on the plane and can receive presses through the
                            // tk2dUIItem events wired above.
                            infoList[j - 1].ChildObjects[t - 1].gameObject.layer = LayerMask.NameToLayer("touch");
                        }
                    }
                }
                infoList.Clear();
                infoList = null;
                //进行力的计算，使碎片产生能量弹开
                float eachPieceAngle = 360f / piece.Count;
                float v = 0;
                int pieceNum = 0;
                List<int> temp = new List<int>();
                //用一个list保存随机数的
                for (int j = 1; j <= piece.Count; j++)
                {
                    temp.Add(j);
                }
                foreach (GameObject go in piece.Keys)
                {
                    pieceNum++;
                    int index = Random.Range(0, temp.Count);
                    // If there are more pieces than d markers, Find returns null and reading
                    // position throws.
                    Vector3 vForce = _go.transform.Find("d" + temp[index]).position - go.transform.position;
                    temp.RemoveAt(index);
                    // The direction is normalized and its z dropped, then scaled by 4 and applied
                    // at this panel's position instead of at the piece itself.
                    vForce = vForce.normalized;
                    vForce.z = 0;
                    v += eachPieceAngle;
                    go.GetComponent<Rigidbody2D>().AddForceAtPosition(vForce * 4, transform.position);
                }
                temp = null;
            }
            //未选素材则隐藏，销毁
            else
            {
                // Unchosen pictures are hidden and destroyed, so only the chosen picture's source
                // object remains.
                _go.SetActive(false);
                Destroy(_go);
            }
        }
    }
    /// <summary>
    /// 停止功能
    /// </summary>
    /// <param name="currentItem"></param>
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
    /// 音效播放时的动态ui效果
    /// </summary>
    /// <param name="currentItem"></param>
    void play(int currentItem)
    {
        // Spawns a note sprite under item[currentItem - 1] at a random local spot; all three cases
        // use the same range, and the rise tween matches the one in PanelGame13.
        GameObject yinfu = Instantiate(yinfuInstantiate);
        yinfu.GetComponent<tk2dSprite>().SetSprite((Random.Range(1, 5) + "0001"));
        yinfu.transform.localEulerAngles = new Vector3(0, 0, Random.Range(-20, 20));
        yinfu.transform.parent = item[currentItem - 1].transform;
        //根据不同的素材拥有几个表情的显示范围
        if (currentItem == 1)
        {
            yinfu.transform.localPosition = new Vector3(Random.Range(-2f, 2f), Random.Range(-1.1f, 0.27f), 0);
        }
        else if (currentItem == 2)
        {
            yinfu.transform.localPosition = new Vector3(Random.Range(-2f, 2f), Random.Range(-1.1f, 0.27f), 0);
        }
        else if (currentItem == 3)
        {
            yinfu.transform.localPosition = new Vector3(Random.Range(-2f, 2f), Random.Range(-1.1f, 0.27f), 0);
        }
        yinfu.transform.DOLocalMoveY(Random.Range(2f, 4f), Random.Range(2f, 3f)).SetSpeedBased().SetRelative().OnComplete(() =>
        {
            Destroy(yinfu);
        });
    }
    /// <summary>
    /// 按下素材时触发的事件
    /// </summary>
    /// <param name="item"></param>
    void onDownItem(tk2dUIItem item)
    {
        //如果素材自带SlicedSprite脚本，移除切割脚本和刚体
        if (item.GetComponent<SlicedSprite>())
        {
            // Destroy only takes effect at the end of the frame, so the body is made Static first
            // to stop it at once; after that the piece no longer reacts to physics while being
            // dragged.
            item.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            Destroy(item.GetComponent<SlicedSprite>());
            Destroy(item.GetComponent<Rigidbody2D>());
        }
        item.gameObject.layer = LayerMask.NameToLayer("touch");
        //如果按下的对象名字为parent，排序置顶，激活拖动脚本
        if (item.gameObject.name.Equals("parent"))
        {
            // Order -10 draws the dragged group in front of resting pieces, which onUpItem sets
            // back to -19; children get the same order so the whole group moves as one picture.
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
            // uiItem is pointed at the pressed object before ButtonDown, so the drag follows this
            // object and carries its children along.
            item.GetComponent<tk2dUIDragItem>().uiItem = item;
            item.GetComponent<tk2dUIDragItem>().ButtonDown();
        }
        //按下的对象名称为piece，拖动脚本，提上顶排序
        else if (item.gameObject.name.Equals("piece"))
        {
            item.GetComponent<tk2dUIDragItem>().uiItem = item;
            item.GetComponent<tk2dUIDragItem>().ButtonDown();
            item.GetComponent<MeshRenderer>().sortingOrder = -10;
        }
        else
        {
            // A pressed "child" becomes the new root of its group. The old parent is renamed
            // "child", the pressed item moves up under this panel, the old parent's other children
            // move under it, then the old parent itself does. E.g. pressing B in group A{B, C}
            // gives B{C, A}.
            Transform parent = item.transform.parent;
            //更改自身的名字和父节点
            parent.gameObject.name = "child";
            item.transform.parent = transform;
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
                // Children are copied into a list first because reparenting them while indexing
                // GetChild would shift the indices and skip some.
                List<GameObject> list = new List<GameObject>();
                for (int i = 1; i <= parent.childCount; i++)
                {
                    parent.GetChild(i - 1).GetComponent<MeshRenderer>().sortingOrder = -10;
                    list.Add(parent.GetChild(i - 1).gameObject);
                }

                for (int i = 1; i <= list.Count; i++)
                {
                    list[i - 1].transform.parent = item.transform;
                    list[i - 1].gameObject.layer = LayerMask.NameToLayer("touch");
                    if (list[i - 1].GetComponent<SlicedSprite>())
                    {
                        list[i - 1].GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
                        Destroy(list[i - 1].GetComponent<SlicedSprite>());
                        Destroy(list[i - 1].GetComponent<Rigidbody2D>());
                    }
                }
                list.Clear();
                list = null;
            }
            parent.parent = item.transform;
            item.GetComponent<tk2dUIDragItem>().uiItem = item;
            item.GetComponent<tk2dUIDragItem>().ButtonDown();
            item.gameObject.name = "parent";
        }
    }
    /// <summary>
    /// 素材按键弹起
    /// </summary>
    /// <param name="item"></param>
    void onUpItem(tk2dUIItem item)
    {
        //检查脚本是否存在
        if (item.GetComponent<tk2dUIDragItem>())
        {
            item.GetComponent<tk2dUIDragItem>().ButtonRelease();
            // Ends the drag and drops the item and its children back to sorting order -19 behind
            // any piece being dragged.
            item.GetComponent<MeshRenderer>().sortingOrder = -19;
            //如果有子节点先全部降低排序
                if (item.transform.childCount > 0)
                {
                    for (int i = 1; i <= item.transform.childCount; i++)
                    {
                        item.transform.GetChild(i - 1).GetComponent<MeshRenderer>().sortingOrder = -19;
                    }
                }
                // Finds the first other piece not named "child", so only free pieces and group
                // roots, within 0.5 units of the dropped item; the loop breaks after the first
                // match, so a drop joins at most one target.
                Transform newParent = null;
                 foreach (KeyValuePair<GameObject, bool> kvp in piece)
                 {
                     if (kvp.Key.Equals(item.gameObject))
                     {
                         continue;
                     }
                    if (kvp.Key.name.Equals("child"))
                     {
                         continue;
                     }
                     //当前拖拽的素材与字典的键之间距离小于某个值则切换父节点,更改名字并关闭碰撞
                     if (Vector2.Distance(item.gameObject.transform.position, kvp.Key.transform.position) <= 0.5f)
                     {
                        newParent = kvp.Key.transform;
                        // The collider is off while the item tweens to its new parent's origin and
                        // is turned back on when the tween completes.
                        item.GetComponent<Collider2D>().enabled = false;
                         item.transform.parent = kvp.Key.transform;
                         // false marks the dropped piece as merged, and the target is renamed
                         // "parent" so a later press on it takes the group drag branch.
                         piece[item.gameObject] = false;
                        item.gameObject.name = "child";
                        newParent.gameObject.name = "parent";
                         if (newParent.GetComponent<SlicedSprite>())
                        {
                            newParent.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
                            Destroy(newParent.GetComponent<SlicedSprite>());
                            Destroy(newParent.GetComponent<Rigidbody2D>());
                        }
                        //当前素材移动到父节点原点
                        item.transform.DOLocalMove(Vector3.zero, 5).SetSpeedBased().OnComplete(() =>
                         {
                             // On arrival, plays the find sound, shows a star for one second at
                             // the target and re-enables the collider. It then moves any children
                             // the dropped piece carried under newParent, so groups stay one level
                             // deep before onCheck counts them; e.g. dropping B{C} onto A gives
                             // A{B, C}.
                             AudioManagerScript.getInstance().playFind();
                             //实例化星星特效，并配置原相关（名字，无碰撞，若有子节点则整理顺序并检查是否拼接完毕）
                             GameObject star = Instantiate(starInstantiate);
                             star.transform.position = kvp.Key.transform.position;
                             Destroy(star, 1f);
                             item.GetComponent<Collider2D>().enabled = true;
                             if (item.transform.childCount > 0)
                             {
                                 // Copied first for the same reason as in onDownItem: reparenting
                                 // while indexing would shift the indices.
                                 List<GameObject> list = new List<GameObject>();
                                 for (int i = 1; i <= item.transform.childCount; i++)
                                 {
                                     list.Add(item.transform.GetChild(i - 1).gameObject);
                                 }

                                 for (int i = 1; i <= list.Count; i++)
                                 {
                                     list[i - 1].transform.parent = newParent;
                                 }
                                 list.Clear();
                                 list = null;
                             }
                             onCheck(newParent);
                         });
                         break;
                     }
                 }
        }
    }
    /// <summary>
    /// 检查拼接是否成功
    /// </summary>
    /// <param name="parent"></param>
    void onCheck(Transform parent)
    {
        //当子节点个数等于字典个数减去1时拼接成功
        if (parent.childCount == piece.Count - 1)
        {
            // The picture is complete when one root has every other piece as a direct child, e.g.
            // 6 pieces means 5 children. The group then moves to the chosen picture's stored local
            // position at speed 5, item[currentItem - 1] is shown in its place, the pieces are
            // hidden, and onPieceDone is sent to this object's parent.
            parent.transform.DOLocalMove(listPos[currentItem - 1], 5).SetSpeedBased().OnComplete(()=> {
                item[currentItem - 1].SetActive(true);
                parent.gameObject.SetActive(false);
                isPiece = false;
                transform.parent.SendMessage("onPieceDone");
            });
        }
    }
}
