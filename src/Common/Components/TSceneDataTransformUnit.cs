/*
 * Saves a Transform's local position, rotation and scale as plain float arrays. The private
 * properties rebuild Vector3 and Quaternion values from those arrays for Restore and Compare.
 * Unlike the other units in this document, it never calls the base class.
 */
using UnityEngine;

namespace Assets.Scripts.Common.Components
{
    /// <summary>
    /// transform information (local space, restored after the parent)
    /// </summary>
    public class TSceneDataTransformUnit : TSceneDataBaseCompUnit
    {
        public float[] localPosition = new float[3];
        /// <summary>
        /// Quaternion components are kept in x, y, z, w order, the same order the rotation property
        /// reads them back.
        /// </summary>
        public float[] localRotation = new float[4];
        public float[] localScale = new float[3];

        private Vector3 position { get { return new Vector3(localPosition[0], localPosition[1], localPosition[2]); } }
        private Quaternion rotation { get { return new Quaternion(localRotation[0], localRotation[1], localRotation[2], localRotation[3]); } }
        private Vector3 scale { get { return new Vector3(localScale[0], localScale[1], localScale[2]); } }

        public override void Extract(Component target)
        {
            Transform trans = target as Transform;
            Vector3 pos = trans.localPosition;
            Quaternion rot = trans.localRotation;
            Vector3 scl = trans.localScale;
            // New arrays are assigned on every extract, so arrays taken from an earlier snapshot
            // are left unchanged.
            localPosition = new float[] { pos.x, pos.y, pos.z };
            localRotation = new float[] { rot.x, rot.y, rot.z, rot.w };
            localScale = new float[] { scl.x, scl.y, scl.z };
        }

        public override void Restore(Component target)
        {
            Transform trans = target as Transform;
            trans.localPosition = position;
            trans.localRotation = rotation;
            trans.localScale = scale;
        }

        public override bool Compare(Component target)
        {
            Transform trans = target as Transform;
            // Rotation is compared as Euler angles rather than as quaternion components, so q and
            // -q, which describe the same rotation, still count as equal.
            return TSceneDataCompareUnit.CompareVector(trans.localPosition, position)
                && TSceneDataCompareUnit.CompareEulerAngle(trans.localRotation.eulerAngles, rotation.eulerAngles)
                && TSceneDataCompareUnit.CompareVector(trans.localScale, scale);
        }
    }
}
