using System;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>Small helpers of the framework: the time for file names, and points between the UI and the screen.</summary>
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

        /// <summary>The screen point where a world point of the UI shows.</summary>
        public static Vector3 GetUIToScreenPos(Vector3 uiWorldPos)
        {
            return CocoMainController.UICamera.WorldToScreenPoint(uiWorldPos);
        }
    }

    /// <summary>Moves along one world axis at a speed in units per second.</summary>
    public static class CCAction
    {
        public static LTDescr MoveY(GameObject target, float y, float speed)
        {
            Transform trans = target.transform;
            return LeanTween.value(target, v => trans.position = new Vector3(trans.position.x, v, trans.position.z), trans.position.y, y, Mathf.Abs(y - trans.position.y) / speed);
        }

        public static LTDescr MoveZ(GameObject target, float z, float speed)
        {
            Transform trans = target.transform;
            return LeanTween.value(target, v => trans.position = new Vector3(trans.position.x, trans.position.y, v), trans.position.z, z, Mathf.Abs(z - trans.position.z) / speed);
        }
    }
}
