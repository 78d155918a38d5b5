using System.Collections.Generic;

namespace ZenmeNia
{
    /// <summary>
    /// What a rewarded video unlocked for a while, by key. The unlocks last until
    /// ClearTempUnlockFlags (GameGlobalData.ClearRvRelease).
    /// </summary>
    public class CommonRvStateModel
    {
        protected readonly HashSet<string> m_TempUnlocked = new HashSet<string>();

        public void ClearTempUnlockFlags()
        {
            m_TempUnlocked.Clear();
        }
    }

    /// <summary>Dress items unlocked for a while by a rewarded video, by item id.</summary>
    public class CocoDressStateModel : CommonRvStateModel
    {
    }

    /// <summary>App-wide record flags.</summary>
    public class CocoGlobalRecordModel
    {
        /// <summary>Set by the Map once the first-time guide flow has ended.</summary>
        public bool FirstTimeFlowOver { get; set; }

        /// <summary>Seconds the app has run in this session.</summary>
        public int GameDuration
        {
            get { return (int)UnityEngine.Time.unscaledTime; }
        }

        /// <summary>This session's number (1 at the first launch), counted in the record at start.</summary>
        public int SessionNumber { get; set; }

        /// <summary>The scenes entered in this session.</summary>
        public int FunnelSceneCount { get; set; }
    }
}
