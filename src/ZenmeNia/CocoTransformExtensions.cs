using System.Collections.Generic;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>The framework's shorthands on transforms.</summary>
    public static class CocoTransformExtensions
    {
        /// <summary>
        /// The first node under the transform with this name, nearest levels first (inactive nodes
        /// only with includeInactive); else what Find gives (a blank child inside a blank placeholder).
        /// </summary>
        public static Transform FindNode(this Transform root, string name, bool includeInactive = false)
        {
            var queue = new Queue<Transform>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                Transform node = queue.Dequeue();
                for (int i = 0; i < node.childCount; i++)
                {
                    Transform child = node.GetChild(i);
                    if (!includeInactive && !child.gameObject.activeSelf)
                    {
                        continue;
                    }
                    if (child.name == name)
                    {
                        return child;
                    }
                    queue.Enqueue(child);
                }
            }
            return root.Find(name);
        }

        public static float GetWidth(this RectTransform rectTransform)
        {
            return rectTransform.rect.width;
        }

        public static float GetHeight(this RectTransform rectTransform)
        {
            return rectTransform.rect.height;
        }

        public static void SetSize(this RectTransform rectTransform, Vector2 size)
        {
            rectTransform.sizeDelta = size;
        }

        public static void SetWidth(this RectTransform rectTransform, float width)
        {
            rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);
        }

        public static void SetLocal_X(this Transform transform, float x)
        {
            Vector3 position = transform.localPosition;
            transform.localPosition = new Vector3(x, position.y, position.z);
        }

        public static void SetLocal_Y(this Transform transform, float y)
        {
            Vector3 position = transform.localPosition;
            position.y = y;
            transform.localPosition = position;
        }

        /// <summary>Destroys every child of the transform.</summary>
        public static void RemoveAllChildren(this Transform transform)
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(transform.GetChild(i).gameObject);
            }
        }
    }
}
