/// <summary>
/// Declares small enums for circle shape, panel sound cues and play mode.
/// </summary>
public enum CircleTpye
{
    Ring = 0,
    Round = 1,
}

public enum PanelSoundName
{
    Out = 0,
    In = 1,
    Success = 2,
    Fail = 3,
    TargetIn = 4,
    TargetOut = 5,
}

public enum playMode
{
    Auto = 0,
    Hand = 1,
    None = 2,
}
