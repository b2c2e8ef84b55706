/*
 * Static fields act as game state shared across scenes: current map and canvas names, the sound
 * switches read by the audio code, the XOR key set at startup, and the target scene along with the
 * home object to notify.
 */
using UnityEngine;
using DG.Tweening;


public class Exchange {
    public static string MapName = "map1";            //当前的地图
    public static string CanvasName = "game0";        //当前的画布名
    public static string CanvasDone = "game0";        //当前已经完成的画布名

    public static GameObject visibleGO;               //可见的物件
    public static int bgSound = 1;                    //背景音乐 大本营
    /// <summary>
    /// AudioManagerScript plays effects only when this is exactly 1.
    /// </summary>
    public static int effectSound = 1;                //音效

    public static bool isShowProductIcon;             
    public static bool isPlayMovie;
    public static bool isShowAll;

    public static string all2ToB = "Exchange";        //全局用于加密音效的XOR密钥
    public static int maxCanvasMap = 13;             //根据地图  画布可用数量
    public static int currentItem = 1;

    public static GameObject home;                    //进入场景前的主页物件，场景语音播完后通知它 onGoScene
    public static string SceneName;                   //要进入的场景名
}
