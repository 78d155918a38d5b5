/*
 * Reads the dress config text from Resources the first time ConfigHolder is read and keeps the
 * parsed holder on this instance for later reads, while LoadConfig parses any config path afresh
 * on each call and keeps nothing.
 */
using CocoPlay;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// App-wide access to the game's asset config. The dress config is read once, on first use,
    /// from resources/config/dress_config.json.
    /// </summary>
    public class CocoAssetControl
    {
        public const string DressConfigPath = "config/dress_config";

        private CocoAssetConfigHolder m_ConfigHolder;

        public CocoAssetConfigHolder ConfigHolder
        {
            get
            {
                // A missing file still gives a non-null empty holder, so a failed load is kept and
                // not tried again on later reads.
                if (m_ConfigHolder == null)
                {
                    m_ConfigHolder = LoadConfig(DressConfigPath);
                }
                return m_ConfigHolder;
            }
        }

        /// <summary>
        /// The path is taken relative to a Resources folder, without a file extension, as
        /// Resources.Load expects.
        /// </summary>
        public static CocoAssetConfigHolder LoadConfig(string path)
        {
            TextAsset text = Resources.Load<TextAsset>(path);
            if (text == null)
            {
                Debug.LogError("CocoAssetControl: no config at resources/" + path);
                return new CocoAssetConfigHolder();
            }
            return CocoAssetConfigHolder.Parse(text.text);
        }
    }
}
