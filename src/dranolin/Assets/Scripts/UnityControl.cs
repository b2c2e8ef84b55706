/*
 * Each method passes straight to AndroidControl: both notices go through SafeCall by call name,
 * the screen one adding its name, and Statistics forwards key and value.
 */
using UnityEngine;

/// <summary>
/// 游戏框架向SDK发送的界面通知（经AndroidControl调用同一个Activity）
/// </summary>
public static class UnityControl
{
    public static bool isSDK;

    public static void SendShowTableScreen(string screen)
    {
        AndroidControl.SafeCall("showTableScreen", screen);
    }

    public static void SendShowExitAD()
    {
        AndroidControl.SafeCall("showExitAD");
    }

    public static void Statistics(string key, string value)
    {
        AndroidControl.Statistics(key, value);
    }
}
