using UnityEngine;

/// <summary>
/// 屏幕适配：以16:9设计尺寸为基准的缩放
/// </summary>
public static class UIadaptation
{
    /// <summary>
    /// 屏幕是否比16:9更宽
    /// </summary>
    public static bool IsScreenAbove16_9
    {
        get
        {
            return Screen.width * 9 > Screen.height * 16;
        }
    }

    /// <summary>
    /// 16:9的背景横向拉伸到屏幕所需的倍数
    /// </summary>
    public static float ScreenScale_Base16_9
    {
        get
        {
            return ((float)Screen.width / Screen.height) / (16f / 9f);
        }
    }

    /// <summary>
    /// 整体等比缩放：16:9的画面放进屏幕（比16:9窄时缩小，否则为1）
    /// </summary>
    public static float getOnly()
    {
        float s = ScreenScale_Base16_9;
        return s < 1f ? s : 1f;
    }

    /// <summary>
    /// 分轴缩放：x 横向拉满屏幕，y 纵向（与getOnly相同）
    /// </summary>
    public static Vector2 getXY()
    {
        return new Vector2(ScreenScale_Base16_9, getOnly());
    }
}
