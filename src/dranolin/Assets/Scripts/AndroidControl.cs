/*
 * Forwards calls by name to the current Android activity, which is found through the UnityPlayer
 * class. Off Android every call returns at once, with an empty string or false as its result. On
 * Android any exception from the bridge is logged and swallowed, and the same empty string or
 * false is returned. The named wrappers each pass their arguments unchanged to SafeCall under a
 * fixed Java method name, so a wrapper's caller never sees a failure.
 */
using UnityEngine;
using System;

/// <summary>
/// 调用Android Activity（广告SDK）的桥，调用失败只记日志
/// </summary>
public static class AndroidControl
{
    /// <summary>
    /// 是否为不带SDK的纯净版
    /// </summary>
    public static bool isClear = false;

    /// <summary>
    /// The activity is looked up anew on every call rather than cached, so each call reaches
    /// whatever activity is current at that moment.
    /// </summary>
    private static AndroidJavaObject getActivity()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        return jc.GetStatic<AndroidJavaObject>("currentActivity");
    }

    /// <summary>
    /// The args are passed to the Java method in order, so ShowBanner("TOP", 50) becomes
    /// showBanner("TOP", 50) on the activity; with no extra args, as in DestroyBanner, the method
    /// is called with none.
    /// </summary>
    public static void SafeCall(string method, params object[] args)
    {
        if (Application.platform != RuntimePlatform.Android) return;
        try
        {
            getActivity().Call(method, args);
        }
        catch (Exception e)
        {
            Debug.Log("SafeCall " + method + " error: " + e.Message);
        }
    }

    /// <summary>
    /// A null from Java is mapped to the empty string, so callers get the same value for "off
    /// Android", "failed" and "returned nothing".
    /// </summary>
    public static string SafeCall_Return(string method)
    {
        if (Application.platform != RuntimePlatform.Android) return string.Empty;
        try
        {
            string str = getActivity().Call<string>(method);
            return str == null ? string.Empty : str;
        }
        catch (Exception e)
        {
            Debug.Log("SafeCall_Return " + method + " error: " + e.Message);
            return string.Empty;
        }
    }

    /// <summary>
    /// False stands for off Android, for a failed call and for a real false alike, so callers
    /// cannot tell these apart.
    /// </summary>
    public static bool SafeCall_Return_Bool(string method)
    {
        if (Application.platform != RuntimePlatform.Android) return false;
        try
        {
            return getActivity().Call<bool>(method);
        }
        catch (Exception e)
        {
            Debug.Log("SafeCall_Return_Bool " + method + " error: " + e.Message);
            return false;
        }
    }

    public static void InitAD(string objName)
    {
        SafeCall("initAD", objName);
    }

    public static void ShowBanner(string align)
    {
        SafeCall("showBanner", align);
    }

    /// <summary>
    /// The overload with top adds it as a second, integer argument to the same Java method.
    /// </summary>
    public static void ShowBanner(string align, int top)
    {
        SafeCall("showBanner", align, top);
    }

    public static void ShowBannerDelegate(string align)
    {
        SafeCall("showBannerDelegate", align);
    }

    public static void ShowBannerDelegate(string align, int top)
    {
        SafeCall("showBannerDelegate", align, top);
    }

    public static void HideBanner(bool isHide)
    {
        SafeCall("hideBanner", isHide);
    }

    public static void DestroyBanner()
    {
        SafeCall("destroyBanner");
    }

    public static void ShowNativeDelegate()
    {
        SafeCall("showNativeDelegate");
    }

    public static void CloseNativeAndroid()
    {
        SafeCall("closeNativeAndroid");
    }

    public static void ClickNativeAdReport(int index)
    {
        SafeCall("clickNativeAdReport", index);
    }

    public static void ShowNativeAdReport(int index)
    {
        SafeCall("showNativeAdReport", index);
    }

    /// <summary>
    /// 统计事件
    /// </summary>
    public static void Statistics(string key, string value)
    {
        SafeCall("statistics", key, value);
    }

    /// <summary>
    /// 打开微信小程序
    /// </summary>
    public static void OpenS(string id, string path)
    {
        SafeCall("openS", id, path);
    }
}
