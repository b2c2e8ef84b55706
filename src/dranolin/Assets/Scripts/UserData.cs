/*
 * A lazily created singleton whose constructor copies the saved effect and background settings
 * from PlayerPrefs into Exchange, leaving Exchange unchanged when a key is missing (read as -1) or
 * holds a negative value.
 */
using UnityEngine;

/// <summary>
/// 用户设置：读回SDK保存的音效和背景音乐开关（ADControlInterface.setEffect/setBG）
/// </summary>
public class UserData
{
    private static UserData ud;

    public static UserData getInstance()
    {
        if (ud == null)
        {
            ud = new UserData();
        }
        return ud;
    }

    private UserData()
    {
        int effect = PlayerPrefs.GetInt("omaEffect", -1);
        if (effect >= 0)
        {
            Exchange.effectSound = effect;
        }
        int bg = PlayerPrefs.GetInt("omaBG", -1);
        if (bg >= 0)
        {
            Exchange.bgSound = bg;
        }
    }
}
