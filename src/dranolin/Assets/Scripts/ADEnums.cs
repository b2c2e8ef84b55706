/// <summary>
/// 横幅对齐方式（名字作为文本发给SDK）
/// </summary>
public enum ADALIGN
{
    TOP,
    BOTTOM
}

/// <summary>
/// 广告状态
/// </summary>
public enum ADSTATE
{
    SHOW,
    CLOSE,
    FAILED,
    ABANDON,
    LOADING
}

/// <summary>
/// 加载状态
/// </summary>
public enum State
{
    NONE,
    LOADING,
    SUCCESS,
    FAIL
}

/// <summary>
/// 告诉SDK当前界面（名字作为文本发给SDK）
/// </summary>
public enum TableScreenEnum
{
    MAP,
    home,
    play
}

/// <summary>
/// 场景名
/// </summary>
public enum Scenes
{
    menu,
    game2_1
}

/// <summary>
/// tag名
/// </summary>
public enum tagState
{
    item
}

/// <summary>
/// 物体名
/// </summary>
public enum typeObj
{
    t,
    parent,
    piece,
    child
}

/// <summary>
/// layer名
/// </summary>
public enum layerTouch
{
    touch
}
