/*
 * Turns a picture into a drag-and-assemble puzzle. Start records the local positions of the
 * children s1..sN. open(n) hides every finished picture, keeps only sN, slices it along lines read
 * from its marker children and makes each resulting fragment a weightless draggable piece that
 * drifts toward a marker. The object names "piece", "parent" and "child" serve as state: pressing
 * regroups a group under the pressed piece, and releasing within 0.5 units of another root snaps
 * it on and flattens its children. When one root holds every other piece directly, onCheck moves
 * it home, shows item[n-1] and sends "onPieceDone" to this object's parent.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class PanelItem11 : MonoBehaviour
{
    public GameObject yinfuInstantiate;

    /// <summary>
    /// Entry i-1 pairs with child "s"+i. Start dereferences Find for each index, so every entry
    /// needs a matching s child.
    /// </summary>
    public GameObject[] item;
    private int currentItem;

    public GameObject starInstantiate;

    /// <summary>
    /// Holds every fragment made by open; a value is set false once that fragment has been dropped
    /// onto another piece.
    /// </summary>
    private Dictionary<GameObject, bool> piece = new Dictionary<GameObject, bool>();
    private bool isPiece = true;

    /// <summary>
    /// Holds the original local positions of s1..sN. onCheck moves a finished assembly back to the
    /// entry for currentItem.
    /// </summary>
    private List<Vector3> listPos = new List<Vector3>();

    // Use this for initialization
    void Start()
    {
        for (int i = 1; i <= this.item.Length; i++)
        {
            GameObject s = this.transform.Find("s" + i).gameObject;
            this.listPos.Add(s.transform.localPosition);
        }

    }

    // Update is called once per frame
    void Update()
    {
    }

    // 开启建筑动画
    private void open(int currentItem)
    {
        // currentItem is 1-based; it later indexes item and listPos with minus one.
        this.currentItem = currentItem;
        // Every finished picture is stopped and hidden, so only the sliced pieces are visible.
        for (int i = 1; i <= this.item.Length; i++)
        {
            if (i == currentItem)
            {
                this.stop(i);
                this.item[i - 1].SetActive(false);
            }
            else
            {
                this.stop(i);
                this.item[i - 1].SetActive(false);
            }
        }
        for (int i = 1; i <= this.item.Length; i++)
        {
            // Every s child other than the chosen one is deactivated and destroyed.
            GameObject curItem = this.transform.Find("s" + i).gameObject;
            if (i == currentItem)
            {
                curItem.SetActive(true);

                #region "计算切割线"
                // 计算切割线
                List<cutLine> listCutLine = new List<cutLine>();
                // Markers are taken in pairs: d1-d2 is the first cut and d3-d4 the second. Reading
                // stops at the first incomplete pair, so d1..d5 gives two cuts and d5 is left out.
                int j = 1, k = 1;
                while (true)
                {
                    Transform pointStart = curItem.transform.Find("d" + j),
                        pointEnd = curItem.transform.Find("d" + (j + 1));
                    if ((pointStart != null) && (pointEnd != null))
                    {
                        cutLine cl = new cutLine();
                        cl.vStart = pointStart.position;
                        cl.vEnd = pointEnd.position;
                        listCutLine.Add(cl);
                        j += 2;
                    }
                    else
                    {
                        break;
                    }
                    k++;
                }
                #endregion "计算切割线"

                #region "切成碎片"
                List<SpriteSlicer2DSliceInfo> listSliceResult = new List<SpriteSlicer2DSliceInfo>();
                // Only the final call passes the result list, so listSliceResult holds what that
                // last slice reports. Only those child objects become pieces.
                for (int x = 1; x <= listCutLine.Count; x++)
                {
                    if (x != listCutLine.Count)
                    {
                        SpriteSlicer2D.SliceAllSprites(listCutLine[x - 1].vStart, listCutLine[x - 1].vEnd);
                    }
                    else
                    {
                        // 只能有一个是true
                        SpriteSlicer2D.SliceAllSprites(listCutLine[x - 1].vStart, listCutLine[x - 1].vEnd, true, ref listSliceResult);
                    }
                }
                // 释放资源
                listCutLine.Clear();
                listCutLine = null;
                Debug.Log(listSliceResult.Count);
                if (listSliceResult.Count > 0)
                {
                    for (int k1 = 1; k1 <= listSliceResult.Count; k1++)
                    {
                        for (int k2 = 1; k2 <= listSliceResult[k1 - 1].ChildObjects.Count; k2++)
                        {
                            // Dictionary.Add throws on a repeated key. Gravity is removed and
                            // rotation frozen so pieces drift without falling or spinning. The
                            // name "piece" selects the loose-piece branch in onDownItem.
                            this.piece.Add(listSliceResult[k1 - 1].ChildObjects[k2 - 1], true);
                            listSliceResult[k1 - 1].ChildObjects[k2 - 1].GetComponent<Rigidbody2D>().gravityScale = 0;
                            listSliceResult[k1 - 1].ChildObjects[k2 - 1].GetComponent<Rigidbody2D>().freezeRotation = true;
                            listSliceResult[k1 - 1].ChildObjects[k2 - 1].name = "piece";

                            tk2dUIItem uIItem = listSliceResult[k1 - 1].ChildObjects[k2 - 1].AddComponent<tk2dUIItem>();
                            uIItem.OnDownUIItem += onDownItem;
                            uIItem.OnReleaseUIItem += onUpItem;

                            listSliceResult[k1 - 1].ChildObjects[k2 - 1].AddComponent<tk2dUIDragItem>();
                            listSliceResult[k1 - 1].ChildObjects[k2 - 1].gameObject.layer = LayerMask.NameToLayer("touch");
                        }
                    }
                }
                listSliceResult.Clear();
                listSliceResult = null;
                #endregion "切成碎片"

                #region "让碎片漂浮"
                // 让部件漂浮
                float f = 360f / this.piece.Count, c = 0;
                int cc = 0;
                // Numbers 1..Count are drawn without repeat, so each piece heads for a different
                // marker d1..dCount. Six pieces therefore need markers d1 to d6 under the chosen
                // item.
                List<int> listRandom = new List<int>();
                for (int i2 = 1; i2 <= this.piece.Count; i2++)
                {
                    listRandom.Add(i2);
                }
                foreach (GameObject obj in this.piece.Keys)
                {
                    cc++;
                    int index = UnityEngine.Random.Range(0, listRandom.Count);
                    Vector3 vDirection = curItem.transform.Find("d" + listRandom[index]).position - obj.transform.position;
                    listRandom.RemoveAt(index);
                    vDirection = vDirection.normalized;
                    vDirection.z = 0;
                    c += f;
                    // The push has magnitude 4 along the normalized direction to the drawn marker.
                    obj.GetComponent<Rigidbody2D>().AddForceAtPosition(vDirection * 4, this.transform.position);
                }
                listRandom = null;
                #endregion
            }
            else
            {
                curItem.SetActive(false);
                GameObject.Destroy(curItem);
            }
        }
    }

    // 关闭建筑动画
    private void stop(int currentItem)
    {
        // 单独的动画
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

    private void play(int currentItem)
    {
        // 添加音符
        GameObject yinfu = GameObject.Instantiate(this.yinfuInstantiate);
        // As in the keyboard screen, this picks a sprite "10001".."40001" and a tilt of -20..19
        // degrees.
        yinfu.GetComponent<tk2dSprite>().SetSprite(Random.Range(1, 5) + "0001");
        yinfu.transform.localEulerAngles = new Vector3(0, 0, Random.Range(-20, 20));
        yinfu.transform.parent = this.item[currentItem - 1].transform;

        if (currentItem == 1)
        {
            // Places the note at random inside a box local to the finished picture it was parented
            // to.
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

        yinfu.transform.DOLocalMoveY(Random.Range(2f, 4f), Random.Range(2f, 3f)).SetSpeedBased().SetRelative().OnComplete(()
            =>
        {
            // 销毁音符
            GameObject.Destroy(yinfu);
        });
    }

    // 点击部件
    private void onDownItem(tk2dUIItem item)
    {
        // 碎片
        if (item.GetComponent<SlicedSprite>())
        {
            // The body is made Static at once because Destroy only takes effect at the end of the
            // frame. The piece then stops drifting and moves only by dragging.
            item.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            GameObject.Destroy(item.GetComponent<SlicedSprite>());
            GameObject.Destroy(item.GetComponent<Rigidbody2D>());
        }
        item.gameObject.layer = LayerMask.NameToLayer("touch");
        // 如果是父物件
        if (item.gameObject.name.Equals("parent"))
        {
            // 修改层级
            item.GetComponent<MeshRenderer>().sortingOrder = -10;
            // A whole group is dragged together: its root and direct children are drawn at -10 and
            // stripped of physics.
            for (int k = 1; k <= item.transform.childCount; k++)
            {
                item.transform.GetChild(k - 1).GetComponent<MeshRenderer>().sortingOrder = -10;
                item.transform.GetChild(k - 1).gameObject.layer = LayerMask.NameToLayer("touch");
                // 碎片
                if (item.transform.GetChild(k - 1).GetComponent<SlicedSprite>())
                {
                    item.transform.GetChild(k - 1).GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
                    GameObject.Destroy(item.transform.GetChild(k - 1).GetComponent<SlicedSprite>());
                    GameObject.Destroy(item.transform.GetChild(k - 1).GetComponent<Rigidbody2D>());
                }
            }
            // Points the drag component at this item and starts the drag from this press.
            item.GetComponent<tk2dUIDragItem>().uiItem = item;
            item.GetComponent<tk2dUIDragItem>().ButtonDown();
        }
        else if (item.gameObject.name.Equals("piece"))
        {
            item.GetComponent<tk2dUIDragItem>().uiItem = item;
            item.GetComponent<tk2dUIDragItem>().ButtonDown();
            // 修改层级
            item.GetComponent<MeshRenderer>().sortingOrder = -10;
        }
        else
        {
            // 抽出父物件和当前物件分开
            Transform parent = item.transform.parent;
            parent.gameObject.name = "child";
            item.transform.parent = this.transform;
            // 修改层级
            item.GetComponent<MeshRenderer>().sortingOrder = -10;
            parent.GetComponent<MeshRenderer>().sortingOrder = -10;
            parent.gameObject.layer = LayerMask.NameToLayer("touch");

            // 碎片
            if (parent.GetComponent<SlicedSprite>())
            {
                parent.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
                GameObject.Destroy(parent.GetComponent<SlicedSprite>());
                GameObject.Destroy(parent.GetComponent<Rigidbody2D>());
            }
            if (parent.childCount > 0)
            {
                // 找到所有的子物件父物件移除，子物件移除父物件添加
                List<GameObject> listObj = new List<GameObject>();
                for (int k = 1; k <= parent.childCount; k++)
                {
                    parent.GetChild(k - 1).GetComponent<MeshRenderer>().sortingOrder = -10;
                    listObj.Add(parent.GetChild(k - 1).gameObject);
                }
                for (int k = 1; k <= listObj.Count; k++)
                {
                    listObj[k - 1].transform.parent = item.transform;
                    listObj[k - 1].gameObject.layer = LayerMask.NameToLayer("touch");
                    // 碎片
                    if (listObj[k - 1].GetComponent<SlicedSprite>())
                    {
                        listObj[k - 1].GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
                        GameObject.Destroy(listObj[k - 1].GetComponent<SlicedSprite>());
                        GameObject.Destroy(listObj[k - 1].GetComponent<Rigidbody2D>());
                    }
                }
                // 释放资源
                listObj.Clear();
                listObj = null;
            }
            parent.parent = item.transform;
            item.GetComponent<tk2dUIDragItem>().uiItem = item;
            item.GetComponent<tk2dUIDragItem>().ButtonDown();
            // 修改当前点击的对象为父
            item.gameObject.name = "parent";
        }
    }

    // 点击抬起
    private void onUpItem(tk2dUIItem item)
    {
        // 点击抬起，首先释放DragItem
        if (item.GetComponent<tk2dUIDragItem>())
        {
            // Ends the drag and puts the item and its direct children back at sortingOrder -19.
            item.GetComponent<tk2dUIDragItem>().ButtonRelease();
            item.GetComponent<MeshRenderer>().sortingOrder = -19;
            if (item.transform.childCount > 0)
            {
                for (int k = 1; k <= item.transform.childCount; k++)
                {
                    item.transform.GetChild(k - 1).GetComponent<MeshRenderer>().sortingOrder = -19;
                }
            }

            // 判断是否和piece重合
            Transform newParent = null;
            // Finds the first other piece, not named "child", within 0.5 units in x and y. "child"
            // pieces are skipped because they sit inside a group whose root is the one to join.
            foreach (KeyValuePair<GameObject, bool> kvp in this.piece)
            {
                if (kvp.Key.Equals(item.gameObject))
                {
                    continue;
                }
                if (kvp.Key.name.Equals("child"))
                {
                    continue;
                }
                if (Vector2.Distance(item.gameObject.transform.position, kvp.Key.transform.position) <= 0.5f)
                {
                    newParent = kvp.Key.transform;
                    // 关闭碰撞体
                    item.GetComponent<Collider2D>().enabled = false;
                    // 父物件变更
                    item.transform.parent = kvp.Key.transform;
                    // 设置当前的piece是否存在
                    this.piece[item.gameObject] = false;
                    // 重命名
                    item.gameObject.name = "child";
                    newParent.gameObject.name = "parent";
                    // 碎片
                    if (newParent.GetComponent<SlicedSprite>())
                    {
                        newParent.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
                        GameObject.Destroy(newParent.GetComponent<SlicedSprite>());
                        GameObject.Destroy(newParent.GetComponent<Rigidbody2D>());
                    }

                    // 死动的放置到锚点
                    item.transform.DOLocalMove(Vector3.zero, 5).SetSpeedBased().OnComplete(() =>
                    {
                        // 音效星星
                        AudioManagerScript.getInstance().playFind();
                        // 特效星星
                        GameObject star = GameObject.Instantiate(this.starInstantiate);
                        star.transform.position = kvp.Key.transform.position;
                        GameObject.Destroy(star, 1f);

                        item.GetComponent<Collider2D>().enabled = true;
                        // The dropped item's own children move up to the new root, so groups stay
                        // one level deep and onCheck can count direct children.
                        if (item.transform.childCount > 0)
                        {
                            List<GameObject> listObj = new List<GameObject>();
                            for (int k = 1; k <= item.transform.childCount; k++)
                            {
                                listObj.Add(item.transform.GetChild(k - 1).gameObject);
                            }
                            for (int k = 1; k <= listObj.Count; k++)
                            {
                                listObj[k - 1].transform.parent = newParent;
                            }
                            listObj.Clear();
                            listObj = null;
                        }
                        this.onCheck(newParent);
                    });
                    break;
                }
            }
        }
    }

    // 检查是否完成
    private void onCheck(Transform parent)
    {
        // The puzzle is complete when one root directly holds all other pieces; with 5 pieces,
        // that is 4 children.
        if (parent.childCount == this.piece.Count - 1)
        {
            // 由碎片转为整体
            parent.transform.DOLocalMove(this.listPos[this.currentItem - 1], 5).SetSpeedBased().OnComplete(
                () =>
                {
                    this.item[this.currentItem - 1].SetActive(true);
                    parent.gameObject.SetActive(false);
                    this.isPiece = false;
                    // SendMessage requires a receiver by default, so Unity logs an error if
                    // nothing on the parent has onPieceDone.
                    this.transform.parent.SendMessage("onPieceDone");
                });
        }
    }
}
