using UnityEngine;

namespace ZenmeNia
{
    /// <summary>Loading prefabs from Resources, instantiating them and moving objects under a parent.</summary>
    public static class CocoLoad
    {
        /// <summary>
        /// What an object keeps when it goes under a parent: Non resets its local position,
        /// rotation and scale; Local keeps its local values; World keeps its world placement.
        /// </summary>
        public enum TransStayOption
        {
            Non,
            Local,
            World,
        }

        public static GameObject Load(string path)
        {
            return string.IsNullOrEmpty(path) ? null : Resources.Load<GameObject>(path);
        }

        /// <summary>Instantiates the prefab at the Resources path, or returns null when there is none.</summary>
        public static GameObject Instantiate(string path, Transform parent = null, TransStayOption option = TransStayOption.Local)
        {
            GameObject prefab = Load(path);
            return prefab == null ? null : Instantiate(prefab, parent, option);
        }

        public static GameObject Instantiate(GameObject prefab, Transform parent = null, TransStayOption option = TransStayOption.Local)
        {
            if (prefab == null)
            {
                return null;
            }
            GameObject go = Object.Instantiate(prefab);
            SetParent(go.transform, parent, option);
            return go;
        }

        /// <summary>Instantiates the prefab at the Resources path, or creates an empty object named after the path.</summary>
        public static GameObject InstantiateOrCreate(string path, Transform parent = null, TransStayOption option = TransStayOption.Local)
        {
            GameObject go = Instantiate(path, parent, option);
            if (go == null)
            {
                go = new GameObject(string.IsNullOrEmpty(path) ? "New Game Object" : System.IO.Path.GetFileName(path));
                SetParent(go.transform, parent, option);
            }
            return go;
        }

        public static void SetParent(GameObject child, Transform parent, TransStayOption option = TransStayOption.Non)
        {
            if (child != null)
            {
                SetParent(child.transform, parent, option);
            }
        }

        public static void SetParent(Component child, Transform parent, TransStayOption option = TransStayOption.Non)
        {
            if (child != null)
            {
                SetParent(child.transform, parent, option);
            }
        }

        public static void SetParent(Transform child, Transform parent, TransStayOption option = TransStayOption.Non)
        {
            if (child == null)
            {
                return;
            }
            switch (option)
            {
                case TransStayOption.World:
                    child.SetParent(parent, true);
                    break;
                case TransStayOption.Local:
                    child.SetParent(parent, false);
                    break;
                default:
                    child.SetParent(parent, false);
                    child.localPosition = Vector3.zero;
                    child.localEulerAngles = Vector3.zero;
                    child.localScale = Vector3.one;
                    break;
            }
        }

        public static T GetOrAddComponent<T>(GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();
            if (component == null)
            {
                component = go.AddComponent<T>();
            }
            return component;
        }

        public static T GetOrAddComponent<T>(Component owner) where T : Component
        {
            return GetOrAddComponent<T>(owner.gameObject);
        }
    }
}
