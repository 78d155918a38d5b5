using UnityEngine;

namespace ZenmeNia
{
    /// <summary>The framework's shorthands on transforms.</summary>
    public static class CocoTransformExtensions
    {
        public static float GetWidth(this RectTransform rectTransform)
        {
            return rectTransform.rect.width;
        }

        public static float GetHeight(this RectTransform rectTransform)
        {
            return rectTransform.rect.height;
        }

        /// <summary>
        /// The first descendant of that name, depth first (inactive ones only when includeInactive);
        /// else what Find gives (a blank placeholder's blank child).
        /// </summary>
        public static Transform FindNode(this Transform root, string name, bool includeInactive = false)
        {
            return FindDescendant(root, name, includeInactive) ?? root.Find(name);
        }

        private static Transform FindDescendant(Transform root, string name, bool includeInactive)
        {
            for (int i = 0; i < root.childCount; i++)
            {
                Transform child = root.GetChild(i);
                if (!includeInactive && !child.gameObject.activeSelf)
                    continue;
                if (child.name == name)
                    return child;
                Transform found = FindDescendant(child, name, includeInactive);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
