/*
 * Maps the screen point to world space with the given camera, then tests the axis-aligned bounds
 * of every enabled collider on x and y only, so depth is ignored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>Finds the components of the objects whose collider lies under a screen point.</summary>
    public static class CCCollider
    {
        public static List<T> GetComponents<T>(Camera camera, Vector3 screenPos) where T : Component
        {
            var result = new List<T>();
            Vector3 world = camera.ScreenToWorldPoint(screenPos);
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                Bounds bounds = collider.bounds;
                if (!collider.enabled || world.x < bounds.min.x || world.x > bounds.max.x || world.y < bounds.min.y || world.y > bounds.max.y)
                    continue;
                T component = collider.GetComponent<T>();
                // Contains skips a component already found through another collider on the same
                // object.
                if (component != null && !result.Contains(component))
                    result.Add(component);
            }
            return result;
        }
    }
}
