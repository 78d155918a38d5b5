using System.Collections.Generic;

namespace ZenmeNia
{
    /// <summary>
    /// The table of audio ids and their clip names. A game subclass fills it in InitAudioDatas,
    /// which runs once, on the first look-up (or when a caller runs it first).
    /// </summary>
    public class CocoAudioBaseData
    {
        private readonly Dictionary<CocoAudioID, string[]> m_AudioDatas = new Dictionary<CocoAudioID, string[]>();
        private bool m_Inited;

        /// <summary>Adds the id → clip name entries; the base table is empty.</summary>
        public virtual void InitAudioDatas()
        {
        }

        /// <summary>Sets the clip names of an id (a later call for the same id replaces them).</summary>
        protected void AddAudioData(CocoAudioID audioID, string[] clipNames)
        {
            m_AudioDatas[audioID] = clipNames ?? new string[0];
        }

        private void EnsureInited()
        {
            if (m_Inited)
            {
                return;
            }
            m_Inited = true;
            InitAudioDatas();
        }

        /// <summary>All clip names of the id; empty for None or an id without entry.</summary>
        public string[] GetAudioNames(CocoAudioID audioID)
        {
            EnsureInited();
            return m_AudioDatas.TryGetValue(audioID, out var names) ? names : new string[0];
        }

        /// <summary>One clip name of the id: the only one, or a random one of several; null if none.</summary>
        public string GetAudioName(CocoAudioID audioID)
        {
            string[] names = GetAudioNames(audioID);
            if (names.Length == 0)
            {
                return null;
            }
            if (names.Length == 1)
            {
                return names[0];
            }
            return names[UnityEngine.Random.Range(0, names.Length)];
        }
    }
}
