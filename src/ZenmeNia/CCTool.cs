using System;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>Small helpers of the framework.</summary>
    public static class CCTool
    {
        /// <summary>The time now in milliseconds since 1970 (UTC), e.g. to name a file.</summary>
        public static long GetTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        /// <summary>True or false, each half of the time.</summary>
        public static bool RandomBool
        {
            get { return UnityEngine.Random.Range(0, 2) == 0; }
        }

        /// <summary>The world point of the UI under a screen point (the UI camera's view).</summary>
        public static Vector3 GetScreenToUIWorldPos(Vector3 screenPos)
        {
            return CocoMainController.UICamera.ScreenToWorldPoint(screenPos);
        }
    }
}
