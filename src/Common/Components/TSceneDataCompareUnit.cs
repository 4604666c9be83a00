/*
 * Tolerance checks used by the snapshot units' Compare methods: two values match when every
 * component differs by at most 0.0001. Euler angles are compared through the shortest angular
 * difference, so wrapped angles such as 0 and 360 match.
 */
using UnityEngine;

namespace Assets.Scripts.Common.Components
{
    public class TSceneDataCompareUnit
    {
        /// <summary>
        /// This is an absolute tolerance, not a relative one. Near 10000 a single float step is
        /// about 0.001, so values there that differ only by rounding still fail.
        /// </summary>
        private const float fEpsilon = 0.0001f;

        public static bool CompareFloat(float v1, float v2)
        {
            // A gap of exactly 0.0001 counts as equal; only a strictly larger gap fails.
            if (Mathf.Abs(v1 - v2) > fEpsilon)
                return false;

            return true;
        }

        public static bool CompareEulerAngle(Vector3 angle1, Vector3 angle2)
        {
            // DeltaAngle gives the signed shortest difference, so 0 and 360 give 0 here, where
            // plain subtraction would give 360.
            if (Mathf.Abs(Mathf.DeltaAngle(angle1.x, angle2.x)) > fEpsilon)
                return false;
            if (Mathf.Abs(Mathf.DeltaAngle(angle1.y, angle2.y)) > fEpsilon)
                return false;
            if (Mathf.Abs(Mathf.DeltaAngle(angle1.z, angle2.z)) > fEpsilon)
                return false;

            return true;
        }

        public static bool CompareVector(Vector3 pos1, Vector3 pos2)
        {
            Vector3 diff = pos1 - pos2;
            if (Mathf.Abs(diff.x) > fEpsilon)
                return false;
            if (Mathf.Abs(diff.y) > fEpsilon)
                return false;
            if (Mathf.Abs(diff.z) > fEpsilon)
                return false;

            return true;
        }

        public static bool CompareVector(Vector4 v1, Vector4 v2)
        {
            Vector4 diff = v1 - v2;
            if (Mathf.Abs(diff.x) > fEpsilon)
                return false;
            if (Mathf.Abs(diff.y) > fEpsilon)
                return false;
            if (Mathf.Abs(diff.z) > fEpsilon)
                return false;
            if (Mathf.Abs(diff.w) > fEpsilon)
                return false;

            return true;
        }

        public static bool CompareColor(Color color1, Color color2)
        {
            // Color subtraction works per channel, alpha included, so a change in alpha alone is a
            // mismatch.
            Color diff = color1 - color2;
            if (Mathf.Abs(diff.r) > fEpsilon)
                return false;
            if (Mathf.Abs(diff.g) > fEpsilon)
                return false;
            if (Mathf.Abs(diff.b) > fEpsilon)
                return false;
            if (Mathf.Abs(diff.a) > fEpsilon)
                return false;

            return true;
        }
    }
}
