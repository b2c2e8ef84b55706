/*
 * Frees the entry's sprite together with its texture, then clears the field, so a second dispose
 * call does nothing.
 */
using UnityEngine;

/// <summary>
/// 一条原生广告：图片地址、图片、序号、是否已展示
/// </summary>
public class NativeInfoBlock
{
    public string imageUrl = string.Empty;

    public Sprite image;

    public int index;

    public bool isShow;

    public void dispose()
    {
        if (image != null)
        {
            Object.Destroy(image.texture);
            Object.Destroy(image);
        }
        image = null;
    }
}
