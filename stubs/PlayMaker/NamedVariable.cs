// Stand-in for PlayMaker: the FSM variable types (a name and a value; implicit conversion from the value, as an action field's default).
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public abstract class NamedVariable
    {
        [SerializeField] private string name = "";

        public string Name { get { return name; } set { name = value; } }
    }

    [Serializable]
    public class FsmBool : NamedVariable
    {
        [SerializeField] private bool value;
        public bool Value { get { return value; } set { this.value = value; } }
        public FsmBool() { }
        public FsmBool(string name) { Name = name; }
        public static implicit operator FsmBool(bool value) { return new FsmBool { Value = value }; }
    }

    [Serializable]
    public class FsmInt : NamedVariable
    {
        [SerializeField] private int value;
        public int Value { get { return value; } set { this.value = value; } }
        public FsmInt() { }
        public FsmInt(string name) { Name = name; }
        public static implicit operator FsmInt(int value) { return new FsmInt { Value = value }; }
    }

    [Serializable]
    public class FsmFloat : NamedVariable
    {
        [SerializeField] private float value;
        public float Value { get { return value; } set { this.value = value; } }
        public FsmFloat() { }
        public FsmFloat(string name) { Name = name; }
        public static implicit operator FsmFloat(float value) { return new FsmFloat { Value = value }; }
    }

    [Serializable]
    public class FsmString : NamedVariable
    {
        [SerializeField] private string value = "";
        public string Value { get { return value; } set { this.value = value; } }
        public FsmString() { }
        public FsmString(string name) { Name = name; }
        public static implicit operator FsmString(string value) { return new FsmString { Value = value }; }
    }

    [Serializable]
    public class FsmVector3 : NamedVariable
    {
        [SerializeField] private Vector3 value;
        public Vector3 Value { get { return value; } set { this.value = value; } }
        public FsmVector3() { }
    }

    [Serializable]
    public class FsmQuaternion : NamedVariable
    {
        [SerializeField] private Quaternion value = Quaternion.identity;
        public Quaternion Value { get { return value; } set { this.value = value; } }
        public FsmQuaternion() { }
    }

    [Serializable]
    public class FsmGameObject : NamedVariable
    {
        [SerializeField] private GameObject value;
        public GameObject Value { get { return value; } set { this.value = value; } }
        public FsmGameObject() { }
        public FsmGameObject(string name) { Name = name; }
        public static implicit operator FsmGameObject(GameObject value) { return new FsmGameObject { Value = value }; }
    }

    [Serializable]
    public class FsmObject : NamedVariable
    {
        [SerializeField] private UnityEngine.Object value;
        public UnityEngine.Object Value { get { return value; } set { this.value = value; } }
        public FsmObject() { }
        public static implicit operator FsmObject(UnityEngine.Object value) { return new FsmObject { Value = value }; }
    }

    [Serializable]
    public class FsmMaterial : NamedVariable
    {
        [SerializeField] private Material value;
        public Material Value { get { return value; } set { this.value = value; } }
        public FsmMaterial() { }
    }

    public enum VariableType
    {
        Unknown = -1,
        Float,
        Int,
        Bool,
        GameObject,
        String,
        /// <summary>
        /// Vector3 is 5 in this stub, while PlayMaker's VariableType puts Vector2 before it and
        /// gives Vector3 the value 6, so stored numbers from the two do not match.
        /// </summary>
        Vector3
    }

    // An array variable: the values live in the typed field that matches ElementType; Values shows them as objects.
    [Serializable]
    public class FsmArray : NamedVariable
    {
        [SerializeField] private VariableType elementType = VariableType.Unknown;
        public float[] floatValues = new float[0];
        public int[] intValues = new int[0];
        public bool[] boolValues = new bool[0];
        public Vector4[] vector4Values = new Vector4[0];
        public string[] stringValues = new string[0];
        public UnityEngine.Object[] objectReferences = new UnityEngine.Object[0];

        public FsmArray() { }

        public VariableType ElementType { get { return elementType; } set { elementType = value; } }
        public int Length { get { return Values.Length; } }

        public object[] Values
        {
            get
            {
                switch (elementType)
                {
                    case VariableType.Float: return Array.ConvertAll(floatValues, v => (object)v);
                    case VariableType.Int: return Array.ConvertAll(intValues, v => (object)v);
                    case VariableType.Bool: return Array.ConvertAll(boolValues, v => (object)v);
                    case VariableType.Vector3: return Array.ConvertAll(vector4Values, v => (object)new Vector3(v.x, v.y, v.z));
                    case VariableType.String: return stringValues;
                    default: return objectReferences;
                }
            }
            set
            {
                switch (elementType)
                {
                    case VariableType.Float: floatValues = Array.ConvertAll(value, v => (float)v); break;
                    case VariableType.Int: intValues = Array.ConvertAll(value, v => (int)v); break;
                    case VariableType.Bool: boolValues = Array.ConvertAll(value, v => (bool)v); break;
                    case VariableType.Vector3: vector4Values = Array.ConvertAll(value, v => { Vector3 p = (Vector3)v; return new Vector4(p.x, p.y, p.z, 0f); }); break;
                    case VariableType.String: stringValues = Array.ConvertAll(value, v => (string)v); break;
                    default: objectReferences = value as UnityEngine.Object[] ?? Array.ConvertAll(value, v => (UnityEngine.Object)v); break;
                }
            }
        }
    }
}
