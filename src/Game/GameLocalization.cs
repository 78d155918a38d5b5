namespace Game
{
    using System.Collections.Generic;
    using LitJson;
    using UnityEngine;

    /// <summary>The game's texts by key, read once from the text table under resources/.</summary>
    public static class GameLocalization
    {
        private static Dictionary<string, string> texts;

        public static string Get(string key)
        {
            if (texts == null)
            {
                texts = JsonMapper.ToObject<Dictionary<string, string>>(Resources.Load<TextAsset>("config/localization").text);
            }
            return texts[key];
        }
    }
}
