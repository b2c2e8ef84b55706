/*
 * Runs a keyboard screen where holding the pointer and sliding it over keys plays each key once.
 * Update raycasts under the pointer every frame while the button is held, and hands each newly
 * entered key to onDownItem. onDownItem shows the pressed sprite, plays the key's clip on a
 * temporary AudioSource and launches a rising note sprite; waitToDestroy later restores the sprite
 * and removes the source. The ADControl singleton's banner and rest-panel flags are switched off
 * while an exit or pay panel is open and restored when it closes. Every path that loads another
 * scene first removes the onPanelRestShow subscription.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class PanelGame12 : MonoBehaviour
{
    public GameObject panelExitInstantiate;
    public GameObject yinfuInstantiate;

    public GameObject bg;

    public GameObject[] items;
    /// <summary>
    /// Indexed by key number minus one, so the key named "t1" plays clips[0].
    /// </summary>
    public AudioClip[] clips;
    private bool isPause = false;
    private bool isCheck = false;    
    /// <summary>
    /// preKey is the number of the last key sounded during the current press; 0 means none, so
    /// resting on one key sounds it only once.
    /// </summary>
    private int nowKey = 0, preKey = 0;

    public GameObject panelPayInstantiate;

    private void Start()
    {
        this.init();
        ADControl.getInstance().IsCanShowRest = true;
        ADControl.getInstance().showBanner(ADALIGN.TOP);
        // Removed again in onButtonHome and onButtonMode before another scene is loaded.
        ADControl.getInstance().PanelRestShowCallBack += onPanelRestShow;
    }

    /// <summary>
    /// Hides the banner and blocks further rest events while a panel is open. Type "xiuxi" opens
    /// the exit panel and any other type opens the pay panel with str. Each panel's callback clears
    /// IsShow and, on its closing answer, re-enables rest events and destroys the panel.
    /// </summary>
    private void onPanelRestShow(string type, string str)
    {
        ADControl.getInstance().hideBanner(true);
        ADControl.getInstance().IsCanShowRest = false;
        ADControl.getInstance().IsShow = true;
        if (type.Equals("xiuxi"))
        {
            GameObject panelExit = GameObject.Instantiate(this.panelExitInstantiate);
            panelExit.GetComponent<PanelExit>().initDelegate("xiuxi", (paras, paras2) =>
            {
                ADControl.getInstance().IsShow = false;
                if (paras.Equals("quit"))
                {
                    ADControl.getInstance().showBanner(ADALIGN.TOP);
                    ADControl.getInstance().IsCanShowRest = true;
                    GameObject.Destroy(panelExit);
                }
            });
        }
        else
        {
            GameObject panelPay = GameObject.Instantiate(this.panelPayInstantiate);
            panelPay.GetComponent<PanelPay>().initDelegate(str, string.Empty, (paras, paras2) =>
            {
                ADControl.getInstance().IsShow = false;                
                if (paras.Equals("close"))
                {
                    // The banner comes back only when the pay panel was opened with "backFromAD".
                    // Other origins leave it hidden, although rest events are re-enabled.
                    if (str.Equals("backFromAD"))
                    {
                        ADControl.getInstance().showBanner(ADALIGN.TOP);
                    }
                    ADControl.getInstance().IsCanShowRest = true;

                    GameObject.Destroy(panelPay);
                }
            });
        }
    }

    private void Update()
    {
        if (!isPause)
        {
            if (Input.GetMouseButtonDown(0))            
                isCheck = true;                            
            // Releasing clears preKey, so the next press on the same key sounds it again.
            if (Input.GetMouseButtonUp(0))
            {
                nowKey = 0;
                preKey = 0;
                isCheck = false;                                
            }
            if (isCheck)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    GameObject obj = hit.collider.gameObject;
                    if (obj.tag.Equals("item"))
                    {
                        // Strips every "t", so a key named "t7" gives 7. int.Parse throws on
                        // anything else, so every object tagged "item" needs a name of that form.
                        int number = int.Parse(obj.name.Replace("t", string.Empty));
                        if (number == preKey)
                        {
                            // 防止同一个物件重复按下音效
                        }
                        else
                        {
                            preKey = number;
                            this.onDownItem(obj.GetComponent<tk2dUIItem>());
                        }
                    }
                    else
                    {
                        // Sliding off onto a non-key clears preKey, so returning to the previous
                        // key sounds it again.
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

    private void onKeyCode(KeyCode kc)
    {
        if (kc == KeyCode.Escape)
        {
            this.onButtonHome();
        }
    }

    void init()
    {
        keyMonitor.getInstance().CurrentReceiver = this.gameObject;
        // 背景
        if (UIadaptation.IsScreenAbove16_9)
        {
            // On screens wider than 16:9, the background is stretched horizontally only, by the
            // factor UIadaptation supplies.
            this.bg.transform.localScale = new Vector3(UIadaptation.ScreenScale_Base16_9, 1, 1);
        }
    }

    // 点击物件
    void onClickItem(tk2dUIItem item)
    {

    }

    // 抬起物件
    void onUpItem(tk2dUIItem item)
    {

    }

    // 按下物件
    void onDownItem(tk2dUIItem item)
    {
        // 按下按键图片需变更
        item.GetComponent<tk2dSprite>().SetSprite("htt_key_white_press");
        // 按键音效
        int number = int.Parse(item.gameObject.name.Replace("t", string.Empty));
        // A fresh AudioSource per press lets overlapping notes play together. waitToDestroy
        // removes each one.
        AudioSource au = this.gameObject.AddComponent<AudioSource>();
        au.reverbZoneMix = 0f;
        au.clip = this.clips[number - 1];
        au.Play();
        StartCoroutine(waitToDestroy(au, item.GetComponent<tk2dSprite>()));

        // 添加音符
        GameObject yinfu = GameObject.Instantiate(this.yinfuInstantiate);
        // The int overloads give sprite names "10001" to "40001" and whole-degree tilts from -20
        // to 19, because the maximum is exclusive.
        yinfu.GetComponent<tk2dSprite>().SetSprite(Random.Range(1, 5) + "0001");
        yinfu.transform.localEulerAngles = new Vector3(0, 0, Random.Range(-20, 20));
        // The pointer is converted to world space and z is flattened to 0, so the note appears
        // under the finger in the 2D plane.
        Vector3 v = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        v.z = 0;
        yinfu.transform.position = v;

        // SetRelative makes the first value an upward offset of 2 to 4 units, and SetSpeedBased
        // makes the second a speed in units per second. For example, 3 units at 2 units/s takes
        // 1.5 s, after which the note is destroyed.
        yinfu.transform.DOLocalMoveY(Random.Range(2f, 4f), Random.Range(2f, 3f)).SetSpeedBased().SetRelative().OnComplete(()
            =>
        {
            // 销毁音符
            GameObject.Destroy(yinfu);
        });
    }

    /// <summary>
    /// For a 1.0 s clip, the key sprite is restored at 0.2 s and the AudioSource is removed at 1.3
    /// s.
    /// </summary>
    IEnumerator waitToDestroy(AudioSource au, tk2dSprite s)
    {
        yield return new WaitForSeconds(0.2f);
        // 按键图片还原
        s.SetSprite("htt_key_white");
        yield return new WaitForSeconds(au.clip.length + 0.1f);
        GameObject.Destroy(au);
    }

    // 点击返回按钮
    void onButtonHome()
    {
        AudioManagerScript.getInstance().playButton();
        ADControl.getInstance().hideBanner(true);
        ADControl.getInstance().IsCanShowRest = false;
        ADControl.getInstance().IsShow = true;
        GameObject panelExit = Instantiate(this.panelExitInstantiate);
        // "close" restores the banner and rest events and destroys the panel. "quit" unsubscribes
        // and loads the "menu" scene.
        panelExit.GetComponent<PanelExit>().initDelegate("fanhui", (paras, paras2) =>
        {
            ADControl.getInstance().IsShow = false;
            if (paras.Equals("close"))
            {
                ADControl.getInstance().showBanner(ADALIGN.TOP);
                ADControl.getInstance().IsCanShowRest = true;
                GameObject.Destroy(panelExit);
            }
            else if (paras.Equals("quit"))
            {
                ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;
                Application.LoadLevel("menu");
            }
        });
    }

    // 点击模式切换按钮
    void onButtonMode()
    {
        AudioManagerScript.getInstance().playButton();
        // Unsubscribes before loading "game12_1", like the quit path of onButtonHome.
        ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;
        Application.LoadLevel("game12_1");
    }
}
