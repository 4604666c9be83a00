/*
 * Plain serializable holders for FSM variables, one class per value type, each carrying the name
 * and hashName fields from the base. GameObject and material values are kept as integer indices
 * rather than object references. Quaternions are kept as a Vector4 and moved in and out through
 * SetQuat and GetQuat.
 */
namespace Assets.Scripts.Common.Components
{
    using UnityEngine;

    public class TPlaymakerFSMVarBaseUnit
    {
        public string varName;
        public int hashName;
    }

    public class TPlaymakerFSMVarFloat : TPlaymakerFSMVarBaseUnit
    {
        public float varFloat;
    }

    public class TPlaymakerFSMVarInt : TPlaymakerFSMVarBaseUnit
    {
        public int varInt;
    }

    public class TPlaymakerFSMVarBool : TPlaymakerFSMVarBaseUnit
    {
        public bool varBool;
    }

    public class TPlaymakerFSMVarGameObj : TPlaymakerFSMVarBaseUnit
    {
        /// <summary>
        /// An integer index stands in for the GameObject reference, so it can be stored and
        /// resolved again later.
        /// </summary>
        public int varGameObjIndex;
    }

    public class TPlaymakerFSMVarString : TPlaymakerFSMVarBaseUnit
    {
        public string varString;
    }

    public class TPlaymakerFSMVarVector3 : TPlaymakerFSMVarBaseUnit
    {
        public Vector3 varVector3;
    }

    public class TPlaymakerFSMVarQuat : TPlaymakerFSMVarBaseUnit
    {
        /// <summary>
        /// Left at its zero default, GetQuat gives (0,0,0,0) rather than the identity rotation.
        /// </summary>
        public Vector4 varQuat = Vector4.zero;
        //serial
        public void SetQuat(Quaternion quat)
        {
            // Each component maps one-to-one: x to x, y to y, z to z and w to w.
            varQuat.x = quat.x;
            varQuat.y = quat.y;
            varQuat.z = quat.z;
            varQuat.w = quat.w;
        }

        //deserial
        public void GetQuat(ref Quaternion quat)
        {
            // Writes into the caller's quaternion through ref instead of returning a new one.
            quat.x = varQuat.x;
            quat.y = varQuat.y;
            quat.z = varQuat.z;
            quat.w = varQuat.w;
        }
    }

    public class TPlaymakerFSMVarMaterial : TPlaymakerFSMVarBaseUnit
    {
        /// <summary>
        /// Keeps an index, not the material itself.
        /// </summary>
        public int varMatIndex;
    }

    public class TPlaymakerFSMVarFloatArray : TPlaymakerFSMVarBaseUnit
    {
        public float[] varFloatArray;
    }

    public class TPlaymakerFSMVarIntArray : TPlaymakerFSMVarBaseUnit
    {
        public int[] varIntArray;
    }

    public class TPlaymakerFSMVarBoolArray : TPlaymakerFSMVarBaseUnit
    {
        public bool[] varBoolArray;
    }

    public class TPlaymakerFSMVarGameObjArray : TPlaymakerFSMVarBaseUnit
    {
        /// <summary>
        /// Each entry is a GameObject index, used in the same way as varGameObjIndex.
        /// </summary>
        public int[] varGameObjIndexArray;
    }

    public class TPlaymakerFSMVarStringArray : TPlaymakerFSMVarBaseUnit
    {
        public string[] varStringArray;
    }

    public class TPlaymakerFSMVarVectorArray : TPlaymakerFSMVarBaseUnit
    {
        public Vector4[] varVectorArray;
    }
}
