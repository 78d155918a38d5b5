/// <summary>
/// The studio's parts and the kinds of recorded operation: the loops (with their buttons), the
/// turntables, the applause, the record button, the pitch slider and the animation state.
/// </summary>
public enum RSInsType
{
    player,
    bgMusic,
    piano,
    guitar,
    trumpet,
    drums,
    leftDisk,
    rightDisk,
    clap,
    clapCheer,
    recordStart,
    pitchSlider,
    animState
}
