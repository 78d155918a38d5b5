/*
 * Parse turns the dress JSON into lookups. It collects the role ids, then adds the shared scenes
 * and the role's own scenes to each role through AddScenes. AddScenes walks scene, category and
 * lock type, numbering each entry and linking it to an item holder. GetOrAddItem creates that
 * holder the first time an id appears and reuses it afterwards, so every role and scene listing
 * the id shares one holder. The two getters return null for a null or unknown id.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace ZenmeNia
{
    /// <summary>
    /// The dress config: every dress item by id, and per role its scenes, categories and items.
    /// Read from JSON of this shape (see resources/config/dress_config.json):
    /// <code>
    /// {
    ///   "roles": ["Cheer", ...],                              every role gets the shared scenes
    ///   "scenes": { "common": { "guitar": { "FreeForAll": [ids], "IAP": [ids] }, ... } },
    ///   "roleScenes": { "Cheer": { "common": { "basic": { "FreeForAll": [ids] } } } },
    ///   "items": { "id": { "icon": path, "models": [paths], "sprites": [paths], "coverLayer": [names] } }
    /// }
    /// </code>
    /// A category lists its ids under their DressLockType; order follows the lock types, then the
    /// list. An item left out of "items" gets icon "DressIcons/id", model "DressItems/id" and its
    /// icon as its one sprite.
    /// </summary>
    public class CocoAssetConfigHolder
    {
        public Dictionary<string, CocoRoleDressHolder> RoleDressHolderDic { get; } = new Dictionary<string, CocoRoleDressHolder>();
        /// <summary>
        /// One holder per item id; its category and data come from wherever the id is met first.
        /// </summary>
        public Dictionary<string, CocoDressItemHolder> DressItemHolderDic { get; } = new Dictionary<string, CocoDressItemHolder>();

        public CocoRoleDressHolder GetRoleDressHolder(string roleId)
        {
            CocoRoleDressHolder holder;
            // The null check comes first because Dictionary.TryGetValue throws on a null key.
            return roleId != null && RoleDressHolderDic.TryGetValue(roleId, out holder) ? holder : null;
        }

        public CocoDressItemHolder GetDressItemHolder(string itemId)
        {
            CocoDressItemHolder holder;
            return itemId != null && DressItemHolderDic.TryGetValue(itemId, out holder) ? holder : null;
        }

        public static CocoAssetConfigHolder Parse(string json)
        {
            var config = new CocoAssetConfigHolder();
            JsonData root = JsonMapper.ToObject(json);
            JsonData items = Member(root, "items");

            JsonData roles = Member(root, "roles");
            JsonData scenes = Member(root, "scenes");
            JsonData roleScenes = Member(root, "roleScenes");
            var roleIds = new List<string>();
            if (roles != null)
            {
                for (int i = 0; i < roles.Count; i++)
                {
                    roleIds.Add((string)roles[i]);
                }
            }
            // Roles named only in roleScenes are appended after the "roles" list; a role in both
            // is kept once.
            if (roleScenes != null)
            {
                foreach (string roleId in roleScenes.Keys)
                {
                    if (!roleIds.Contains(roleId))
                    {
                        roleIds.Add(roleId);
                    }
                }
            }

            foreach (string roleId in roleIds)
            {
                var roleHolder = new CocoRoleDressHolder { id = roleId };
                // Dictionary.Add throws if "roles" itself lists an id twice.
                config.RoleDressHolderDic.Add(roleId, roleHolder);
                config.AddScenes(roleHolder, scenes, items);
                // Role scenes come second, so their entries number after the shared ones in the
                // same category; a missing roleScenes or role gives null and adds nothing.
                config.AddScenes(roleHolder, Member(roleScenes, roleId), items);
            }
            return config;
        }

        private void AddScenes(CocoRoleDressHolder roleHolder, JsonData scenes, JsonData items)
        {
            if (scenes == null)
            {
                return;
            }
            foreach (string sceneId in scenes.Keys)
            {
                CocoRoleDressSceneHolder sceneHolder = roleHolder.GetOrAddSceneHolder(sceneId);
                JsonData categories = scenes[sceneId];
                foreach (string category in categories.Keys)
                {
                    JsonData locks = categories[category];
                    // Numbering continues from the category's current count, and ++order makes the
                    // first new entry count plus 1: with a count of 2 and one lock type listing
                    // [a, b], a and b get orders 3 and 4.
                    int order = sceneHolder.GetCategoryItemHolders(category).Count;
                    // Lock types are visited in the enum's value order; a JSON key matching no
                    // DressLockType name is never read.
                    foreach (DressLockType lockType in Enum.GetValues(typeof(DressLockType)))
                    {
                        JsonData ids = Member(locks, lockType.ToString());
                        if (ids == null)
                        {
                            continue;
                        }
                        for (int i = 0; i < ids.Count; i++)
                        {
                            string itemId = (string)ids[i];
                            sceneHolder.AddItem(new CocoRoleDressItemHolder
                            {
                                id = itemId,
                                category = category,
                                order = ++order,
                                lockType = lockType,
                                LinkedDressItemHolder = GetOrAddItem(itemId, category, Member(items, itemId)),
                            });
                        }
                    }
                }
            }
        }

        private CocoDressItemHolder GetOrAddItem(string itemId, string category, JsonData data)
        {
            // An existing holder is returned unchanged, so a later category or "items" entry for
            // the same id is ignored.
            CocoDressItemHolder holder = GetDressItemHolder(itemId);
            if (holder != null)
            {
                return holder;
            }

            holder = new CocoDressItemHolder
            {
                id = itemId,
                category = category,
                iconPath = Member(data, "icon") != null ? (string)data["icon"] : "DressIcons/" + itemId,
            };

            JsonData models = Member(data, "models");
            if (models == null)
            {
                holder.modelPaths.Add("DressItems/" + itemId);
            }
            else
            {
                for (int i = 0; i < models.Count; i++)
                {
                    holder.modelPaths.Add((string)models[i]);
                }
            }

            JsonData sprites = Member(data, "sprites");
            if (sprites == null)
            {
                holder.spriteHolders.Add(new CocoDressSpriteHolder { id = itemId, path = holder.iconPath });
            }
            else
            {
                for (int i = 0; i < sprites.Count; i++)
                {
                    string path = (string)sprites[i];
                    // Listed sprites get ids suffixed with their index: an item "x" with two
                    // sprites yields "x_0" and "x_1".
                    holder.spriteHolders.Add(new CocoDressSpriteHolder { id = itemId + "_" + i, path = path });
                }
            }

            JsonData layers = Member(data, "coverLayer");
            if (layers != null)
            {
                for (int i = 0; i < layers.Count; i++)
                {
                    // Enum.Parse reads each name case-sensitively and throws on an unknown name;
                    // the parsed layers are OR-ed into one value.
                    holder.CoverLayer |= (CocoDressCoverLayer)Enum.Parse(typeof(CocoDressCoverLayer), (string)layers[i]);
                }
            }

            // Registered only after all fields are filled; the lookup at the top ensures the id is
            // not present yet.
            DressItemHolderDic.Add(itemId, holder);
            return holder;
        }

        private static JsonData Member(JsonData data, string key)
        {
            // Null for null data, for non-object data such as an array, or for a missing key,
            // which lets callers pass absent sections straight through.
            return data != null && data.IsObject && data.ContainsKey(key) ? data[key] : null;
        }
    }
}
