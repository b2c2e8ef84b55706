/*
 * Runs the start screen: Start registers this object for Escape keys, scales the background, and
 * init sets audio from the Exchange flags, hides the optional buttons, subscribes to ADControl
 * events and requests the JSON data. ADControl's HomeButtonCallBack then shows or hides each
 * optional button and switches sound flags. onStart removes every singleton handler, pulses the
 * start button and then loads scene "menu"; Escape opens an exit panel whose quit destroys
 * ADControl and ends the application. A successful JSON result puts a random list entry on
 * buttonWX, which showWX opens.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class PanelMenu : MonoBehaviour
{

    public GameObject panelExitInstantiate;
    public GameObject start;
    public GameObject bg;

    public GameObject buttonIcon;
    public GameObject buttonParent;
    public GameObject buttonOma;
    public GameObject buttonApps;
    public GameObject buttonFeeds;
    /// <summary>
    /// Address passed to ShowFeeds by showFeeds.
    /// </summary>
    public string feed_url = string.Empty;

    public GameObject panelPayInstantiate;

    public GameObject buttonPay;

    public GameObject buttonWX;

    // Use this for initialization
    void Start()
    {
        setCurrentGO();
        UIAlignment();
        init();
        ADControl.getInstance().IsCanShowRest = true;
        ADControl.getInstance().showBanner(ADALIGN.TOP);
        ADControl.getInstance().PanelRestShowCallBack += onPanelRestShow;
    }

    /// <summary>
    /// Works like PanelHome's version, except that a second result of "1" also hides buttonPay: at
    /// any result of the exit panel, but only on "close" of the pay panel.
    /// </summary>
    void onPanelRestShow(string type, string str)
    {
        ADControl.getInstance().hideBanner(true);
        ADControl.getInstance().IsCanShowRest = false;
        ADControl.getInstance().IsShow = true;
        if (type.Equals("xiuxi"))
        {
            GameObject panelExit = Instantiate(panelExitInstantiate);

            panelExit.GetComponent<PanelExit>().initDelegate("xiuxi", delegate (string paras, string paras2) {
                if (paras2.Equals("1"))
                {
                    buttonPay.SetActive(false);
                }
                ADControl.getInstance().IsShow = false;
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

            panelPay.GetComponent<PanelPay>().initDelegate(str, string.Empty, delegate (string paras, string paras2) {
                ADControl.getInstance().IsShow = false;
                if (paras.Equals("close"))
                {
                    if (paras2.Equals("1"))
                    {
                        buttonPay.SetActive(false);
                    }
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

    }

    /// <summary>
    /// Reached through keyMonitor's SendMessage because setCurrentGO registered this object.
    /// </summary>
    void onKeyCode(KeyCode kc)
    {
        if (kc == KeyCode.Escape)
        {
            onQuit();
        }

    }

    void setCurrentGO()
    {

        keyMonitor.getInstance().CurrentReceiver = gameObject;

    }


    /// <summary>
    /// Only the x scale of bg changes, by UIadaptation.ScreenScale_Base16_9, when
    /// UIadaptation.IsScreenAbove16_9 is set.
    /// </summary>
    void UIAlignment()
    {

        if (UIadaptation.IsScreenAbove16_9)
        {

            bg.transform.localScale = new Vector3(UIadaptation.ScreenScale_Base16_9, 1.0f, 1.0f);

        }

    }

    void init()
    {
        ADControl.getInstance().initNative();
        // A loop count of -1 makes the 1.1 scale pulse repeat until onStart kills it.
        start.transform.DOScale(new Vector3(1.1f, 1.1f, 1f), 1.0f).SetLoops(-1, LoopType.Yoyo);

        if (Exchange.bgSound == 1)
        {

            AudioManagerScript.getInstance().playBG(true);

        }
        else
        {

            AudioManagerScript.getInstance().playBG(false);

        }

        // With effectSound 1, effect 1 is started through playEffectCommonTime with 5.0; effect 2
        // is stopped in both branches.
        if (Exchange.effectSound == 1)
        {

            AudioManagerScript.getInstance().playEffectCommonTime(1, 5.0f);
            AudioManagerScript.getInstance().stopEffectCommon(2);

        }
        else
        {

            AudioManagerScript.getInstance().stopEffectCommon(2);

        }

        // These stay hidden until onHomeButton reports them, so a missing callback leaves them
        // off.
        buttonIcon.SetActive(false);
        buttonParent.SetActive(false);
        buttonOma.SetActive(false);
        buttonApps.SetActive(false);
        buttonPay.SetActive(false);

        ADControl.getInstance().MiniGameCallBack += onMiniGame;
        ADControl.getInstance().HomeButtonCallBack += onHomeButton;

        // Subscribe before GetJson so an immediate replay of a SUCCESS state reaches
        // onJsonCallBack.
        MainJson.getInstance().Callback += onJsonCallBack;
        MainJson.getInstance().GetJson();
    }


    /// <summary>
    /// The handlers go first so the singletons hold no reference to this panel after the scene
    /// changes.
    /// </summary>
    void onStart()
    {
        MainJson.getInstance().Callback -= onJsonCallBack;
        ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;
        ADControl.getInstance().MiniGameCallBack -= onMiniGame;
        ADControl.getInstance().HomeButtonCallBack -= onHomeButton;

        // DOKill stops the endless pulse from init before the short one starts.
        start.transform.DOKill();

        float sx = start.transform.localScale.x;

        // Two yoyo loops of 0.1 go up to 1.1 times the current x scale and back, e.g. 1.05 to
        // 1.155, before the scene loads; y also uses the x value.
        start.transform.DOScale(new Vector3(sx * 1.1f, sx * 1.1f, 1f), 0.1f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
        {

            Application.LoadLevel("menu");

        });

        AudioManagerScript.getInstance().playButton();

        // Turning off the collider stops a second tap from restarting the pulse during the short
        // wait.
        start.GetComponent<BoxCollider>().enabled = false;

    }

    /// <summary>
    /// Opens the exit panel with "tuichu". A second result of "1" hides buttonPay; "close" restores
    /// the banner and rest panels; "quit" calls ADControl.Destroy and then Application.Quit without
    /// destroying the panel.
    /// </summary>
    void onQuit()
    {

        AudioManagerScript.getInstance().playButton();

        ADControl.getInstance().hideBanner(true);

        ADControl.getInstance().IsCanShowRest = false;

        ADControl.getInstance().IsShow = true;

        GameObject panelExit = Instantiate(panelExitInstantiate);

        panelExit.GetComponent<PanelExit>().initDelegate("tuichu", delegate (string paras, string paras2) {
            if (paras2.Equals("1"))
            {
                buttonPay.SetActive(false);
            }
            ADControl.getInstance().IsShow = false;
            if (paras.Equals("close"))
            {

                ADControl.getInstance().showBanner(ADALIGN.TOP);

                ADControl.getInstance().IsCanShowRest = true;

                Destroy(panelExit);



            }
            else if (paras.Equals("quit"))
            {
                ADControl.getInstance().Destroy();



                Application.Quit();

            }

        });

    }

    /// <summary>
    /// On "success" it clears the key receiver, so Escape reaches no object, stops effect 1 and
    /// removes every singleton handler; no scene is loaded here.
    /// </summary>
    void onMiniGame(string str)
    {

        if (str.Equals("success"))
        {
            keyMonitor.getInstance().CurrentReceiver = null;

            AudioManagerScript.getInstance().stopEffectCommon(1);

            MainJson.getInstance().Callback -= onJsonCallBack;

            ADControl.getInstance().MiniGameCallBack -= onMiniGame;

            ADControl.getInstance().PanelRestShowCallBack -= onPanelRestShow;

            ADControl.getInstance().HomeButtonCallBack -= onHomeButton;
        }

    }

    /// <summary>
    /// Each name is tested on its own, and all branches except "leftBottom" read obs[0] as the
    /// string "1" for on and any other value for off.
    /// </summary>
    void onHomeButton(string buttonName, params object[] obs)
    {
        if (buttonName.Equals("leftTop"))
        {

            if ((obs[0] as string).Equals("1"))
            {

                buttonParent.SetActive(true);

            }
            else
            {

                buttonParent.SetActive(false);

            }

        }

        if (buttonName.Equals("rightTop"))
        {

            if ((obs[0] as string).Equals("1"))
            {

                buttonOma.SetActive(true);

            }
            else
            {

                buttonOma.SetActive(false);

            }

        }

        if (buttonName.Equals("rightBottom"))
        {

            if ((obs[0] as string).Equals("1"))
            {

                buttonApps.SetActive(true);

            }
            else
            {

                buttonApps.SetActive(false);

            }

        }

        if (buttonName.Equals("leftBottom"))
        {

            // A non-null obs must hold a Sprite first; its factors are 99 divided by the texture
            // size, so a 198-pixel-wide texture gets x scale 0.5.
            if (obs != null)
            {
                Sprite sp = obs[0] as Sprite;

                buttonIcon.SetActive(true);

                float w = 99.0f / sp.texture.width;
                float h = 99.0f / sp.texture.height;

                buttonIcon.transform.Find("sprite").GetComponent<SpriteRenderer>().sprite = sp;
                buttonIcon.transform.Find("sprite").transform.localScale = new Vector3(w, h, 1.0f);
            }
            else
            {

                buttonIcon.SetActive(false);

            }

        }

        // Turning effects off also stops both effect channels at once; turning them on only sets
        // the flag for later playback.
        if (buttonName.Equals("effect"))
        {

            if ((obs[0] as string).Equals("1"))
            {

                Exchange.effectSound = 1;

            }
            else
            {

                Exchange.effectSound = 0;

                AudioManagerScript.getInstance().stopEffectCommon(1);
                AudioManagerScript.getInstance().stopEffectCommon(2);

            }

        }

        if (buttonName.Equals("bg"))
        {

            if ((obs[0] as string).Equals("1"))
            {

                Exchange.bgSound = 1;

                AudioManagerScript.getInstance().playBG(true);

            }
            else
            {

                Exchange.bgSound = 0;

                AudioManagerScript.getInstance().playBG(false);

            }

        }

        // On "1" the pay button shows only if ADControl reports no payment yet and allows the pay
        // offer; any other value hides it.
        if (buttonName.Equals("rightTop2"))
        {

            if ((obs[0] as string).Equals("1"))
            {
                if (!ADControl.getInstance().IsPay && ADControl.getInstance().IsShowPay)
                    buttonPay.SetActive(true);

            }
            else
            {

                buttonPay.SetActive(false);

            }

        }
    }

    /// <summary>
    /// Each show method plays the button sound and then forwards to ADControl.
    /// </summary>
    void showGameCenter()
    {

        AudioManagerScript.getInstance().playButton();

        ADControl.getInstance().ShowGameCenter();

    }

    void showGameRecommend()
    {

        AudioManagerScript.getInstance().playButton();

        ADControl.getInstance().ShowGameRecommend();
    }


    void showIconAD()
    {
        AudioManagerScript.getInstance().playButton();
        ADControl.getInstance().ShowIconAD();
    }

    void showParentsCenter()
    {
        AudioManagerScript.getInstance().playButton();
        ADControl.getInstance().ShowParentsCenter();
    }

    /// <summary>
    /// Rest panels are also switched off before the feeds open.
    /// </summary>
    void showFeeds()
    {
        ADControl.getInstance().IsCanShowRest = false;
        AudioManagerScript.getInstance().playButton();
        ADControl.getInstance().ShowFeeds(feed_url);
    }

    /// <summary>
    /// Opens the pay panel with "homeButton"; on "close" a second result of "1" hides buttonPay,
    /// and the banner and rest panels return.
    /// </summary>
    void onShowPay()
    {
        AudioManagerScript.getInstance().playButton();

        ADControl.getInstance().hideBanner(true);

        ADControl.getInstance().IsCanShowRest = false;

        ADControl.getInstance().IsShow = true;

        GameObject panelPay = Instantiate(panelPayInstantiate);

        panelPay.GetComponent<PanelPay>().initDelegate("homeButton", string.Empty, delegate (string paras, string paras2) {
            ADControl.getInstance().IsShow = false;

            if (paras.Equals("close"))
            {
                if (paras2.Equals("1"))
                {
                    buttonPay.SetActive(false);
                }
                ADControl.getInstance().showBanner(ADALIGN.TOP);

                ADControl.getInstance().IsCanShowRest = true;

                Destroy(panelPay);



            }

        });

    }

    /// <summary>
    /// index is drawn from 1 to Count inclusive, since the integer Random.Range excludes its upper
    /// bound, and counts down during the loop: with Count 4 and index 3 the third entry in
    /// enumeration order is picked. Unlike PanelHome, clicked and shown entries are not skipped,
    /// and pic1 is used; an empty list leaves the tile unchanged.
    /// </summary>
    void onJsonCallBack(State s)
    {

        if (s == State.SUCCESS && ADControl.getInstance().wxList != null)
        {

            int index = Random.Range(1, ADControl.getInstance().wxList.Count + 1);

            foreach (KeyValuePair<int, ADControl.WXxcxClass> wxs in ADControl.getInstance().wxList)
            {

                index--;

                if (index == 0)
                {

                    ADControl.WXxcxClass wa = wxs.Value;

                    buttonWX.GetComponent<Tile>().set(wa.id, wa.pic1, wa.path, wxs.Key);

                    break;

                }

            }

        }

    }

    /// <summary>
    /// Marks the tile's entry clicked in PlayerPrefs and in wxList, sends the "wxClick" statistic
    /// tagged with ShowType plus "_home", and then opens it with the tile's id and path.
    /// </summary>
    void showWX()
    {
        PlayerPrefs.SetInt(buttonWX.GetComponent<Tile>().id, 1);
        ADControl.getInstance().wxList[buttonWX.GetComponent<Tile>().listID].isClick = true;
        AndroidControl.Statistics("wxClick", ADControl.getInstance().ShowType + "_home");

        AndroidControl.OpenS(buttonWX.GetComponent<Tile>().id, buttonWX.GetComponent<Tile>().path);

    }

    /// <summary>
    /// Does nothing here, unlike PanelHome's version, which opens panelWX.
    /// </summary>
    void onTileDone()
    {
       
    }
}
