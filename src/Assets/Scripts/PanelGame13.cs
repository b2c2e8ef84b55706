/*
 * Runs a touch-and-slide play scene. While the pointer is held, Update raycasts under it every
 * frame, and each time the hit object tagged "item" changes, onDownItem restarts that object's
 * animation, plays its clip from clips and floats a note sprite upward. preKey remembers the last
 * item fired, so staying on one item fires it once; releasing the pointer resets both keys. Start
 * subscribes onPanelRestShow to ADControl's callback, and both paths that load another scene
 * remove that subscription first. The exit and pay panels hide the banner and set IsCanShowRest
 * false and IsShow true while open, then restore these flags on close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
/// <summary>
/// 三X六、变换超市、场景脚本
/// </summary>
public class PanelGame13 : MonoBehaviour
{
    /// <summary>
    /// 退出窗口
    /// </summary>
    public GameObject panelExitInstantiate;
    /// <summary>
    /// 复制音符
    /// </summary>
    public GameObject yinfuInstantiate;
    /// <summary>
    /// 背景
    /// </summary>
    public GameObject bg;
    /// <summary>
    /// 三种素材
    /// </summary>
    public GameObject[] items;
    /// <summary>
    /// 音频剪辑
    /// </summary>
    public AudioClip[] clips;
    /// <summary>
    /// 是否检测输入
    /// </summary>
    bool isPause;
    /// <summary>
    /// 是否可以滑动检测
    /// </summary>
    bool isCheck;
    /// <summary>
    /// 前后两次的素材编号
    /// </summary>
    int nowKey, preKey;
    /// <summary>
    /// 付费窗口
    /// </summary>
    public GameObject panelPayInstantiate;
    // Use this for initialization
    void Start()
    {
        init();
        ADControl.getInstance().IsCanShowRest = true;
        ADControl.getInstance().showBanner(ADALIGN.TOP);
        // The same handler is removed in onButtonHome's quit branch and in onButtonMode before
        // Application.LoadLevel, so the singleton keeps no delegate pointing at this component
        // once the scene is left.
        ADControl.getInstance().PanelRestShowCallBack += onPanelRestShow;
        
    }
    /// <summary>
    /// ADControl calls this with a type and a string: "xiuxi" opens the exit panel in that mode,
    /// and any other type opens the pay panel with str passed through unchanged.
    /// </summary>
    void onPanelRestShow(string type,string str)
    {
        ADControl.getInstance().hideBanner(true);
        ADControl.getInstance().IsCanShowRest = false;
        ADControl.getInstance().IsShow = true;
        if (type.Equals("xiuxi"))
        {
            GameObject panelExit = Instantiate(panelExitInstantiate);
            panelExit.GetComponent<PanelExit>().initDelegate("xiuxi", (paras, paras2) => {
                ADControl.getInstance().IsShow = false;
                // Only "quit" restores the banner and destroys the panel; any other result just
                // clears IsShow and leaves the panel in place.
                if (paras.Equals("quit"))
                {
                    ADControl.getInstance().showBanner(ADALIGN.TOP);
                    ADControl.getInstance().IsCanShowRest = true;
                    Destroy(panelExit);
                }
            });
        }
        else
        {
            GameObject panelPay = Instantiate(panelPayInstantiate);
            panelPay.GetComponent<PanelPay>().initDelegate(str,string.Empty, (paras, paras2) =>
            {
                ADControl.getInstance().IsShow = false;
                if (paras.Equals("close"))
                {
                    // The banner is shown again only when the pay panel was opened with
                    // "backFromAD"; for any other str it stays hidden, though IsCanShowRest is
                    // still restored.
                    if (str.Equals("backFromAD"))
                    {
                        ADControl.getInstance().showBanner(ADALIGN.TOP);
                    }
                    ADControl.getInstance().IsCanShowRest = true;
                    Destroy(panelPay);
                }
            });
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (!isPause)
        {
            //记录鼠标按下弹起情况用以判断滑动检测
           if (Input.GetMouseButtonDown(0))
            {
                isCheck = true;
            }
            // Release clears both keys, so the next press fires even if it lands on the item the
            // last slide ended on.
            if (Input.GetMouseButtonUp(0))
            {
                nowKey = 0;
                preKey = 0;
                isCheck = false;
            }
            if (isCheck)
            {
                // This raycast runs on every held frame rather than only on press, which is what
                // lets one slide across several items trigger each of them in turn.
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition); 
                //从鼠标位置发射一条射线
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                { //返回一个bool值
                    GameObject go = hit.collider.gameObject; 
                    //得到焦点对象
                    if (go.tag.Equals("item"))
                    {
                        // Item objects are named "t" plus a number, e.g. "t2" gives key 2; a name
                        // that is not a number once the t's are removed makes int.Parse throw.
                        int key = int.Parse(go.name.Replace("t", string.Empty));
                        //判断是否产生变化
                        if (key == preKey)
                        {
                            // Same item as the last frame, so return early; holding or sliding
                            // inside one item plays it only once.
                            return;
                        }
                        else
                        {
                            preKey = key;
                            onDownItem(go.GetComponent<tk2dUIItem>()); 
                            //调用事件
                        }
                    }
                    else
                    {
                        // Hitting a non-item, or nothing, resets preKey, so sliding off an item
                        // and back onto it fires it again.
                        preKey = 0;
                    }
                }
                else
                {
                    preKey = 0;
                }
            }
        }
    }
    /// <summary>
    /// 按键事件
    /// </summary>
    /// <param name="kc"></param>
    void onKeyCode(KeyCode kc)
    {
        if (kc == KeyCode.Escape)
        {
            onButtonHome();
        }
    }
    /// <summary>
    /// 初始化函数
    /// </summary>
    void init()
    {
        keyMonitor.getInstance().CurrentReceiver = gameObject;
        //舞台适配
        if (UIadaptation.IsScreenAbove16_9)
        {
            bg.transform.localScale = new Vector3(UIadaptation.ScreenScale_Base16_9, 1, 1);
        }
    }
    void onClickItem(tk2dUIItem item)
    {

    }
    void onUpItem(tk2dUIItem item)
    {
    }
    /// <summary>
    /// 按键其一素材的事件
    /// </summary>
    /// <param name="item"></param>
    void onDownItem(tk2dUIItem item)
    {
        int key = int.Parse(item.gameObject.name.Replace("t", string.Empty));
        // Restarts the item's animation from frame 1 on every trigger, even if it is already
        // playing.
        item.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
       
        //其中的音效
       AudioSource au = gameObject.AddComponent<AudioSource>();
        // A fresh AudioSource is added for each trigger, so quick successive hits overlap instead
        // of cutting each other off; waitToDestroy removes it later.
        au.reverbZoneMix = 0;
        // key is 1-based: "t1" plays clips[0], so clips must hold at least as many entries as the
        // highest item number.
        au.clip = clips[key - 1];
        au.Play();
        StartCoroutine(waitToDestroy(au));
        GameObject yinfu = Instantiate(yinfuInstantiate);
        // The integer Random.Range excludes its upper bound, so the sprite name is one of "10001"
        // to "40001".
        yinfu.GetComponent<tk2dSprite>().SetSprite((Random.Range(1,5) + "0001"));
        yinfu.transform.localEulerAngles = new Vector3(0, 0, Random.Range(-20, 20));
        Vector3 vec = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // z is forced to 0 so the note sits on the 2D plane instead of at the camera's depth.
        vec.z = 0;
        yinfu.transform.position = vec;
        // SetSpeedBased makes the second argument a speed in units per second, and SetRelative
        // makes the Y value an offset; the note rises 2 to 4 units at 2 to 3 units per second and
        // is destroyed when the tween completes.
        yinfu.transform.DOLocalMoveY(Random.Range(2f, 4f), Random.Range(2f, 3f)).SetSpeedBased().SetRelative().OnComplete(() => { 
            Destroy(yinfu);
        });
    }
    /// <summary>
    /// 等音效播放完毕的协程销毁
    /// </summary>
    /// <param name="au"></param>
    /// <returns></returns>
    IEnumerator waitToDestroy(AudioSource au)
    {
        // Adds a 0.2 second margin to the clip length; e.g. a 1.5 second clip has its AudioSource
        // removed after 1.7 seconds.
        yield return new WaitForSeconds(au.clip.length + 0.2f);
        Destroy(au);
    }
    /// <summary>
    /// 按键返回退出事件
    /// </summary>
    void onButtonHome()
    {
        AudioManagerScript.getInstance().playButton();
        ADControl.getInstance().hideBanner(true);
        ADControl.getInstance().IsCanShowRest = false;
        ADControl.getInstance().IsShow = true;
        GameObject  panelExit = Instantiate(panelExitInstantiate);
        // In "fanhui" mode, "close" restores the banner and flags and removes the panel, while
        // "quit" unsubscribes from ADControl and loads the "menu" scene.
        panelExit.GetComponent<PanelExit>().initDelegate("fanhui",(paras,paras2)=> {
            ADControl.getInstance().IsShow = false;
            if (paras.Equals("close"))
            {
                ADControl.getInstance().showBanner(ADALIGN.TOP);
                ADControl.getInstance().IsCanShowRest = true;
                Destroy(panelExit);
            }
            else if (paras.Equals("quit"))
            {
                ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;
                Application.LoadLevel("menu");
            }
           
        });
    }
    /// <summary>
    /// 按键模式2
    /// </summary>
    void onButtonMode()
    {
        AudioManagerScript.getInstance().playButton();
        // Unsubscribes before switching to "game13_1" for the same reason as the quit branch in
        // onButtonHome.
        ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;
        Application.LoadLevel("game13_1");
    }
}
