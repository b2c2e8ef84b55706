/*
 * Receives string commands, decodes them and relays them to the ADControl singleton for splash,
 * banner, native, icon, pay, sound and WeChat state, along with a few to other singletons and
 * PlayerPrefs. Downloads run as coroutines: native ad images are counted down in the shared
 * NativeCount so readiness is reported once the last one finishes, and icon downloads are tracked
 * per URL. An idle timer, built on Invoke and CancelInvoke of onShowExit, restarts on each touch
 * release and shows the rest or pay panel through PanelRestShowCallBack once the screen is
 * landscape. Mini-game asset bundles are loaded by URL or from streamingAssets, unloading the
 * previous one first.
 */
using UnityEngine;
using System.Collections;
using MyJson;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using System;

public class ADControlInterface : MonoBehaviour {
    public GameObject panelExitInstantiate;
    private int saveEffect;
    private int saveBG;
    /// <summary>
    /// Registers this object with ADControl and keeps it alive across scene loads, so handlers
    /// still answer after startMiniGame calls Application.LoadLevel; the editor feeds onChangeWX a
    /// sample config so WeChat setup runs without a device.
    /// </summary>
    void Awake()
    {
        ADControl.getInstance().init(gameObject);
        DontDestroyOnLoad(this);
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            this.onChangeWX("1|http://config.example/wx/main5.json");
        }
    }

    /// <summary>
    /// The getInstance call is made only so the UserData singleton is created at startup; its
    /// result is discarded.
    /// </summary>
    void Start() {
        Application.runInBackground = false;

        UserData.getInstance();
    }

    IEnumerator test()
    {
        WWW www = new WWW("http://ads.example/AD/webp.webp");
        while (!www.isDone)
        {
            yield return (www);
        }
        if (www.error != null || www.texture == null)
        {
            Debug.Log(www.error);
        }
        else
        {
            Texture2D texture2d = null;
            if (www.texture.width == 8 && www.texture.height == 8)
            {
                Debug.Log("www.texture.width == 8");
                try
                {
                    WebP.Status status;
                    texture2d = WebP.Texture2DExt.CreateTexture2DFromWebP(www.bytes, false, true, out status, scale: WebP.Texture2DExt.ScaleBy(1f));
                    Debug.Log(status.ToString());
                }
                catch
                {
                    texture2d = null;
                    Debug.Log("catch");
                }
            }
            else
            {
                texture2d = www.texture;
            }
            if (texture2d == null)
            {
                Debug.Log("t2d is null");
            }
        }
    }
    #region Splash
    /// <summary>
    /// "fail" and "close" both restart the idle timer, so the rest panel countdown begins only once
    /// the splash is gone; unknown states are ignored.
    /// </summary>
    public void onChangeSplashState(string state)
    {
        if (state.Equals("show"))
        {
            ADControl.getInstance().setSplashState(ADSTATE.SHOW);
        }
        else if (state.Equals("fail"))
        {
            ADControl.getInstance().setSplashState(ADSTATE.FAILED);

            this.stopTimer();
            this.startTimer();
        }
        else if (state.Equals("close"))
        {
            ADControl.getInstance().setSplashState(ADSTATE.CLOSE);

            this.stopTimer();
            this.startTimer();
        }
        else if (state.Equals("portrait"))
        {
            Screen.orientation = ScreenOrientation.Portrait;            
            ADControl.getInstance().setSplashState(ADSTATE.SHOW);
        }
    }
    #endregion
    #region Banner
    /// <summary>
    /// The argument is the banner height in screen pixels, with -1 for failure and 0 for closed. A
    /// repeat of the stored height returns at once, so the callback fires only on change.
    /// </summary>
    public void onChangeBannerState(string str)
    {
        int height = int.Parse(str);
        if (height == ADControl.getInstance().BannerHeight) return;

        ADControl.getInstance().BannerHeight = height;
        if (height == -1)
        {
            ADControl.getInstance().setBannerState(ADSTATE.FAILED, -1);
        }
        else if (height == 0)
        {
            ADControl.getInstance().setBannerState(ADSTATE.CLOSE, 0);
        }
        else {
            // Converts the pixel height into world units: if world origin sits at screen y 540 and
            // height is 100, screen point (x, 640) is mapped back and its world y is passed on as
            // the banner's top edge.
            Vector3 PosInScreen = Camera.main.WorldToScreenPoint(new Vector3(0, 0));
            Vector3 AfterSetPos = Camera.main.ScreenToWorldPoint(new Vector3(PosInScreen.x, PosInScreen.y+height, 0));
            ADControl.getInstance().setBannerState(ADSTATE.SHOW, AfterSetPos.y);
        }
    }
    /// <summary>
    /// Marks the next app pause/resume or banner close as caused by this click, so
    /// OnApplicationPause and onCloseBanner skip the usual rest panel and only clear the flag.
    /// </summary>
    public void onClickBanner(string str)
    {
        ADControl.getInstance().IsTempClose = true;
    }
    #endregion

    #region Native
    /// <summary>
    /// Previous natives are cleared first. "error" and "view" are control words; anything else must
    /// be a JSON object whose "exit" list holds entries with an "imageUrl". Any parse or key error
    /// reports not ready.
    /// </summary>
    public void onChangeNativeState (string json)
    {
        ADControl.getInstance().clearNatives();
        if (json.Equals("error"))
        {
            ADControl.getInstance().setNativeReady(false);
        }else if(json.Equals("view"))
        {
            ADControl.getInstance().setNativeView();
        }
        else {
            try {
                JsonNode_Object n = MyJson.MyJson.Parse(json) as JsonNode_Object;
                IList<IJsonNode> list = n["exit"].AsList();
                // NativeCount is set before any download starts so each getNativeImage can
                // decrement it and the last one to finish decides readiness.
                ADControl.getInstance().NativeCount = list.Count;
                if (list.Count == 0) ADControl.getInstance().setNativeReady(false);
                for (int i = 1; i <= list.Count; i++)
                {
                    string url = list[i-1].asDict()["imageUrl"].ToString();
                    // The zero-based index goes with each download because blocks are added to
                    // Natives in completion order, not list order.
                    this.StartCoroutine(getNativeImage(url, i - 1));
                }
            }
            catch (System.Exception)
            {
                ADControl.getInstance().setNativeReady(false);
            }
        }
    }
    /// <summary>
    /// Every path reaches the NativeCount decrement, including failed downloads and undecodable
    /// images, so the count always runs down to zero. Readiness is true when at least one image
    /// became a sprite.
    /// </summary>
    IEnumerator getNativeImage(string url, int index)
    {
        WWW www = new WWW(url);
        while (!www.isDone)
        {
            yield return (www);
        }
        Texture2D wwwTexture = www.error != null ? null : www.texture;
        if (www.error != null || wwwTexture == null)
        {
            
        }
        else
        {
            Texture2D texture2d = null;
            if (wwwTexture.width == 8 && wwwTexture.height == 8)
            {
                // The 8x8 texture is destroyed before decoding the raw bytes as WebP; a throw
                // during decoding leaves texture2d null and the entry is skipped.
                Destroy(wwwTexture);
                try
                {
                    WebP.Status status;
                    texture2d = WebP.Texture2DExt.CreateTexture2DFromWebP(www.bytes, false, true, out status, scale: WebP.Texture2DExt.ScaleBy(1f));
                }
                catch
                {
                    texture2d = null;
                }
            }
            else { texture2d = wwwTexture; }

            if (texture2d == null)
            {
                
            }
            else
            {
                Sprite t2s = Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), new Vector2(0.5f, 0.5f));
                NativeInfoBlock block = new NativeInfoBlock();
                block.imageUrl = url;
                block.image = t2s;
                block.index = index;
                ADControl.getInstance().Natives.Add(block);
            }
        }
        ADControl.getInstance().NativeCount--;
        if (ADControl.getInstance().NativeCount == 0)
        {
            if (ADControl.getInstance().Natives.Count > 0)
            {
                ADControl.getInstance().setNativeReady(true);
            }
            else ADControl.getInstance().setNativeReady(false); 
        }
    }
    #endregion

    #region 混淆代码，分离js和cs代码
    /// <summary>
    /// Encodes the string as UTF-8, hashes it with MD5 and writes each of the 16 bytes as two
    /// lowercase hex digits, giving a 32-character string; any failure is rethrown as a plain
    /// Exception carrying the inner message.
    /// </summary>
    public static string GetMD5HashFromString(string str)
    {
        try
        {
            byte[] bytes = System.Text.Encoding.GetEncoding("utf-8").GetBytes(str);
            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] data = md5.ComputeHash(bytes);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sb.Append(data[i].ToString("x2"));
            }
            return sb.ToString();
        }
        catch (System.Exception ex)
        {
            throw new System.Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
        }
    }
    #endregion

    public string debugNativeJson = string.Empty;

    /// <summary>
    /// Zero or negative values leave TouchTime unchanged; a non-numeric string makes int.Parse
    /// throw.
    /// </summary>
    public void onChangeIdleTime(string t)
    {
        int time = int.Parse(t);
        if (time > 0) {
            ADControl.getInstance().TouchTime = time;
        }
    }



    /// <summary>
    /// Pressing cancels the idle countdown and releasing restarts it, so the timer measures time
    /// since the last touch release; Escape or A also restarts it.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            this.stopTimer();
        }
        if (Input.GetMouseButtonUp(0))
        {
            this.stopTimer();
            this.startTimer();
        }
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.A))
        {
            this.stopTimer();
            this.startTimer();
        }

    }
    /// <summary>
    /// On resume, when both gates are open: a pending banner click is consumed and may lead to the
    /// pay panel if not paid and pay display is on; otherwise the rest panel is queued.
    /// IsCanShowRest is set false here and in onShowExit and onCloseBanner, and nothing in this
    /// class sets it back to true.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            this.stopTimer();
        }
        else
        {
            if (ADControl.getInstance().IsCanShowRest && ADControl.getInstance().IsCanShowExit) {
                if (ADControl.getInstance().IsTempClose)
                {
                    ADControl.getInstance().IsTempClose = false;
                    if (!ADControl.getInstance().IsPay && ADControl.getInstance().IsShowPay) {
                        this.stopTimer();
                        ADControl.getInstance().IsCanShowRest = false;
                        ADControl.getInstance().IsShow = true;
                        this.StartCoroutine(this.waitPay("backFromAD"));
                    }
                }
                else {
                    this.stopTimer();
                    ADControl.getInstance().IsCanShowRest = false;
                    ADControl.getInstance().IsShow = true;
                    this.StartCoroutine(this.wait());
                }
            }
        }
    }
    
    /// <summary>
    /// A TouchTime of zero or less disables the timer; callers always stop first so only one
    /// onShowExit is pending.
    /// </summary>
    void startTimer()
    {
        if (ADControl.getInstance().TouchTime > 0)
        {
            this.Invoke("onShowExit", ADControl.getInstance().TouchTime);
        }
    }
    void stopTimer()
    {
        this.CancelInvoke("onShowExit");
    }
    void onShowExit()
    {
        if (ADControl.getInstance().IsCanShowRest && ADControl.getInstance().IsCanShowExit)
        {
            ADControl.getInstance().IsCanShowRest = false;
            ADControl.getInstance().IsShow = true;
            this.StartCoroutine(this.wait());
        }
    }
    /// <summary>
    /// Yields every frame while the screen is portrait or square, so the rest panel is requested
    /// only in landscape.
    /// </summary>
    IEnumerator wait()
    {
        while (Screen.width <= Screen.height) {
            yield return null;
        }
        if (ADControl.getInstance().PanelRestShowCallBack != null)
        {
            ADControl.getInstance().PanelRestShowCallBack("xiuxi", string.Empty);
        }
    }

    /// <summary>
    /// Holds true while a URL is downloading and false once it finishes, so a repeat request is
    /// dropped only while a fetch is in flight.
    /// </summary>
    private Dictionary<string, bool> isDownloadingList = new Dictionary<string, bool>(); //判断资源是否正在下载
    public void getIconImage(string url) {
        if (isDownloadingList.ContainsKey(url))
        {
            if (isDownloadingList[url])
            {
                return;
            }
            else {
                isDownloadingList[url] = true;
                this.StartCoroutine(GetIconImage(url));
            }
        }
        else {
            isDownloadingList.Add(url, true);
            this.StartCoroutine(GetIconImage(url));
        }
    }

    /// <summary>
    /// On success the sprite is cached in IconSprites under its URL, replacing any older one, and
    /// sent to HomeButtonCallBack as "leftBottom"; failures just clear the in-flight flag.
    /// </summary>
    IEnumerator GetIconImage(string url)
    {
        WWW www = new WWW(url);
        while (!www.isDone)
        {
            yield return (www);
        }
        Texture2D wwwTexture = www.error != null ? null : www.texture;
        if (www.error != null || wwwTexture == null)
        {
            isDownloadingList[url] = false;
        }
        else
        {
            Sprite t2s = Sprite.Create(wwwTexture, new Rect(0, 0, wwwTexture.width, wwwTexture.height), new Vector2(0.5f, 0.5f)); ;
            ADControl.getInstance().IconSprites[url] = t2s;
            isDownloadingList[url] = false;
            if (ADControl.getInstance().HomeButtonCallBack != null) {
                ADControl.getInstance().HomeButtonCallBack("leftBottom",t2s);
            }
        }
    }

    //控制MinGame显示
    public void startMiniGame(string str)
    {
        string[] arr = str.Split('|');
        string mode = arr[1];
        string url = arr[0];
        if (ADControl.getInstance().MiniGameCallBack != null)
        {
            ADControl.getInstance().MiniGameCallBack("loading");
        }
        if (mode.Equals("buildin")) //从streamingAssetsPath里加载
        {
            if (ADControl.getInstance().currentMiniGameAB != null)
            {
                //释放上一个场景资源
                ADControl.getInstance().currentMiniGameAB.Unload(true);
            }
            this.StartCoroutine(this.loadMinGameStreamingAssets(url.Replace(".unity3d",string.Empty)));
        }
        else
        {
            if (ADControl.getInstance().currentMiniGameAB != null)
            {
                //释放上一个场景资源
                ADControl.getInstance().currentMiniGameAB.Unload(true);
            }
            int iPos = url.LastIndexOf('/') + 1;
            string sceneName = url.Substring(iPos);
            sceneName = sceneName.Replace(".unity3d", string.Empty);
            this.StartCoroutine(this.loadMinGamePath(url,sceneName));
        }
    }

    // 从streamingAssets里加载场景
    IEnumerator loadMinGameStreamingAssets(string sceneName)
    {
        string PathURL = string.Empty;
        if (Application.platform == RuntimePlatform.Android)
        {
            PathURL = Application.streamingAssetsPath + "/" + sceneName + ".unity3d";
        }
        else
        {
            PathURL = "file://" + Application.streamingAssetsPath + "/" + sceneName + ".unity3d";
        }
        WWW www = new WWW(PathURL);
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error);
            if (ADControl.getInstance().MiniGameCallBack != null)
            {
                ADControl.getInstance().MiniGameCallBack("failed");
            }
        }
        else {
            // The current level name is saved as "homeName" before switching; the bundle is kept
            // in ADControl so the next startMiniGame can unload it.
            PlayerPrefs.SetString("homeName", Application.loadedLevelName);
            ADControl.getInstance().currentMiniGameAB = www.assetBundle;
            if (ADControl.getInstance().MiniGameCallBack != null)
            {
                ADControl.getInstance().MiniGameCallBack("success");
            }
            Application.LoadLevel(sceneName);
        }
        www.Dispose();
    }
    IEnumerator loadMinGamePath(string path, string sceneName)
    {
        WWW www = new WWW(path);
        yield return www;
        if (www.error != null)
        {
            if (ADControl.getInstance().MiniGameCallBack != null)
            {
                ADControl.getInstance().MiniGameCallBack("failed");
            }
        }
        else
        {
            PlayerPrefs.SetString("homeName", Application.loadedLevelName);
            ADControl.getInstance().currentMiniGameAB = www.assetBundle;
            if (ADControl.getInstance().MiniGameCallBack != null)
            {
                ADControl.getInstance().MiniGameCallBack("success");
            }
            Application.LoadLevel(sceneName);
        }
        www.Dispose();
    }

    #region home按钮设置
    /// <summary>
    /// Stores the numeric setting under "omaEffect" before notifying, so int.Parse failure skips
    /// both; setBG does the same with "omaBG".
    /// </summary>
    public void setEffect(string str)
    {
        PlayerPrefs.SetInt("omaEffect", int.Parse(str));
        if (ADControl.getInstance().HomeButtonCallBack != null)
        {
            ADControl.getInstance().HomeButtonCallBack("effect", str);
        }
    }
    public void setBG(string str)
    {
        PlayerPrefs.SetInt("omaBG", int.Parse(str));
        if (ADControl.getInstance().HomeButtonCallBack != null)
        {
            ADControl.getInstance().HomeButtonCallBack("bg", str);
        }
    }

    /// <summary>
    /// "1" saves the current Exchange volumes and tells listeners both are 0; "0" writes the saved
    /// values back and sends them. A "0" with no earlier "1" restores the fields' initial 0s.
    /// </summary>
    public void setVideoMute(string isMute)
    {
        if (isMute.Equals("1"))
        {
            this.saveEffect = Exchange.effectSound;
            this.saveBG = Exchange.bgSound;
            if (ADControl.getInstance().HomeButtonCallBack != null)
            {
                ADControl.getInstance().HomeButtonCallBack("bg", "0");
                ADControl.getInstance().HomeButtonCallBack("effect", "0");
            }
        }
        else if (isMute.Equals("0"))
        {
            Exchange.effectSound = this.saveEffect;
            Exchange.bgSound = this.saveBG;
            if (ADControl.getInstance().HomeButtonCallBack != null)
            {
                ADControl.getInstance().HomeButtonCallBack("bg", this.saveBG.ToString());
                ADControl.getInstance().HomeButtonCallBack("effect", this.saveEffect.ToString());
            }
        }
    }

    public void onChangeHomeButton(string str)
    {
        ADControl.getInstance().setHomeButtonStr(str);
    }
    #endregion

    #region 支付相关
    /// <summary>
    /// Expects five underscore-separated fields: paid flag, show-pay flag, integer amount, contact
    /// and user id. Fewer fields or a non-numeric amount throws before any value is stored.
    /// </summary>
    public void onChangePay(string str)
    {
        string[] arr = str.Split('_');
        string isPay = arr[0];
        string isShowPay = arr[1];
        string payValue = arr[2];
        string payQQ = arr[3];
        string payID = arr[4];

        if (isPay.Equals("1")) ADControl.getInstance().IsPay = true;
        else ADControl.getInstance().IsPay = false;

        if (isShowPay.Equals("1")) ADControl.getInstance().IsShowPay = true;
        else ADControl.getInstance().IsShowPay = false;

        ADControl.getInstance().PayValue = int.Parse(payValue);
        ADControl.getInstance().PayQQ = payQQ;
        ADControl.getInstance().PayUserID = payID;
    }

    /// <summary>
    /// When a banner closes on an unpaid build with pay display on, a click-caused close just
    /// clears IsTempClose; any other close stops the idle timer and queues the pay panel tagged
    /// "closeBanner".
    /// </summary>
    public void onCloseBanner(string str)
    {
        if (!ADControl.getInstance().IsPay && ADControl.getInstance().IsShowPay && ADControl.getInstance().IsCanShowRest && ADControl.getInstance().IsCanShowExit )
        {
            if (ADControl.getInstance().IsTempClose)
            {
                ADControl.getInstance().IsTempClose = false;
            }
            else
            {
                this.stopTimer();
                ADControl.getInstance().IsCanShowRest = false;
                ADControl.getInstance().IsShow = true;
                this.StartCoroutine(this.waitPay("closeBanner"));
            }
        }
        
    }

    /// <summary>
    /// Like wait, holds until landscape, then asks for the "pay" panel with the tag saying what
    /// triggered it.
    /// </summary>
    IEnumerator waitPay(string t)
    {
        while (Screen.width <= Screen.height)
        {
            yield return null;
        }
        if (ADControl.getInstance().PanelRestShowCallBack != null)
        {
            ADControl.getInstance().PanelRestShowCallBack("pay",t);
        }
    }
    #endregion

    #region 微信
    /// <summary>
    /// Expects "flag|json" and needs both parts even when the flag is not "1". Only "1" stores the
    /// JSON source on MainJson and calls init; any other flag turns WeChat display off.
    /// </summary>
    public void onChangeWX(string wx)
    {
        string[] arr = wx.Split('|');
        string isShow = arr[0];
        string wxJson = arr[1];
        if (isShow.Equals("1"))
        {
            ADControl.getInstance().IsShowWX = true;
            MainJson.getInstance().OnlineJson = wxJson;
            MainJson.getInstance().init();
        }
        else
        {
            ADControl.getInstance().IsShowWX = false;
        }
    }
    public void onChangeWX_ID(string id)
    {
    }
    public void onChangeWX_PATH(string path)
    {
    }
    #endregion
}
