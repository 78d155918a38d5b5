using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>One dress item worn by a role, with its models.</summary>
    public class CocoDressItemModelSet
    {
        private bool m_IsActive = true;

        public CocoDressItemModelSet(CocoDressItemHolder itemHolder, string category, List<GameObject> models)
        {
            ItemHolder = itemHolder;
            Category = category;
            Models = models;
        }

        public CocoDressItemHolder ItemHolder { get; private set; }

        public string Category { get; private set; }

        public List<GameObject> Models { get; private set; }

        /// <summary>The renderers of the item's models (each model has at least one).</summary>
        public List<Renderer> ItemRenderers
        {
            get
            {
                var renderers = new List<Renderer>();
                Models.ForEach(model =>
                {
                    if (model != null)
                    {
                        renderers.AddRange(model.GetComponentsInChildren<Renderer>(true));
                    }
                });
                return renderers;
            }
        }

        /// <summary>Shows or hides the item's models; the item stays worn.</summary>
        public bool IsActive
        {
            get { return m_IsActive; }
            set
            {
                m_IsActive = value;
                Models.ForEach(model =>
                {
                    if (model != null)
                    {
                        model.SetActive(value);
                    }
                });
            }
        }

        internal void DestroyModels()
        {
            Models.ForEach(model =>
            {
                if (model != null)
                {
                    UnityEngine.Object.Destroy(model);
                }
            });
            Models.Clear();
        }
    }

    /// <summary>
    /// A role's dress: the items it wears, one per category except the "basic" body parts, with
    /// their models under the role's model; plus loose objects kept by key.
    /// </summary>
    public class CocoRoleDress
    {
        public const string BasicCategory = "basic";

        private readonly List<CocoDressItemModelSet> m_Items = new List<CocoDressItemModelSet>();
        private readonly Dictionary<string, GameObject> m_Objects = new Dictionary<string, GameObject>();

        public CocoRoleDress(CocoRoleEntity owner, CocoRoleDressHolder dressHolder, Transform modelRoot)
        {
            Owner = owner;
            DressHolder = dressHolder ?? new CocoRoleDressHolder { id = owner != null ? owner.RoleId : null };
            ModelRoot = modelRoot;
        }

        /// <summary>Called after an item is added or removed.</summary>
        public event Action<CocoRoleDress> Changed;

        public CocoRoleEntity Owner { get; private set; }

        /// <summary>The role's dress config.</summary>
        public CocoRoleDressHolder DressHolder { get; private set; }

        public Transform ModelRoot { get; private set; }

        /// <summary>
        /// Puts the item on (a no-op when worn already); another item of its category comes off,
        /// except in the "basic" category. An id the config lacks is skipped with a warning.
        /// </summary>
        public void AddDressItem(string itemId, Action<CocoDressItemModelSet> callback = null)
        {
            CocoDressItemModelSet worn = GetDressItem(itemId);
            if (worn == null)
            {
                string category;
                CocoDressItemHolder holder = FindItemHolder(itemId, out category);
                if (holder == null)
                {
                    Debug.LogWarning("CocoRoleDress: no dress item " + itemId);
                    return;
                }
                if (category != BasicCategory)
                {
                    GetDressItemsByCategory(category).ForEach(item => RemoveItem(item));
                }
                List<GameObject> models = holder.CreateModels(ModelRoot);
                models.ForEach(model =>
                {
                    // A worn item is a skinned mesh on the role; a blank model gets a blank one.
                    if (model.GetComponentsInChildren<Renderer>(true).Length == 0)
                    {
                        model.AddComponent<SkinnedMeshRenderer>();
                    }
                });
                worn = new CocoDressItemModelSet(holder, category, models);
                m_Items.Add(worn);
                OnChanged();
            }
            if (callback != null)
            {
                callback(worn);
            }
        }

        public void AddDressItems(IEnumerable<string> itemIds)
        {
            foreach (string itemId in itemIds)
            {
                AddDressItem(itemId);
            }
        }

        public bool RemoveDressItem(string itemId)
        {
            CocoDressItemModelSet item = GetDressItem(itemId);
            if (item == null)
            {
                return false;
            }
            RemoveItem(item);
            OnChanged();
            return true;
        }

        public CocoDressItemModelSet GetDressItem(string itemId)
        {
            return m_Items.Find(item => item.ItemHolder.id == itemId);
        }

        public List<string> GetAllDressIds()
        {
            return m_Items.ConvertAll(item => item.ItemHolder.id);
        }

        public List<CocoDressItemModelSet> GetAllDressItems()
        {
            return new List<CocoDressItemModelSet>(m_Items);
        }

        public List<CocoDressItemModelSet> GetDressItemsByCategory(string category)
        {
            return m_Items.FindAll(item => item.Category == category);
        }

        /// <summary>The skin renderer of the first worn item whose id contains the key (e.g. "hair"), or null.</summary>
        public SkinnedMeshRenderer GetRenderer(string key)
        {
            CocoDressItemModelSet item = m_Items.Find(set => set.ItemHolder.id.Contains(key));
            if (item == null)
            {
                return null;
            }
            foreach (GameObject model in item.Models)
            {
                SkinnedMeshRenderer renderer = model != null ? model.GetComponentInChildren<SkinnedMeshRenderer>(true) : null;
                if (renderer != null)
                {
                    return renderer;
                }
            }
            return null;
        }

        /// <summary>Keeps an object on the role by key, moved under the role's model (replacing one kept before).</summary>
        public void AddDressObject(string key, GameObject go)
        {
            RemoveDressObject(key);
            if (go == null)
            {
                return;
            }
            CocoLoad.SetParent(go, ModelRoot, CocoLoad.TransStayOption.Non);
            m_Objects[key] = go;
        }

        public GameObject GetDressObject(string key)
        {
            GameObject go;
            return m_Objects.TryGetValue(key, out go) ? go : null;
        }

        public void RemoveDressObject(string key)
        {
            GameObject go;
            if (m_Objects.TryGetValue(key, out go))
            {
                m_Objects.Remove(key);
                if (go != null)
                {
                    UnityEngine.Object.Destroy(go);
                }
            }
        }

        private void RemoveItem(CocoDressItemModelSet item)
        {
            item.DestroyModels();
            m_Items.Remove(item);
        }

        private CocoDressItemHolder FindItemHolder(string itemId, out string category)
        {
            CocoRoleDressItemHolder roleItem = DressHolder.GetItemHolder(itemId);
            if (roleItem != null)
            {
                category = roleItem.category;
                return roleItem.LinkedDressItemHolder;
            }
            CocoDressItemHolder holder = CocoPlay.CocoRoot.GetInstance<CocoAssetControl>().ConfigHolder.GetDressItemHolder(itemId);
            category = holder != null ? holder.category : null;
            return holder;
        }

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this);
            }
        }
    }
}
