/*
 * Keeps one shared instance that forwards ad requests from the game to the static AndroidControl
 * bridge and passes the replies back to game code through events. The splash, banner and native
 * paths each register a callback first, then ask the bridge to act. When AndroidControl.isClear is
 * set, no request is made and an "error" or "fail" state is reported at once through the
 * ADControlInterface component. init must run before most other calls, because it stores the
 * GameObject and component that these paths use. Native ads follow a string state machine with a
 * 30 second cache, and the home-button flags are parsed from JSON and pushed to handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Security.Cryptography;
using MyJson;
using UnityEngine.UI;

/// <summary>
/// Singleton: the constructor is private, so getInstance returns the only instance.
/// </summary>
public class ADControl
{

    /// <summary>
    /// Target for JsonUtility.FromJsonOverwrite. A key missing from the JSON keeps its default
    /// here: righttop2 and menumiddle stay "0", the others stay empty. An empty leftbottom is not
    /// "0", so sendValue takes its icon branch for it.
    /// </summary>
    [System.Serializable]
    class HomeButtonClass
    {
        public string lefttop = string.Empty;

        public string righttop = string.Empty;

        public string leftbottom = string.Empty;

        public string rightbottom = string.Empty;

        public string righttop2 = "0";

        public string menumiddle = "0";

        public string url = string.Empty;
    }
    #region 构造
    private static ADControl adc = new ADControl();
    private ADControl()
    {

    }
    /// <summary>
    /// Both fields stay null until init runs. setGameReady, refleshNative and sendValue dereference
    /// adControlInterface on some branches, and setGameReady reads adControl.name.
    /// </summary>
    private GameObject adControl;
    private ADControlInterface adControlInterface;
    public static ADControl getInstance()
    {
        return adc;
    }
    /// <summary>
    /// 设置AD脚本得到隶属普通Object名称
    /// </summary>
    /// <param name="go"></param>
    public void init(GameObject go)
    {
        // The GameObject must carry an ADControlInterface component; otherwise GetComponent
        // returns null and later calls through adControlInterface throw.
        adControl = go;
        adControlInterface = adControl.GetComponent<ADControlInterface>();
        MainJson.getInstance().FilesDir = AndroidControl.SafeCall_Return("getFilesDir");
    }

    #endregion

    /// <summary>
    /// ad广告对象上带的脚本控件的名称（游戏框架用）
    /// </summary>
    /// <param name="name"></param>
    public void sendGoName(string name)
    {
        AndroidControl.SafeCall("getADControlName", name);
    }


    #region 闪屏与AD

    /// <summary>
    /// 闪屏的回调委托
    /// </summary>
    /// <param name="ads"></param>
    public delegate void splashDelegate(ADSTATE ads);

    /// <summary>
    /// setGameReady adds another handler on every call, so passing the same callback twice runs it
    /// twice for each splash state.
    /// </summary>
    public event splashDelegate spalshCallBack;


    public void setSplashState(ADSTATE ads)
    {
        if (spalshCallBack != null)
        {
            spalshCallBack(ads);
        }
    }


    #endregion


    #region 方法
    /// <summary>
    /// 游戏引擎告诉广告SDK游戏的所有信息已经描绘完毕
    /// </summary>
    public void setGameReady(splashDelegate cb)
    {
        // On both branches the callback is registered before the request or the "fail" report, so
        // any state sent back can reach it. Only Android with isClear unset sends a real request;
        // the editor and other platforms always get "fail".
        if (!AndroidControl.isClear)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                spalshCallBack += cb;
                // The GameObject's name goes to the bridge, presumably so replies can be addressed
                // to it; it must be unique in the scene.
                AndroidControl.InitAD(adControl.name);
            }
            else
            {
                spalshCallBack += cb;
                adControlInterface.onChangeSplashState("fail");
            }
        }
        else{
            spalshCallBack += cb;
            adControlInterface.onChangeSplashState("fail");
        }
    }

    #endregion


    #region 横幅

    /// <summary>
    /// In showBannerDelegate the float is a world-space y taken from the banner's pixel height; for
    /// CLOSE, FAILED and ABANDON it is 0.
    /// </summary>
    public delegate void bannerDelegate(ADSTATE ads, float bannerHeight);

    public event bannerDelegate bannerCallBack;

    /// <summary>
    /// Meaning by value: above 0 is the banner height in screen pixels, 0 is closed, and -1 and -2
    /// are both failures. Any other negative value produces no callback in showBannerDelegate.
    /// </summary>
    public int BannerHeight
    {
        get
        {
            return bannerHeight;
        }
        set
        {
            bannerHeight = value;
        }
    }

    private int bannerHeight;


    /// <summary>
    /// 显示横幅广告 靠顶部 
    /// </summary>
    public void showBanner(ADALIGN ada)
    {
        if (!AndroidControl.isClear)
        {
            AndroidControl.ShowBanner(ada.ToString());
        }
    }

    /// <summary>
    /// 显示横幅广告
    /// </summary>
    /// <param name="ada">对齐方式</param>
    /// <param name="top">顶部百分点</param>
    public void showBanner(ADALIGN ada, int top)
    {
        if (!AndroidControl.isClear)
        {
            AndroidControl.ShowBanner(ada.ToString(), top);
        }
    }

    /// <summary>
    /// 广告状态回调之后的代理方法
    /// </summary>
    /// <param name="ads"></param>
    /// <param name="bannerHeight"></param>
    public void showBannerDelegate(ADALIGN ada, int top, bannerDelegate bd, bool isCoverOther)
    {
        // With isCoverOther, earlier subscribers get ABANDON and are replaced by bd; otherwise bd
        // joins them. In both cases the current BannerHeight is then replayed to everyone
        // subscribed, before the bridge is asked to show the banner.
        if (isCoverOther)
        {
            if (bannerCallBack != null)
            {
                bannerCallBack(ADSTATE.ABANDON, 0);
            }
            bannerCallBack = bd;
        }
        else
        {
            bannerCallBack += bd;
        }
        if (BannerHeight > 0)
        {
            // Converts the pixel height to world units by moving up from the world origin in
            // screen space. Example: an orthographic camera of size 5 on a 1000 px screen centred
            // on the origin gives v.y = 500; with BannerHeight 150, 650 maps back to world y 1.5.
            // Camera.main must exist, or this throws.
            Vector3 v = Camera.main.WorldToScreenPoint(new Vector3(0, 0, 0));
            Vector3 n = Camera.main.ScreenToWorldPoint(new Vector3(v.x, v.y + (BannerHeight), 0));
            bannerCallBack(ADSTATE.SHOW, n.y);
        }
        else if (BannerHeight == 0)
        {
            bannerCallBack(ADSTATE.CLOSE, 0);
        }
        else if (BannerHeight == -1) // 读取json失败了，不再有别的广告，认为 广告请求失败
        {
            bannerCallBack(ADSTATE.FAILED, 0);
        }
        else if (BannerHeight == -2) //tab玩广告失败
        {
            bannerCallBack(ADSTATE.FAILED, 0);
        }
        if (!AndroidControl.isClear)
        {
            AndroidControl.ShowBannerDelegate(ada.ToString(), top);
        }
    }
    /// <summary>
    /// 广告状态回调之后的代理方法
    /// </summary>
    /// <param name="ads"></param>
    /// <param name="bannerHeight"></param>
    public void showBannerDelegate(ADALIGN ada, bannerDelegate bd, bool isCoverOther)
    {
        // Same as the overload above, except no top offset is sent to the bridge.
        if (isCoverOther)
        {
            if (bannerCallBack != null)
            {
                bannerCallBack(ADSTATE.ABANDON, 0);
            }
            bannerCallBack = bd;
        }
        else
        {
            bannerCallBack += bd;
        }
        if (BannerHeight > 0)
        {
            Vector3 v = Camera.main.WorldToScreenPoint(new Vector3(0, 0, 0));
            Vector3 n = Camera.main.ScreenToWorldPoint(new Vector3(v.x, v.y + (BannerHeight), 0));
            bannerCallBack(ADSTATE.SHOW, n.y);
        }
        else if (BannerHeight == 0)
        {
            bannerCallBack(ADSTATE.CLOSE, 0);
        }
        else if (BannerHeight == -1) // 读取json失败了，不再有别的广告，认为 广告请求失败
        {
            bannerCallBack(ADSTATE.FAILED, 0);
        }
        else if (BannerHeight == -2) //tab玩广告失败
        {
            bannerCallBack(ADSTATE.FAILED, 0);
        }
        if (!AndroidControl.isClear)
        {
            AndroidControl.ShowBannerDelegate(ada.ToString());
        }
    }
    /// <summary>
    /// 关闭广告监听
    /// </summary>
    /// <param name="bd"></param>
    public void closeBannerDelegate(bannerDelegate bd)
    {
        // Removes the handler only; no ABANDON is sent to it and the bridge is not told.
        bannerCallBack -= bd;
    }
    /// <summary>
    /// 销毁广告
    /// </summary>
    public void destroyBanner()
    {
        if (!AndroidControl.isClear)
        {
            AndroidControl.DestroyBanner();
        }
    }
    /// <summary>
    /// 隐藏广告
    /// </summary>
    /// <param name="isHide"></param>
    public void hideBanner(bool isHide = true)
    {
        if (!AndroidControl.isClear)
        {
            AndroidControl.HideBanner(isHide);
        }
    }
    /// <summary>
    /// 广告状态监听
    /// </summary>
    /// <param name="ads"></param>
    /// <param name="height"></param>
    public void setBannerState(ADSTATE ads, float height)
    {
        // Sends a banner state to all current subscribers; nothing happens when none are
        // registered.
        if (bannerCallBack != null)
        {
            bannerCallBack(ads, height);
        }
    }

    /// <summary>
    /// 判断当前广告是否是横幅广告
    /// </summary>
    /// <returns></returns>
    public bool hasBanner()
    {
        // Only positive heights count, so closed (0) and both failure codes (-1, -2) return false.
        if (BannerHeight > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    ///  游戏广告实际的位置
    /// </summary>
    /// <returns></returns>
    public float bannerRealHeight()
    {
        // Uses the same screen-to-world conversion as showBannerDelegate but does not check the
        // sign. A height of 0 returns the origin's own y, and negative codes give a point below
        // it.
        Vector3 v = Camera.main.WorldToScreenPoint(new Vector3(0, 0, 0));
        Vector3 n = Camera.main.ScreenToWorldPoint(new Vector3(v.x, v.y + (bannerHeight), 0));
        return n.y;

    }
    #endregion



    #region  原生广告

    /// <summary>
    /// 原生广告的回调 = (是否为空确保原生广告是否已经可以显示出来)
    /// </summary>
    /// <param name="nibs"></param>
    public delegate void nativeDelegate(ADSTATE ads, List<NativeInfoBlock> nibs);

    public event nativeDelegate nativeCallBack;

    /// <summary>
    /// Makes initNative a one-time call for the life of the instance.
    /// </summary>
    private bool isInitNative;

    /// <summary>
    /// Set when a load is requested, not when it finishes. The 30 second age in refleshNative
    /// therefore includes the download time.
    /// </summary>
    private float StartTime;

    /// <summary>
    /// 刷新原生
    /// </summary>
    public void refleshNative()
    {
        // Dispatches on NativeState. "none" starts a load, both download states just report
        // LOADING, and "ready" and "android" either expire or replay their result. Any other
        // string does nothing.
        if (NativeState.Equals("none"))
        {
            StartTime = Time.time;
            NativeState = "downloadjson";
            if (nativeCallBack != null)
            {
                nativeCallBack(ADSTATE.LOADING, null);
            }
            if (!AndroidControl.isClear)
            {
                AndroidControl.ShowNativeDelegate();
            }
            else
            {
                // With isClear set, no request is made; the interface is handed "error" in its
                // place.
                adControlInterface.onChangeNativeState("error");
            }
        }
        else if (NativeState.Equals("downloadjson"))
        {
            if (nativeCallBack != null)
            {
                nativeCallBack(ADSTATE.LOADING, null);
            }
        }
        else if (NativeState.Equals("downloadimage"))
        {
            if (nativeCallBack != null)
            {
                nativeCallBack(ADSTATE.LOADING, null);
            }
        }
        else if (NativeState.Equals("ready"))
        {
            float t_m = Time.time - StartTime;
            // Example: the load is requested at t=10 and becomes ready at t=14; a refresh at t=40
            // gives 30, which is at least 30, so the cache is dropped and reloaded.
            if (t_m >= 30f)  //表示缓存时间过长，需要更新
            {
                // Cleared before LOADING is sent, so the list a subscriber got with an earlier
                // SHOW is now empty.
                clearNatives();
                if (nativeCallBack != null)
                {
                    nativeCallBack(ADSTATE.LOADING, null);
                }
                StartTime = Time.time;
                NativeState = "downloadjson";
                if (!AndroidControl.isClear)
                {
                    AndroidControl.ShowNativeDelegate();
                }
                else
                {
                    adControlInterface.onChangeNativeState("error");
                }
            }
            else
            {
                if (nativeCallBack != null)
                {
                    nativeCallBack(ADSTATE.SHOW, Natives);
                }
            }
        }
        else if (NativeState.Equals("android"))
        {
            float t_m = Time.time - StartTime;
            if (t_m >= 30f)  //表示缓存时间过长，需要更新
            {
                clearNatives();
                if (nativeCallBack != null)
                {
                    nativeCallBack(ADSTATE.LOADING, null);
                }
                StartTime = Time.time;
                NativeState = "downloadjson";
                if (!AndroidControl.isClear)
                {
                    AndroidControl.ShowNativeDelegate();
                }
                else
                {
                    adControlInterface.onChangeNativeState("error");
                }
            }
            else
            {
                if (nativeCallBack != null)
                {
                    // The ad is being drawn by the Android side, so Unity-side subscribers are
                    // told to drop out.
                    nativeCallBack(ADSTATE.ABANDON, null);
                }
            }
        }
    }
    /// <summary>
    /// 初始化原生
    /// </summary>
    public void initNative()
    {
        // Only the first call has any effect. It sets "downloadjson" whatever the current state
        // is, and, unlike refleshNative, it sends no LOADING callback.
        if (!isInitNative)
        {
            isInitNative = true;
            StartTime = Time.time;
            NativeState = "downloadjson";
            if (!AndroidControl.isClear)
            {
                AndroidControl.ShowNativeDelegate();
            }
            else
            {
                adControlInterface.onChangeNativeState("error");
            }
        }
    }
    /// <summary>
    /// 原生广告代理调用
    /// </summary>
    /// <param name="nd"></param>
    public void showNativeDelegate(nativeDelegate nd, bool isCoverOther)
    {

        // Registers the same way as showBannerDelegate, then reports the current native state
        // once. Unlike refleshNative, "ready" is replayed here without the 30 second expiry check.
        if (isCoverOther)
        {
            if (nativeCallBack != null)
            {
                nativeCallBack(ADSTATE.ABANDON, null);
            }
            nativeCallBack = nd;
        }
        else
        {
            nativeCallBack += nd;
        }
        // With IsPay set, subscribers only ever see LOADING here and no load is requested;
        // NativeState is left unchanged.
        if (IsPay)
        {
            nativeCallBack(ADSTATE.LOADING, null);
            return;
        }
        if (NativeState.Equals("none"))
        {
            StartTime = Time.time;
            NativeState = "downloadjson";
            nativeCallBack(ADSTATE.LOADING, null);
            if (!AndroidControl.isClear)
            {
                AndroidControl.ShowNativeDelegate();
            }
            else
            {
                adControlInterface.onChangeNativeState("error");
            }
        }
        else if (NativeState.Equals("downloadjson"))
        {
            nativeCallBack(ADSTATE.LOADING, null);
        }
        else if (NativeState.Equals("downloadimage"))
        {
            nativeCallBack(ADSTATE.LOADING, null);
        }
        else if (NativeState.Equals("ready"))
        {
            nativeCallBack(ADSTATE.SHOW, Natives);
        }
        else if (NativeState.Equals("android"))
        {
            nativeCallBack(ADSTATE.ABANDON, null);
        }

    }
    /// <summary>
    /// 初始化原生广告数据
    /// </summary>
    public void clearNatives()
    {
        // Disposes every block and nulls its slot before clearing. getInstance() is this same
        // singleton, so this acts on the instance's own list.
        NativeCount = 0;
        NativeJson = string.Empty;
        if (getInstance().Natives.Count > 0)
        {
            for (int i = 1; i <= getInstance().Natives.Count; i++)
            {
                getInstance().Natives[i - 1].dispose();
                getInstance().Natives[i - 1] = null;
            }
        }
        getInstance().Natives.Clear();
    }
    /// <summary>
    /// 关闭原生监听
    /// </summary>
    /// <param name="nd"></param>
    public void closeNativeDelegate(nativeDelegate nd)
    {
        // The state stays "android" after the Android view is closed, so a later refresh replays
        // ABANDON until the 30 second expiry.
        nativeCallBack -= nd;
        if (NativeState.Equals("android"))
        {
            if (!AndroidControl.isClear)
            {
                AndroidControl.CloseNativeAndroid();
            }
        }
    }

    /// <summary>
    /// 设置原生广告状态
    /// </summary>
    public void setNativeReady(bool isHaveImage)
    {
        // Called with the load result. On failure the state goes back to "none" so the next
        // refresh starts a new load; subscribers get FAILED before the list is cleared.
        if (isHaveImage)
        {
            NativeState = "ready";
            if (nativeCallBack != null)
            {
                nativeCallBack(ADSTATE.SHOW, Natives);
            }
        }
        else
        {
            NativeState = "none";
            if (nativeCallBack != null)
            {
                nativeCallBack(ADSTATE.FAILED, null);
            }
            clearNatives();
        }
    }

    /// <summary>
    /// 设置原生广告CallBack状态
    /// </summary>
    public void setNativeView()
    {
        // Switches to the Android-drawn mode and tells current subscribers to abandon their own
        // display.
        NativeState = "android";
        if (nativeCallBack != null)
        {
            nativeCallBack(ADSTATE.ABANDON, null);
        }
    }


    private string nativeJson = string.Empty;

    /// <summary>
    /// The getter always returns this same list object, which is also what SHOW callbacks receive.
    /// clearNatives therefore empties the list that handlers are holding.
    /// </summary>
    private List<NativeInfoBlock> natives = new List<NativeInfoBlock>();

    public List<NativeInfoBlock> Natives
    {
        get
        {
            return natives;
        }
    }

    public string NativeJson
    {
        get
        {
            return nativeJson;
        }
        set
        {
            nativeJson = value;
        }
    }

    /// <summary>
    /// Compared with case-sensitive Equals. The public setter accepts any string, and an
    /// unrecognised value makes refleshNative and showNativeDelegate do nothing beyond registering.
    /// </summary>
    private string nativeState = "none"; // none : 未开始 ，// downloadjson（开始读取json） , downloadimage （开始读取图片） , ready （读取完全成功，可以请求展示） , android （android代码显示）

    public string NativeState
    {
        get
        {
            return nativeState;
        }
        set
        {
            nativeState = value;
        }
    }

    private int nativeCount;

    public int NativeCount
    {
        get
        {
            return nativeCount;
        }
        set
        {
            nativeCount = value;
        }
    }

    /// <summary>
    /// 点击原生广告界面的计数
    /// </summary>
    /// <param name="currentIndex"></param>
    public void clickNativeAdReport(int currentIndex)
    {
        if (!AndroidControl.isClear)
        {
            AndroidControl.ClickNativeAdReport(currentIndex);
        }
    }

    /// <summary>
    /// 显示广告界面的计数
    /// </summary>
    /// <param name="currentIndex"></param>
    public void showNativeAdReport(int currentIndex)
    {
        // Marks only the first block whose index matches. The bridge is told about the view even
        // when no block matches.
        if (Natives.Count > 0)
        {
            for (int i = 1; i <= Natives.Count; i++)
            {
                if (Natives[i - 1].index == currentIndex)
                {
                    Natives[i - 1].isShow = true;
                    break;
                }
            }
        }
        if (!AndroidControl.isClear)
        {
            AndroidControl.ShowNativeAdReport(currentIndex);
        }
    }
    #endregion

    #region  其余剩余广告


    private bool isCanShow;

    public bool IsCanShowRest
    {
        get
        {
            return isCanShow;
        }
        set
        {
            isCanShow = value;
        }
    }

    private bool isShow;

    public bool IsShow
    {
        get
        {
            return isShow;
        }
        set
        {
            isShow = value;
        }
    }

    public bool isTempClose;

    public bool IsTempClose
    {
        get
        {
            return isTempClose;
        }
        set
        {
            isTempClose = value;
        }
    }

    public float touchTime = 120;

    public float TouchTime
    {
        get
        {
            return touchTime;
        }
        set
        {
            touchTime = value;
        }
    }

    public delegate void panelRestShow(string type, string str);

    public event panelRestShow panelRestShowCallBack;

    /// <summary>
    /// Inside the class the event is a plain delegate field, so assigning through this setter
    /// replaces every existing subscriber instead of adding one.
    /// </summary>
    public panelRestShow PanelRestShowCallBack
    {
        get
        {
            return panelRestShowCallBack;
        }
        set
        {
            panelRestShowCallBack = value;
        }
    }

    /// <summary>
    /// Asks the bridge on every read; nothing is cached.
    /// </summary>
    public bool IsCanShowExit
    {
        get
        {
            return AndroidControl.SafeCall_Return_Bool("isShowRelax");
        }
    }

    /// <summary>
    /// 弹出游戏推荐中心
    /// </summary>
    public void ShowGameCenter()
    {
        if (!AndroidControl.isClear)
        {
            AndroidControl.SafeCall("showGameCenter");
        }
    }

    /// <summary>
    /// 弹出游戏推荐画面 （sdk游戏合辑，app推荐游戏）
    /// </summary>
    public void ShowGameRecommend()
    {
        if (!AndroidControl.isClear)
        {
            AndroidControl.SafeCall("showGameRecommend");
        }
    }

    /// <summary>
    /// 弹出ICON推荐 （感叹号图标广告和扣帽子广告）
    /// </summary>
    public void ShowIconAD()
    {
        if (!AndroidControl.isClear)
        {
            AndroidControl.SafeCall("showIconAD");
        }
    }

    /// <summary>
    /// 弹出家长中心 （sdk热门游戏，sdk游戏收藏列表，专区B，剩余广告,更多游戏）
    /// </summary>
    public void ShowParentsCenter()
    {
        if (!AndroidControl.isClear)
        {
            AndroidControl.SafeCall("showParentsCenter");
        }
    }


    /// <summary>
    /// 弹出爱奇艺
    /// </summary>
    public void ShowIqiyiVideo()
    {
        if (!AndroidControl.isClear)
        {
            AndroidControl.SafeCall("showIqiyiVideo");
        }
    }

    /// <summary>
    /// 判断右下角的视频广告是否为显示状态，返回 true 或者 false
    /// </summary>
    public bool CanShowVideo()
    {
        // Returns true only when the stored JSON has rightbottom exactly "1". An empty string, a
        // parse exception, or any other value such as "2" gives false. Unlike sendValue, this
        // reads the stored string on every platform.
        string state = HomeButtonStr;
        if (state.Equals(string.Empty))
        {
            return false;
        }
        try
        {
            HomeButtonClass hb = new HomeButtonClass();
            JsonUtility.FromJsonOverwrite(state, hb);
            string sc = hb.rightbottom;
            hb = null;
            if (sc.Equals("1"))
            {
                return true;
            }
            return false;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// ADSDK需要在game装载载体销毁的时候 调用此方法
    /// </summary>
    public void Destroy()
    {
        if (!AndroidControl.isClear)
        {
            AndroidControl.SafeCall("onDestroy");
        }
    }

    #endregion

    #region 小游戏广告


    public delegate void miniGame(string state);

    public event miniGame miniGameCallBack;

    /// <summary>
    /// Assignment replaces all subscribers, as with PanelRestShowCallBack.
    /// </summary>
    public miniGame MiniGameCallBack
    {
        get
        {
            return miniGameCallBack;
        }
        set
        {
            miniGameCallBack = value;
        }
    }

    /// <summary>
    /// 游戏当前加载的小游戏AssetBundle
    /// </summary>
    public AssetBundle currentMiniGameAB;

    /// <summary>
    /// Keyed by the icon source string from the bridge. sendValue only reads this cache; on a miss
    /// it passes the key to getIconImage.
    /// </summary>
    public Dictionary<string, Sprite> IconSprites
    {
        get
        {
            return spriteList;
        }
    }

    private Dictionary<string, Sprite> spriteList = new Dictionary<string, Sprite>();
    private string HomeButtonStr = string.Empty;

    /// <summary>
    /// Stores the JSON and immediately pushes the parsed flags to the home-button handlers.
    /// </summary>
    public void setHomeButtonStr(string str)
    {
        HomeButtonStr = str;
        sendValue();
    }

    /// <summary>
    /// Outside Android and iOS the stored JSON is ignored and a fixed all-"0" JSON is used. That
    /// JSON has no menumiddle or url keys, so they keep "0" and empty. Handlers get a flag string
    /// for most buttons, a flag plus url for rightTop2 and menumiddle, and a Sprite or null for
    /// leftBottom.
    /// </summary>
    private void sendValue()
    {
        string state = string.Empty;
        if (Application.platform == (RuntimePlatform.Android) || Application.platform == (RuntimePlatform.IPhonePlayer))
        {
            state = HomeButtonStr;
        }
        else
        {
            state = "{\"lefttop\":\"0\",\"righttop\":\"0\",\"leftbottom\":\"0\",\"rightbottom\":\"0\",\"righttop2\":\"0\"}";
        }
        if (state.Equals(string.Empty))
        {
            if (homeButtonCallBack != null)
            {
                homeButtonCallBack("leftTop", "0");
                homeButtonCallBack("rightTop", "0");
                homeButtonCallBack("rightBottom", "0");
                // A lone null literal binds to the params object[] itself, so the handler receives
                // obs == null rather than an array containing null.
                homeButtonCallBack("leftBottom", null);
                homeButtonCallBack("rightTop2", "0", string.Empty);
                homeButtonCallBack("menumiddle", "0", string.Empty);
            }
        }
        else
        {
            try
            {
                HomeButtonClass hb = new HomeButtonClass();
                JsonUtility.FromJsonOverwrite(state, hb);
                if (homeButtonCallBack != null)
                {
                    homeButtonCallBack("leftTop", hb.lefttop);
                    homeButtonCallBack("rightTop", hb.righttop);
                    homeButtonCallBack("rightBottom", hb.rightbottom);
                    homeButtonCallBack("rightTop2", hb.righttop2, hb.url);
                    homeButtonCallBack("menumiddle", hb.menumiddle, hb.url);
                    // When leftBottom is on, a cached sprite is sent at once. On a cache miss no
                    // leftBottom callback is made from here; the image request goes to the
                    // interface in its place.
                    if (hb.leftbottom.Equals("0"))
                    {
                        homeButtonCallBack("leftBottom", null);
                    }
                    else
                    {
                        string src = AndroidControl.SafeCall_Return("getIconSrc");
                        if (IconSprites.ContainsKey(src))
                        {
                            homeButtonCallBack("leftBottom", IconSprites[src]);
                        }
                        else
                        {
                            adControlInterface.getIconImage(src);
                        }
                    }
                }
                hb = null;
            }
            catch
            {
                if (homeButtonCallBack != null)
                {
                    homeButtonCallBack("leftTop", "0");
                    homeButtonCallBack("rightTop", "0");
                    homeButtonCallBack("rightBottom", "0");
                    homeButtonCallBack("leftBottom", null);
                    homeButtonCallBack("rightTop2", "0", string.Empty);
                    homeButtonCallBack("menumiddle", "0", string.Empty);
                }
            }
        }
    }

    public delegate void homeButton(string buttonName, params object[] obs);

    public event homeButton homeButtonCallBack;

    /// <summary>
    /// 需要回调登录之后触发的方法
    /// </summary>
    public homeButton HomeButtonCallBack
    {
        get
        {
            return homeButtonCallBack;
        }
        // The setter replays the current flags right away, so a newly assigned handler gets values
        // at once; no replay happens in the event's add accessor.
        set
        {
            homeButtonCallBack = value;
            sendValue();
        }
    }

    public void ShowFeeds(string url)
    {
        if (!AndroidControl.isClear)
        {
            AndroidControl.SafeCall("showFeeds", url);
        }
    }
    #endregion

    #region 微信跳转
    /// <summary>
    /// Target for FromJsonOverwrite. reShow holds a whole-number percentage that setWX parses, and
    /// isClick and isShow are local flags that setWX or callers set.
    /// </summary>
    public class WXxcxClass
    {
        public string id = string.Empty;
        public string pic1 = string.Empty;
        public string pic2 = string.Empty;
        public string path = string.Empty;
        public bool isClick;
        public string isForceOpen = "0";
        public string reShow = "0";
        public bool isShow;
    }

    /// <summary>
    /// Keyed from 1 to n in the order of the input list.
    /// </summary>
    public Dictionary<int, WXxcxClass> wxList = new Dictionary<int, WXxcxClass>();

    /// <summary>
    /// 组合WX列表 0 为关闭清空WX列表
    /// </summary>
    /// <param name="list"></param>
    public void setWX(IList<IJsonNode> list)
    {
        // The previous entries are always cleared, so an empty input list leaves wxList empty.
        if (wxList != null)
        {
            wxList.Clear();
        }
        int count = list.Count;
        for (int i = 1; i <= count; i++)
        {
            WXxcxClass wxx = new WXxcxClass();
            JsonUtility.FromJsonOverwrite(list[i - 1].ToString(), wxx);
            // An entry counts as clicked before when the int stored in PlayerPrefs under its id is
            // 1. Other entries are shown as not clicked.
            if (PlayerPrefs.GetInt(wxx.id, 0) != 1)
            {
                wxx.isClick = false;
            }
            else
            {
                // Random.Range with int arguments excludes the maximum, so ne is 1 to 100 and
                // reShow works as a percentage. Example: "30" re-shows the entry, with isClick
                // false and isForceOpen reset to "0", for ne 1 to 30, about 30% of the time. "0"
                // never re-shows it and "100" always does. A non-numeric reShow throws
                // FormatException and leaves the list partly built.
                int re = int.Parse(wxx.reShow);
                int ne = UnityEngine.Random.Range(1, 101);
                if (re >= ne)
                {
                    wxx.isClick = false;
                    wxx.isForceOpen = "0";
                }
                else
                {
                    wxx.isClick = true;
                }
            }
            wxList.Add(i, wxx);
        }
    }
    #endregion


    #region 不太规范的方法

    /// <summary>
    /// When true, showNativeDelegate reports only LOADING and requests nothing.
    /// </summary>
    public bool IsPay = false;

    public int PayValue = 2;

    public string PayQQ = "123456";

    public string PayUserID = "00000000";

    public bool IsShowPay;

    public bool IsShowWX;

    public string ShowType = "xcx";

    public string ShowLink = string.Empty;

    #endregion
}
