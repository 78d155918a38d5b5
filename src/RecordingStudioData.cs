using System.Collections.Generic;

/// <summary>
/// One recording: role, instrument, music, outfit ids and the RSInsOperateData list that is
/// replayed through the UI. The defaults are a total time of 10 and the role "Cheer". For a clap, a
/// press record sets pressDown or pressUp, and a click record sets clicked and carries the cheer
/// clip name in animParaName.
/// </summary>
public class RSVideoData : CommonVideoData
{
    /// <summary>
    /// The audio start player time.
    /// </summary>
    public float audioStartTimeByPlayer;
    /// <summary>
    /// The total time.
    /// </summary>
    public float totalTime = 10;
    /// <summary>
    /// The index of the role.
    /// </summary>
    public string roleId = "Cheer";
    /// <summary>
    /// The index of the instrument.
    /// </summary>
    public string instrumentId = string.Empty;
    /// <summary>
    /// The background music.
    /// </summary>
    public string bgMusic = string.Empty;
    /// <summary>
    /// The clothes dress IDS.
    /// </summary>
    public List<string> allDressIdsList = new List<string>();
    /// <summary>
    /// The ins operate record list.
    /// </summary>
    public List<RSInsOperateData> insOperateRecordList = new List<RSInsOperateData>();
}

/// <summary>
/// RS ins data.
/// </summary>
public class RSInsOperateData
{
    /// <summary>
    /// The index of the clip.
    /// </summary>
    public int clipIndex;
    /// <summary>
    /// The operation type.
    /// </summary>
    public RSInsType operationType = RSInsType.clap;
    /// <summary>
    /// The operation time.
    /// </summary>
    public float operationTime = 6666;
    /// <summary>
    /// 是否点击
    /// </summary>
    public bool clicked;
    /// <summary>
    /// 是否按下state
    /// </summary>
    public bool pressDown;
    /// <summary>
    /// 是否抬起
    /// </summary>
    public bool pressUp;
    /// <summary>
    /// 是否拖动
    /// </summary>
    public bool dragged;
    /// <summary>
    /// The rotate angle.
    /// </summary>
    public float rotateAngle;
    /// <summary>
    /// 音高参数(0~1)
    /// </summary>
    public float pitchValue = 0.5f;
    /// <summary>
    /// 旋转速度
    /// </summary>
    public float rotateSpeed = 100;
    /// <summary>
    /// anim的state
    /// </summary>
    public string animState = string.Empty;
    /// <summary>
    /// The name of the animation parameter.
    /// </summary>
    public string animParaName = string.Empty;
    /// <summary>
    /// The animation parameter value.
    /// </summary>
    public float animParaValue;
    /// <summary>
    /// The animation time.
    /// </summary>
    public float animTime;
}
