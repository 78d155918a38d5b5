using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Loads dress item models by id under its own transform (instruments shown beside a role, ...).
    /// Loading is done at once: the callback runs before LoadItemDict returns.
    /// </summary>
    public class CocoDressItemLoader : MonoBehaviour
    {
        private readonly Dictionary<CocoDressItemHolder, List<GameObject>> m_ItemDict = new Dictionary<CocoDressItemHolder, List<GameObject>>();

        /// <summary>
        /// Loads each listed item and calls back with the items just loaded. With a role id the
        /// items are looked up in that role's config first; ids the config lacks are skipped with
        /// a warning.
        /// </summary>
        public void LoadItemDict(List<string> itemIds, Action<Dictionary<CocoDressItemHolder, List<GameObject>>> callback, string roleId = null)
        {
            var loaded = new Dictionary<CocoDressItemHolder, List<GameObject>>();
            if (itemIds != null)
            {
                foreach (string itemId in itemIds)
                {
                    CocoDressItemHolder holder = FindHolder(itemId, roleId);
                    if (holder == null)
                    {
                        Debug.LogWarning("CocoDressItemLoader: no dress item " + itemId);
                        continue;
                    }
                    if (loaded.ContainsKey(holder))
                    {
                        continue;
                    }
                    List<GameObject> models = holder.CreateModels(transform);
                    loaded.Add(holder, models);
                    m_ItemDict[holder] = models;
                }
            }
            if (callback != null)
            {
                callback(loaded);
            }
        }

        private static CocoDressItemHolder FindHolder(string itemId, string roleId)
        {
            CocoAssetConfigHolder config = CocoPlay.CocoRoot.GetInstance<CocoAssetControl>().ConfigHolder;
            if (!string.IsNullOrEmpty(roleId))
            {
                CocoRoleDressHolder roleHolder = config.GetRoleDressHolder(roleId);
                CocoRoleDressItemHolder item = roleHolder != null ? roleHolder.GetItemHolder(itemId) : null;
                if (item != null)
                {
                    return item.LinkedDressItemHolder;
                }
            }
            return config.GetDressItemHolder(itemId);
        }
    }
}
