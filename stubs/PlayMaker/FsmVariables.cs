// Stand-in for PlayMaker: FsmVariables, the named variables of an FSM (and the global ones). GetFsmX finds or adds, FindFsmX finds or answers null.
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class FsmVariables
    {
        /// <summary>
        /// This stub starts from a fresh, empty set, whereas in PlayMaker the global variables come
        /// from the project's PlayMakerGlobals asset.
        /// </summary>
        public static FsmVariables GlobalVariables { get; } = new FsmVariables();

        [SerializeField] private FsmFloat[] floatVariables = new FsmFloat[0];
        [SerializeField] private FsmInt[] intVariables = new FsmInt[0];
        [SerializeField] private FsmBool[] boolVariables = new FsmBool[0];
        [SerializeField] private FsmString[] stringVariables = new FsmString[0];
        [SerializeField] private FsmVector3[] vector3Variables = new FsmVector3[0];
        [SerializeField] private FsmQuaternion[] quaternionVariables = new FsmQuaternion[0];
        [SerializeField] private FsmGameObject[] gameObjectVariables = new FsmGameObject[0];
        [SerializeField] private FsmMaterial[] materialVariables = new FsmMaterial[0];
        [SerializeField] private FsmArray[] arrayVariables = new FsmArray[0];

        public FsmFloat[] FloatVariables { get { return floatVariables; } set { floatVariables = value; } }
        public FsmInt[] IntVariables { get { return intVariables; } set { intVariables = value; } }
        public FsmBool[] BoolVariables { get { return boolVariables; } set { boolVariables = value; } }
        public FsmString[] StringVariables { get { return stringVariables; } set { stringVariables = value; } }
        public FsmVector3[] Vector3Variables { get { return vector3Variables; } set { vector3Variables = value; } }
        public FsmQuaternion[] QuaternionVariables { get { return quaternionVariables; } set { quaternionVariables = value; } }
        public FsmGameObject[] GameObjectVariables { get { return gameObjectVariables; } set { gameObjectVariables = value; } }
        public FsmMaterial[] MaterialVariables { get { return materialVariables; } set { materialVariables = value; } }
        public FsmArray[] ArrayVariables { get { return arrayVariables; } set { arrayVariables = value; } }

        public FsmInt FindFsmInt(string name) { return Find(intVariables, name); }
        public FsmBool FindFsmBool(string name) { return Find(boolVariables, name); }
        public FsmBool GetFsmBool(string name) { return Find(boolVariables, name) ?? Add(ref boolVariables, new FsmBool(name)); }

        private static T Find<T>(T[] variables, string name) where T : NamedVariable
        {
            return Array.Find(variables ?? new T[0], v => v != null && v.Name == name);
        }

        private static T Add<T>(ref T[] variables, T variable) where T : NamedVariable
        {
            Array.Resize(ref variables, (variables ?? new T[0]).Length + 1);
            variables[variables.Length - 1] = variable;
            return variable;
        }
    }
}
