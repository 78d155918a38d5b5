using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace ZenmeNia
{
    /// <summary>
    /// One dress item of the config, shared by every role that lists it: its icon, its sprites and
    /// the models loaded when it is worn or shown.
    /// </summary>
    public class CocoDressItemHolder
    {
        public string id;
        public string category;
        public string iconPath;
        public List<string> modelPaths = new List<string>();
        public List<CocoDressSpriteHolder> spriteHolders = new List<CocoDressSpriteHolder>();

        public CocoDressCoverLayer CoverLayer { get; set; }

        public Sprite LoadIconSprite()
        {
            return Resources.Load<Sprite>(iconPath);
        }

        /// <summary>Shows the item's icon on the image; with setNativeSize the image takes the sprite's size.</summary>
        public void LoadIconImage(Image image, bool setNativeSize)
        {
            if (image == null)
            {
                return;
            }
            image.sprite = LoadIconSprite();
            if (setNativeSize)
            {
                image.SetNativeSize();
            }
        }

        /// <summary>Instantiates the item's models under the parent, each named after the last part of its path.</summary>
        public List<GameObject> CreateModels(Transform parent)
        {
            var models = new List<GameObject>();
            foreach (string path in modelPaths)
            {
                GameObject model = CocoLoad.InstantiateOrCreate(path, parent, CocoLoad.TransStayOption.Non);
                model.name = Path.GetFileName(path);
                models.Add(model);
            }
            return models;
        }

        public override string ToString()
        {
            return id;
        }
    }

    /// <summary>One sprite of a dress item (a swatch or texture shown on its button).</summary>
    public class CocoDressSpriteHolder
    {
        public string id;
        public string path;

    }

    /// <summary>A dress item as one role's scene lists it: its place in its category and its lock.</summary>
    public class CocoRoleDressItemHolder
    {
        public string id;
        public string category;
        public int order;
        public DressLockType lockType;
        public CocoDressItemHolder LinkedDressItemHolder { get; set; }
    }

    /// <summary>The dress items one role has in one scene, by category (in config order) and by id.</summary>
    public class CocoRoleDressSceneHolder
    {
        public string id;

        public Dictionary<string, List<CocoRoleDressItemHolder>> CategoryItemHolderDic { get; } = new Dictionary<string, List<CocoRoleDressItemHolder>>();
        public Dictionary<string, CocoRoleDressItemHolder> ItemHolderDic { get; } = new Dictionary<string, CocoRoleDressItemHolder>();

        public CocoRoleDressItemHolder GetItemHolder(string itemId)
        {
            CocoRoleDressItemHolder holder;
            return itemId != null && ItemHolderDic.TryGetValue(itemId, out holder) ? holder : null;
        }

        /// <summary>The items of a category, or an empty list when the scene has none.</summary>
        public List<CocoRoleDressItemHolder> GetCategoryItemHolders(string category)
        {
            List<CocoRoleDressItemHolder> list;
            return category != null && CategoryItemHolderDic.TryGetValue(category, out list) ? list : new List<CocoRoleDressItemHolder>();
        }

        internal void AddItem(CocoRoleDressItemHolder item)
        {
            List<CocoRoleDressItemHolder> list;
            if (!CategoryItemHolderDic.TryGetValue(item.category, out list))
            {
                list = new List<CocoRoleDressItemHolder>();
                CategoryItemHolderDic.Add(item.category, list);
            }
            list.Add(item);
            ItemHolderDic[item.id] = item;
        }
    }

    /// <summary>The dress config of one role: its scenes.</summary>
    public class CocoRoleDressHolder
    {
        public string id;

        public Dictionary<string, CocoRoleDressSceneHolder> SceneHolderDic { get; } = new Dictionary<string, CocoRoleDressSceneHolder>();

        public CocoRoleDressSceneHolder GetSceneHolder(string sceneId)
        {
            CocoRoleDressSceneHolder holder;
            return sceneId != null && SceneHolderDic.TryGetValue(sceneId, out holder) ? holder : null;
        }

        /// <summary>The item in whichever of the role's scenes lists it, or null.</summary>
        public CocoRoleDressItemHolder GetItemHolder(string itemId)
        {
            foreach (CocoRoleDressSceneHolder scene in SceneHolderDic.Values)
            {
                CocoRoleDressItemHolder holder = scene.GetItemHolder(itemId);
                if (holder != null)
                {
                    return holder;
                }
            }
            return null;
        }

        internal CocoRoleDressSceneHolder GetOrAddSceneHolder(string sceneId)
        {
            CocoRoleDressSceneHolder holder = GetSceneHolder(sceneId);
            if (holder == null)
            {
                holder = new CocoRoleDressSceneHolder { id = sceneId };
                SceneHolderDic.Add(sceneId, holder);
            }
            return holder;
        }
    }
}
