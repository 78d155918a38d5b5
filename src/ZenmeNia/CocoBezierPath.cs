using UnityEngine;

namespace ZenmeNia
{
    /// <summary>Bezier curves through control points.</summary>
    public static class CocoBezierPath
    {
        /// <summary>
        /// The point at t (clamped to 0..1) on the Bezier curve whose control points are all the
        /// given points, by de Casteljau's steps; zero for no points.
        /// </summary>
        public static Vector3 InterpPoint(Vector3[] points, float t)
        {
            if (points == null || points.Length == 0)
            {
                return Vector3.zero;
            }
            t = Mathf.Clamp01(t);
            var work = (Vector3[])points.Clone();
            for (int n = work.Length - 1; n > 0; n--)
            {
                for (int i = 0; i < n; i++)
                {
                    work[i] = work[i] + (work[i + 1] - work[i]) * t;
                }
            }
            return work[0];
        }
    }
}
