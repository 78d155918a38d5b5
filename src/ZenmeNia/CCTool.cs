using System.Collections.Generic;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>Points between the UI and the screen.</summary>
    public static class CCTool
    {
        /// <summary>The screen point where a world point of the UI shows.</summary>
        public static Vector3 GetUIToScreenPos(Vector3 uiWorldPos)
        {
            return CocoMainController.UICamera.WorldToScreenPoint(uiWorldPos);
        }
    }

    /// <summary>Collider queries at a screen point.</summary>
    public static class CCCollider
    {
        /// <summary>The T components on every collider under the screen point, nearest first.</summary>
        public static List<T> GetComponents<T>(Camera camera, Vector3 screenPos) where T : Component
        {
            var list = new List<T>();
            foreach (RaycastHit hit in Physics.RaycastAll(camera.ScreenPointToRay(screenPos)))
            {
                T component = hit.collider.GetComponent<T>();
                if (component != null)
                {
                    list.Add(component);
                }
            }
            return list;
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

namespace ZenmeNia
{
    /// <summary>The legacy Animation held at a time of its clip.</summary>
    public static class CCAnimation
    {
        /// <summary>Stops the animation and holds its clip at time.</summary>
        public static void Sample(this Animation animation, float time)
        {
            animation.Stop();
            animation[animation.clip.name].time = time;
            animation.Sample();
        }
    }
}
