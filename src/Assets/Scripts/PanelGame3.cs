/*
 * Runs an instrument-style play screen. While the mouse button is held, Update casts a ray from
 * the cursor each frame. When it reaches a new object tagged "item", onDownItem casts a second ray
 * against the "down" layer to choose a clip, plays it on a temporary AudioSource and floats a
 * yinfu sprite upward. Start turns on the top banner and rest popups and subscribes
 * onPanelRestShow. Each popup panel hides the banner and blocks rest popups while open, and its
 * close callback restores them; onPanelRestShow is unsubscribed before "menu" or "game3_1" is
 * loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class PanelGame3 : MonoBehaviour {
    public GameObject panelExitInstantiate;
    public GameObject yinfuInstantiate;
    public GameObject bg;
    /// <summary>
    /// Item objects that Update can hit; the shown code reaches them only through raycasts.
    /// </summary>
    public GameObject[] items;
    /// <summary>
    /// One clip array per item number 1–4, indexed by the number of the "down" object under the
    /// cursor minus one.
    /// </summary>
    public AudioClip[] clip1s;
    public AudioClip[] clip2s;
    public AudioClip[] clip3s;
    public AudioClip[] clip4s;

    /// <summary>
    /// When true, Update ignores all mouse input.
    /// </summary>
    bool isPause;
    bool isCheck;
   
    /// <summary>
    /// preKey is the last item number played during the current press, so holding still on one item
    /// plays it only once.
    /// </summary>
    int nowKey;
    int preKey;

    public GameObject panelPayInstantiate;
    // Use this for initialization
    void Start()
    {
        init();

        // The banner and rest popups are switched on before subscribing, so a rest callback always
        // finds the banner already showing.
        ADControl.getInstance().IsCanShowRest = true;
        ADControl.getInstance().showBanner(ADALIGN.TOP);
        ADControl.getInstance().PanelRestShowCallBack += onPanelRestShow;
    }

    /// <summary>
    /// A "xiuxi" type opens the exit panel; any other type opens the pay panel with str. IsShow
    /// stays true until the panel answers.
    /// </summary>
    void onPanelRestShow(string type, string str)
    {
        ADControl.getInstance().hideBanner(true);
        ADControl.getInstance().IsCanShowRest = false;
        ADControl.getInstance().IsShow = true;
        if (type.Equals("xiuxi"))
        {
            GameObject panelExit = Instantiate(panelExitInstantiate);
            panelExit.GetComponent<PanelExit>().initDelegate("xiuxi", new PanelExit.panelClose((paras, paras2) =>
            {
                ADControl.getInstance().IsShow = false;

                // Only a "quit" answer closes this panel and restores the banner; other answers
                // leave it open.
                if (paras.Equals("quit"))
                {

                    ADControl.getInstance().showBanner(ADALIGN.TOP);
                    ADControl.getInstance().IsCanShowRest = true;
                    Destroy(panelExit);
                }
            }));
        }
        else
        {
            GameObject panelPay = Instantiate(panelPayInstantiate);
            panelPay.GetComponent<PanelPay>().initDelegate(str, string.Empty, new PanelPay.panelClose((paras, paras2) =>
            {
                ADControl.getInstance().IsShow = false;
                if (paras.Equals("close"))
                {
                    // The banner is restored only when the pay panel was opened with "backFromAD".
                    if (str.Equals("backFromAD"))
                    {
                        ADControl.getInstance().showBanner(ADALIGN.TOP);
                    }
                    ADControl.getInstance().IsCanShowRest = true;
                    Destroy(panelPay);
                }
            }));
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (!isPause)
        {
            if (Input.GetMouseButtonDown(0))
            {
                
                // Playing continues as a drag: every frame while the button is held, until it is
                // released.
                isCheck = true;
            }
            if (Input.GetMouseButtonUp(0))
            {
                // Releasing clears preKey so the next press can replay the same item.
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

                    GameObject gameObjectHit = hit.collider.gameObject;
                    if (gameObjectHit.tag.Equals("item"))
                    {
                        // Names like "t3" give key 3; a name that is not digits once "t" is
                        // removed makes int.Parse throw.
                        int key = int.Parse(gameObjectHit.name.Replace("t", string.Empty));
                        if (key == preKey)
                        {
                            return;
                        }
                        else
                        {   
                            preKey = key; 
                            tk2dUIItem item = gameObjectHit.GetComponent<tk2dUIItem>();
                            onDownItem(item);

                        }
                    }
                    else
                    {
                        // Passing over a non-item or empty space resets preKey, so sliding back
                        // onto the same item plays it again.
                        preKey = 0;
                    }
                }else
                {
                    preKey = 0;
                }
            }
        }
        
    }

    void onKeyCode(KeyCode kc)
    {
        // Escape acts like the home button.
        if (kc == KeyCode.Escape)
        {
            onButtonHome();
        }
    }

    void init()
    {
        keyMonitor.getInstance().CurrentReceiver = this.gameObject;
        // On screens wider than 16:9 only the width of bg is stretched.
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

    void onDownItem(tk2dUIItem item)
    {
       

        int itemNum = int.Parse(item.gameObject.name.Replace("t", string.Empty));
        int downNum = 0;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        // Masks the second ray to the "down" layer, whose object names must be plain numbers, e.g.
        // "3" gives downNum 3.
        LayerMask layerNum = 1 << LayerMask.NameToLayer("down");
        if (Physics.Raycast(ray, out hit, 200, layerNum.value))
        {
            GameObject gameObjectHit = hit.collider.gameObject;
            downNum = int.Parse(gameObjectHit.name);            
        }
        else
        {
            downNum = 0;
        }

        // Without a "down" hit nothing plays, and preKey is cleared so the same item fires once
        // the cursor reaches a down area.
        if (downNum == 0)
        {
            preKey = 0;
            return;
        }

        item.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
        // A fresh AudioSource per note lets notes overlap; waitToDestroy removes it after the clip
        // ends. Example: item 2 over down object 3 plays clip2s[2].
        AudioSource a = this.gameObject.AddComponent<AudioSource>();
        a.reverbZoneMix = 0;
        if (itemNum == 1)
        {
            a.clip = clip1s[downNum - 1];
        }
        else if (itemNum == 2)
        {
            a.clip = clip2s[downNum - 1];

        }else if (itemNum == 3)
        {
            a.clip = clip3s[downNum - 1];

        }else if (itemNum == 4)
        {

            a.clip = clip4s[downNum - 1];

        }
        a.Play();
        StartCoroutine(waitToDestroy(a));

        GameObject yinfu = Instantiate(yinfuInstantiate);
        // Integer Random.Range(1, 5) yields 1–4, so the sprite name is one of "10001" to "40001".
        yinfu.GetComponent<tk2dSprite>().SetSprite(Random.Range(1, 5) + "0001");
        yinfu.transform.localEulerAngles = new Vector3(0, 0, Random.Range(-20, 20));
        Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        p.z = 0;
        yinfu.transform.position = p;
        // With SetSpeedBased the second value is a speed: the note rises 2–4 units relative to its
        // start at 2–3 units per second, then is destroyed.
        yinfu.transform.DOLocalMoveY(Random.Range(2f, 4f), Random.Range(2f, 3f)).SetSpeedBased().SetRelative().OnComplete(() =>
            {
                Destroy(yinfu);
            });

    }

    IEnumerator waitToDestroy(AudioSource au)
    {
        // Waits 0.2 s past the clip length so the sound finishes before its source is removed.
        yield return new WaitForSeconds(au.clip.length + 0.2f);
        Destroy(au);
    }

    void onButtonHome()
    {
        AudioManagerScript.getInstance().playButton();

        ADControl.getInstance().hideBanner(true);
        ADControl.getInstance().IsCanShowRest = false;
        ADControl.getInstance().IsShow = true;
        GameObject panelExit = Instantiate(panelExitInstantiate);
        // "close" restores the banner and rest popups; "quit" unsubscribes and loads "menu"
        // without restoring them.
        panelExit.GetComponent<PanelExit>().initDelegate("fanhui", new PanelExit.panelClose((paras, paras2) =>
        {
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
        }));

    }

    void onButtonMode()
    {
        AudioManagerScript.getInstance().playButton();
        ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;
        Application.LoadLevel("game3_1");
    }
}
