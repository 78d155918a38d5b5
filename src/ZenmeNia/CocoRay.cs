using UnityEngine;

namespace ZenmeNia
{
    /// <summary>Points between cameras and screen: a world point seen by one camera, or the world point under a screen point on a plane.</summary>
    public static class CocoRay
    {
        /// <summary>The point of toCamera's world that shows at the same screen point as worldPos does in fromCamera.</summary>
        public static Vector3 ConvertCameraPos(Vector3 worldPos, Camera fromCamera, Camera toCamera)
        {
            Vector3 screenPos = fromCamera.WorldToScreenPoint(worldPos);
            return toCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, toCamera.transform.position.z));
        }

        /// <summary>Where the camera's ray through screenPos meets the plane y = posY.</summary>
        public static Vector3 GetWorldPosByY(Camera camera, Vector3 screenPos, float posY)
        {
            Ray ray = camera.ScreenPointToRay(screenPos);
            return ray.origin + ray.direction * ((posY - ray.origin.y) / ray.direction.y);
        }

        /// <summary>Where the camera's ray through screenPos meets the plane z = posZ.</summary>
        public static Vector3 GetWorldPosByZ(Camera camera, Vector3 screenPos, float posZ)
        {
            Ray ray = camera.ScreenPointToRay(screenPos);
            return ray.origin + ray.direction * ((posZ - ray.origin.z) / ray.direction.z);
        }
    }
}
