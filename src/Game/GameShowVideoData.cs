using System.Collections.Generic;

namespace Game
{
    /// <summary>One effect button press of a show: the effect pack and the seconds since the track began.</summary>
    public class ShowVideoOpreateInfo
    {
        public int effectPackIndx;
        public float time;
    }

    /// <summary>
    /// A saved show: the design choices, each role's dress ids and instrument by role id, and the
    /// effect presses in the order they were made.
    /// </summary>
    public class GameShowVideoData : CommonVideoData
    {
        public int designBgIndex;
        public int designFloorIndex;
        public int designLightIndex;
        public int designMusicIndex;
        public int designSoundIndex;
        public Dictionary<string, List<string>> allDressIdsList = new Dictionary<string, List<string>>();
        public Dictionary<string, string> instrumentIds = new Dictionary<string, string>();
        public List<ShowVideoOpreateInfo> recordOperateList = new List<ShowVideoOpreateInfo>();
    }
}
