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

        public static void SetLocal_Y(this Transform transform, float y)
        {
            Vector3 position = transform.localPosition;
            position.y = y;
            transform.localPosition = position;
        }
    }
}
