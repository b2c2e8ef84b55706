// Stand-in for the game's Android activity (UnityPlayer.currentActivity) and the ad, billing and statistics SDK inside it:
// an SDK with nothing to show. Every call is written to the log ("SDK method(args)"); its answers reach the game's ad
// object by UnitySendMessage, delivered in a later frame. It never reports a purchase unless a test sets payAnswer.
using System;
using System.IO;
using UnityEngine;

namespace Android
{
    public static class Activity
    {
        /// <summary>The object that receives the SDK's answers, as the game named it (initAD, getADControlName).</summary>
        public static string receiver = "";
        /// <summary>What getIconSrc answers (the icon ad's picture address); tests may set it.</summary>
        public static string iconSrc = "";
        /// <summary>The onChangePay text ("isPay_isShowPay_value_qq_id") sent when the game asks to pay; null: no answer.</summary>
        public static string payAnswer;
        /// <summary>false: initAD gets no splash answer (tests then send it by hand).</summary>
        public static bool answerSplash = true;

        static Activity() { Engine.onReset += Reset; }

        /// <summary>The host calls this when the engine starts: the Java bridge then reaches this activity.</summary>
        public static void Install() { AndroidJavaObject.router = route; }

        public static void Reset() { receiver = ""; iconSrc = ""; payAnswer = null; answerSplash = true; }

        /// <summary>Unity's UnitySendMessage: the message arrives at the start of the next frame.</summary>
        public static void UnitySendMessage(string objectName, string method, string text) {
            Engine.Post(() => {
                GameObject go = GameObject.Find(objectName);
                if (go != null) go.SendMessage(method, text);
            });
        }

        static void answer(string method, string text) {
            if (receiver == "") return;
            Engine.Log("SDK answers " + method + "(" + text + ")");
            UnitySendMessage(receiver, method, text);
        }

        static object route(string className, string method, object[] args) {
            if (className != "currentActivity") throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            Engine.Log("SDK " + method + "(" + string.Join(", ", args) + ")");
            switch (method) {
                case "initAD":
                    receiver = (string)args[0];
                    if (answerSplash) answer("onChangeSplashState", "fail");
                    return null;
                case "getADControlName":
                    receiver = (string)args[0];
                    return null;
                case "showBanner": case "showBannerDelegate": case "hideBanner": case "destroyBanner":
                    answer("onChangeBannerState", "0");
                    return null;
                case "showNativeDelegate":
                    answer("onChangeNativeState", "error");
                    return null;
                case "pay":
                    if (payAnswer != null) answer("onChangePay", payAnswer);
                    return null;
                case "isShowRelax":
                    return true;
                case "getFilesDir":
                    string dir = Path.Combine(Application.persistentDataPath, "files");
                    Directory.CreateDirectory(dir);
                    return dir;
                case "getIconSrc":
                    return iconSrc;
                case "closeNativeAndroid": case "clickNativeAdReport": case "showNativeAdReport": case "statistics":
                case "openS": case "showGameCenter": case "showGameRecommend": case "showIconAD": case "showParentsCenter":
                case "showIqiyiVideo": case "showFeeds": case "onDestroy": case "showTableScreen": case "showExitAD":
                    return null;
                default:
                    throw new AndroidJavaException("java.lang.NoSuchMethodError: " + method);
            }
        }
    }
}
