using UnityEngine;

namespace Gravity
{
    public static class BezierCurvy
    {
        /// <summary>
        /// Point at t (0..1) of the cubic curve from start to end, pulled towards startHandle near
        /// the start and endHandle near the end.
        /// </summary>
        public static Vector3 Bezier(Vector3 startHandle, Vector3 start, Vector3 endHandle, Vector3 end, float t)
        {
            t = Mathf.Clamp01(t);
            float u = 1 - t;
            return start * (u * u * u) + startHandle * (3 * u * u * t) + endHandle * (3 * u * t * t) + end * (t * t * t);
        }
    }
}
