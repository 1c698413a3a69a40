using UnityEngine;

namespace Welderix.Util
{
    public static class MathUtil
    {
        /// <summary>
        /// Drops the part of v along the plane's normal.
        /// </summary>
        public static Vector3 ProjectToPlane(Vector3 v, Vector3 planeNormal)
        {
            Vector3 n = planeNormal.normalized;
            return v - n * Vector3.Dot(v, n);
        }

        /// <summary>
        /// Turns v into the plane keeping its length, so two unit vectors stay unit and their dot
        /// product is the cosine of the angle between them. A v along the normal gives zero.
        /// </summary>
        public static Vector3 RotateToPlane(Vector3 v, Vector3 planeNormal)
        {
            return ProjectToPlane(v, planeNormal).normalized * v.magnitude;
        }
    }
}
