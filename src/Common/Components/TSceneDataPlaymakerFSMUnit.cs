/*
 * Captures a PlayMaker FSM's active state and its variables into serializable per-type records,
 * and writes them back onto an FSM later. Extract reads each variable kind in turn and stores its
 * name, a hash of that name, and its value. Game object and material values are stored as indices
 * into the scene data of the TSceneDataManager singleton instead. Restore runs the other way: it
 * first calls base.Restore, then matches each live variable to a saved record by name hash, and
 * finally re-enters the saved state. Any variable with no matching record keeps its current value.
 */
using HutongGames.PlayMaker;
using System;

namespace Assets.Scripts.Common.Components
{
    public class TSceneDataPlaymakerFSMUnit : TSceneDataComponentUnit
    {
        /// <summary>
        /// Only used in a log message during Extract; activeStateName is the value handed to
        /// SetState at the end of Restore.
        /// </summary>
        public string fsmName;
        public string activeStateName;
        /// <summary>
        /// Each record holds the variable name, the StringToHash value of that name, and the
        /// captured value. Extract assigns an array only when the FSM has variables of that kind,
        /// so on a fresh unit the field stays null otherwise.
        /// </summary>
        public TPlaymakerFSMVarFloat[] varFloats;
        public TPlaymakerFSMVarInt[] varInts;
        public TPlaymakerFSMVarBool[] varBools;
        public TPlaymakerFSMVarString[] varStrings;
        public TPlaymakerFSMVarVector3[] varVector3s;
        public TPlaymakerFSMVarQuat[] varQuats;
        /// <summary>
        /// Game objects and materials are kept as indices into sceneData rather than as references;
        /// -1 stands for no object.
        /// </summary>
        public TPlaymakerFSMVarGameObj[] varGameObjs;
        public TPlaymakerFSMVarMaterial[] varMats;

        /// <summary>
        /// One array per supported array element type. Array variables of any other element type
        /// are skipped by Extract and not restored.
        /// </summary>
        public TPlaymakerFSMVarFloatArray[] varFloatArrays;
        public TPlaymakerFSMVarIntArray[] varIntArrays;
        public TPlaymakerFSMVarBoolArray[] varBoolArrays;
        /// <summary>
        /// Vector3 elements are stored as Vector4 values, matching the vector4Values storage that
        /// Restore writes them into.
        /// </summary>
        public TPlaymakerFSMVarVectorArray[] varVector3Arrays;
        public TPlaymakerFSMVarStringArray[] varStringArrays;
        public TPlaymakerFSMVarGameObjArray[] varGameObjArrays;

        /// <summary>
        /// Linear search for the first record whose hash equals hashName, returning null when none
        /// does. Matching is by hash only, so two names with the same StringToHash value resolve to
        /// the first such record. items must not be null, because its Length is read directly.
        /// </summary>
        T FindItemByName<T>(T[] items, int hashName) where T : TPlaymakerFSMVarBaseUnit
        {
            for (int i = 0; i < items.Length; ++i)
            {
                if (items[i].hashName == hashName)
                {
                    return items[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Builds one record per FSM variable, grouped by kind, and calls base.Extract only after
        /// every kind has been captured.
        /// </summary>
        public override void Extract(UnityEngine.Component target)
        {
            // The target must be a PlayMakerFSM; any other component makes the cast null and the
            // next line throws.
            PlayMakerFSM playMakerFSM = target as PlayMakerFSM;
            fsmName = playMakerFSM.FsmName;
            activeStateName = playMakerFSM.ActiveStateName;

            int i;
            var floats = playMakerFSM.FsmVariables.FloatVariables;
            // With zero float variables, varFloats is left untouched instead of becoming an empty
            // array. The same guard is repeated for each kind below.
            if (floats.Length > 0)
            {
                varFloats = new TPlaymakerFSMVarFloat[floats.Length];
                for (i = 0; i < floats.Length; ++i)
                {
                    varFloats[i] = new TPlaymakerFSMVarFloat();
                    varFloats[i].varName = floats[i].Name;
                    // The hash is computed once here, so Restore can match records by an int
                    // compare instead of a string compare.
                    varFloats[i].hashName = UnityEngine.Animator.StringToHash(floats[i].Name);
                    varFloats[i].varFloat = floats[i].Value;
                }
            }
            var ints = playMakerFSM.FsmVariables.IntVariables;
            if (ints.Length > 0)
            {
                varInts = new TPlaymakerFSMVarInt[ints.Length];
                for (i = 0; i < ints.Length; ++i)
                {
                    varInts[i] = new TPlaymakerFSMVarInt();
                    varInts[i].varName = ints[i].Name;
                    varInts[i].hashName = UnityEngine.Animator.StringToHash(ints[i].Name);
                    varInts[i].varInt = ints[i].Value;
                }
            }
            var bools = playMakerFSM.FsmVariables.BoolVariables;
            if (bools.Length > 0)
            {
                varBools = new TPlaymakerFSMVarBool[bools.Length];
                for (i = 0; i < bools.Length; ++i)
                {
                    varBools[i] = new TPlaymakerFSMVarBool();
                    varBools[i].varName = bools[i].Name;
                    varBools[i].hashName = UnityEngine.Animator.StringToHash(bools[i].Name);
                    varBools[i].varBool = bools[i].Value;
                }
            }
            var strings = playMakerFSM.FsmVariables.StringVariables;
            if (strings.Length > 0)
            {
                varStrings = new TPlaymakerFSMVarString[strings.Length];
                for (i = 0; i < strings.Length; ++i)
                {
                    varStrings[i] = new TPlaymakerFSMVarString();
                    varStrings[i].varName = strings[i].Name;
                    varStrings[i].hashName = UnityEngine.Animator.StringToHash(strings[i].Name);
                    varStrings[i].varString = strings[i].Value;
                }
            }
            var vecs = playMakerFSM.FsmVariables.Vector3Variables;
            if (vecs.Length > 0)
            {
                varVector3s = new TPlaymakerFSMVarVector3[vecs.Length];
                for (i = 0; i < vecs.Length; ++i)
                {
                    varVector3s[i] = new TPlaymakerFSMVarVector3();
                    varVector3s[i].varName = vecs[i].Name;
                    varVector3s[i].hashName = UnityEngine.Animator.StringToHash(vecs[i].Name);
                    varVector3s[i].varVector3 = vecs[i].Value;
                }
            }
            var quats = playMakerFSM.FsmVariables.QuaternionVariables;
            if (quats.Length > 0)
            {
                varQuats = new TPlaymakerFSMVarQuat[quats.Length];
                for (i = 0; i < quats.Length; ++i)
                {
                    varQuats[i] = new TPlaymakerFSMVarQuat();
                    varQuats[i].varName = quats[i].Name;
                    varQuats[i].hashName = UnityEngine.Animator.StringToHash(quats[i].Name);
                    // The quaternion passes through SetQuat, and Restore reads it back with
                    // GetQuat instead of reading a field directly.
                    varQuats[i].SetQuat(quats[i].Value);
                }
            }
            var gameobjs = playMakerFSM.FsmVariables.GameObjectVariables;
            if (gameobjs.Length > 0)
            {
                varGameObjs = new TPlaymakerFSMVarGameObj[gameobjs.Length];
                for (i = 0; i < gameobjs.Length; ++i)
                {
                    varGameObjs[i] = new TPlaymakerFSMVarGameObj();
                    varGameObjs[i].varName = gameobjs[i].Name;
                    varGameObjs[i].hashName = UnityEngine.Animator.StringToHash(gameobjs[i].Name);
                    // Unity object truthiness counts both null and destroyed objects as no value,
                    // and those take the -1 index in the else branch.
                    if (gameobjs[i].Value)
                    {
                        varGameObjs[i].varGameObjIndex = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetIndexByGameObject(gameobjs[i].Value);
                        // A -1 from the lookup means the object is not registered in the scene
                        // data. The index stays -1 and only a log line records it.
                        if (varGameObjs[i].varGameObjIndex == -1)
                        {
                            UnityEngine.Debug.Log("[TSceneDataPlaymakerFSMUnit.Extract][GameObjNotFound]objName: " + target.gameObject.name
                                + "; varName: " + varGameObjs[i].varName + "; objValue: " + gameobjs[i].Value);
                        }
                    }
                    else
                    {
                        varGameObjs[i].varGameObjIndex = -1;
                    }
                }
            }
            var materials = playMakerFSM.FsmVariables.MaterialVariables;
            if (materials.Length > 0)
            {
                varMats = new TPlaymakerFSMVarMaterial[materials.Length];
                for (i = 0; i < materials.Length; ++i)
                {
                    varMats[i] = new TPlaymakerFSMVarMaterial();
                    varMats[i].varName = materials[i].Name;
                    varMats[i].hashName = UnityEngine.Animator.StringToHash(materials[i].Name);
                    // The lookup also runs for a null material, but the log fires only when a real
                    // material could not be found.
                    varMats[i].varMatIndex = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetIndexByMaterial(materials[i].Value);
                    if (materials[i].Value != null && varMats[i].varMatIndex == -1)
                    {
                        UnityEngine.Debug.Log("[TSceneDataPlaymakerFSMUnit.Extract][MaterialNotFound]objName: " + target.gameObject.name
                                + "; fsmName: " + fsmName + "; varName: " + materials[i].Name + "; matValue: " + materials[i].Value);
                    }
                }
            }

            var arrays = playMakerFSM.FsmVariables.ArrayVariables;
            // These counters are used twice. First they count array variables per element type,
            // then, after being reset to zero, they serve as write cursors into the arrays just
            // allocated.
            int x_floats = 0, x_ints = 0, x_bools = 0, x_vector3s = 0, x_strings = 0, x_gameobjs = 0;
            if (arrays.Length > 0)
            {
                // First pass: count only, so that each record array can be allocated at its exact
                // size. Element types not listed fall to default and get no slot.
                for(i = 0; i < arrays.Length; ++i)
                {
                    switch(arrays[i].ElementType)
                    {
                        case VariableType.Float:
                            ++x_floats;
                            break;
                        case VariableType.Int:
                            ++x_ints;
                            break;
                        case VariableType.Bool:
                            ++x_bools;
                            break;
                        case VariableType.Vector3:
                            ++x_vector3s;
                            break;
                        case VariableType.String:
                            ++x_strings;
                            break;
                        case VariableType.GameObject:
                            ++x_gameobjs;
                            break;
                        default:
                            break;
                    }
                }

                // Allocate at the counted size and rewind the counter. For example, arrays [Float
                // a, Int b, Float c] give x_floats = 2 and x_ints = 1. The second pass then writes
                // a to slot 0 and c to slot 1 of varFloatArrays, and b to slot 0 of varIntArrays.
                if(x_floats > 0)
                {
                    varFloatArrays = new TPlaymakerFSMVarFloatArray[x_floats];
                    x_floats = 0;
                }
                if(x_ints > 0)
                {
                    varIntArrays = new TPlaymakerFSMVarIntArray[x_ints];
                    x_ints = 0;
                }
                if(x_bools > 0)
                {
                    varBoolArrays = new TPlaymakerFSMVarBoolArray[x_bools];
                    x_bools = 0;
                }
                if(x_vector3s > 0)
                {
                    varVector3Arrays = new TPlaymakerFSMVarVectorArray[x_vector3s];
                    x_vector3s = 0;
                }
                if(x_strings > 0)
                {
                    varStringArrays = new TPlaymakerFSMVarStringArray[x_strings];
                    x_strings = 0;
                }
                if(x_gameobjs > 0)
                {
                    varGameObjArrays = new TPlaymakerFSMVarGameObjArray[x_gameobjs];
                    x_gameobjs = 0;
                }

                // Second pass: the switch cases match the first pass exactly, so each cursor ends
                // at the size it was allocated with.
                for (i = 0; i < arrays.Length; ++i)
                {
                    switch(arrays[i].ElementType)
                    {
                        case VariableType.Float:
                            TPlaymakerFSMVarFloatArray tempFloat = new TPlaymakerFSMVarFloatArray();
                            tempFloat.varName = arrays[i].Name;
                            tempFloat.hashName = UnityEngine.Animator.StringToHash(arrays[i].Name);
                            tempFloat.varFloatArray = new float[arrays[i].Length];
                            for (int j = 0; j < arrays[i].Length; j++)
                            {
                                // Values holds boxed objects, so each element is unboxed to the
                                // element type of the case it fell into.
                                tempFloat.varFloatArray[j] = (float)arrays[i].Values[j];
                            }
                            varFloatArrays[x_floats++] = tempFloat;
                            break;
                        case VariableType.Int:
                            TPlaymakerFSMVarIntArray tempInt = new TPlaymakerFSMVarIntArray();
                            tempInt.varName = arrays[i].Name;
                            tempInt.hashName = UnityEngine.Animator.StringToHash(arrays[i].Name);
                            tempInt.varIntArray = new int[arrays[i].Length];
                            for (int j = 0; j < arrays[i].Length; j++)
                            {
                                tempInt.varIntArray[j] = (int)arrays[i].Values[j];
                            }
                            varIntArrays[x_ints++] = tempInt;
                            break;
                        case VariableType.Bool:
                            TPlaymakerFSMVarBoolArray tempBool = new TPlaymakerFSMVarBoolArray();
                            tempBool.varName = arrays[i].Name;
                            tempBool.hashName = UnityEngine.Animator.StringToHash(arrays[i].Name);
                            tempBool.varBoolArray = new bool[arrays[i].Length];
                            for (int j = 0; j < arrays[i].Length; j++)
                            {
                                tempBool.varBoolArray[j] = (bool)arrays[i].Values[j];
                            }
                            varBoolArrays[x_bools++] = tempBool;
                            break;
                        case VariableType.Vector3:
                            TPlaymakerFSMVarVectorArray tempVector = new TPlaymakerFSMVarVectorArray();
                            tempVector.varName = arrays[i].Name;
                            tempVector.hashName = UnityEngine.Animator.StringToHash(arrays[i].Name);
                            tempVector.varVectorArray = new UnityEngine.Vector4[arrays[i].Length];
                            for (int j = 0; j < arrays[i].Length; j++)
                            {
                                // The Vector3 converts implicitly to a Vector4 with w set to 0.
                                tempVector.varVectorArray[j] = (UnityEngine.Vector3)arrays[i].Values[j];
                            }
                            varVector3Arrays[x_vector3s++] = tempVector;
                            break;
                        case VariableType.String:
                            TPlaymakerFSMVarStringArray tempString = new TPlaymakerFSMVarStringArray();
                            tempString.varName = arrays[i].Name;
                            tempString.hashName = UnityEngine.Animator.StringToHash(arrays[i].Name);
                            tempString.varStringArray = new string[arrays[i].Length];
                            for (int j = 0; j < arrays[i].Length; j++)
                            {
                                tempString.varStringArray[j] = (string)arrays[i].Values[j];
                            }
                            varStringArrays[x_strings++] = tempString;
                            break;
                        case VariableType.GameObject:
                            TPlaymakerFSMVarGameObjArray tempGameObj = new TPlaymakerFSMVarGameObjArray();
                            tempGameObj.varName = arrays[i].Name;
                            tempGameObj.hashName = UnityEngine.Animator.StringToHash(arrays[i].Name);
                            tempGameObj.varGameObjIndexArray = new int[arrays[i].Length];
                            for(int j = 0; j < arrays[i].Length; ++j)
                            {
                                // A null slot is recorded as -1 without a lookup. Restore turns a
                                // -1 in an array back into null.
                                if (arrays[i].Values[j] != null)
                                {
                                    tempGameObj.varGameObjIndexArray[j] = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetIndexByGameObject(arrays[i].Values[j] as UnityEngine.GameObject);
                                    if (tempGameObj.varGameObjIndexArray[j] == -1)
                                    {
                                        UnityEngine.Debug.Log("[TSceneDataPlaymakerFSMUnit.Extract][GameObjNotFound]objName: " + target.gameObject.name
                                            + "; varName: " + tempGameObj.varName + "; objValue: " + (arrays[i].Values[j] as UnityEngine.GameObject).name);
                                    }
                                }
                                else
                                {
                                    tempGameObj.varGameObjIndexArray[j] = -1;
                                }
                            }
                            varGameObjArrays[x_gameobjs++] = tempGameObj;
                            break;
                    }
                }
            }
            // The base unit extracts after this subclass has captured all of its own data.
            base.Extract(target);
        }

        /// <summary>
        /// Calls base.Restore first, then restores each variable kind in the same order Extract
        /// read them, and switches state last.
        /// </summary>
        public override void Restore(UnityEngine.Component target)
        {
            base.Restore(target);
            PlayMakerFSM playMakerFSM = target as PlayMakerFSM;

            int i, iHash;
            
            if (playMakerFSM.FsmVariables.FloatVariables.Length > 0)
            {
                for (i = 0; i < playMakerFSM.FsmVariables.FloatVariables.Length; ++i)
                {
                    // The hash is recomputed from the live variable's name. A variable renamed or
                    // added since Extract finds no record and keeps its current value.
                    iHash = UnityEngine.Animator.StringToHash(playMakerFSM.FsmVariables.FloatVariables[i].Name);
                    TPlaymakerFSMVarFloat constVarFloat = FindItemByName(varFloats, iHash);
                    if (constVarFloat != null)
                    {
                        playMakerFSM.FsmVariables.FloatVariables[i].Value = constVarFloat.varFloat;
                    }
                }
            }

            if (playMakerFSM.FsmVariables.IntVariables.Length > 0)
            {
                for (i = 0; i < playMakerFSM.FsmVariables.IntVariables.Length; ++i)
                {
                    iHash = UnityEngine.Animator.StringToHash(playMakerFSM.FsmVariables.IntVariables[i].Name);
                    TPlaymakerFSMVarInt constVarInt = FindItemByName(varInts, iHash);
                    if (constVarInt != null)
                    {
                        playMakerFSM.FsmVariables.IntVariables[i].Value = constVarInt.varInt;
                    }
                }
            }

            if (playMakerFSM.FsmVariables.BoolVariables.Length > 0)
            {
                for (i = 0; i < playMakerFSM.FsmVariables.BoolVariables.Length; ++i)
                {
                    iHash = UnityEngine.Animator.StringToHash(playMakerFSM.FsmVariables.BoolVariables[i].Name);
                    TPlaymakerFSMVarBool constVarBool = FindItemByName(varBools, iHash);
                    if (constVarBool != null)
                    {
                        playMakerFSM.FsmVariables.BoolVariables[i].Value = constVarBool.varBool;
                    }
                }
            }

            if (playMakerFSM.FsmVariables.StringVariables.Length > 0)
            {
                for (i = 0; i < playMakerFSM.FsmVariables.StringVariables.Length; ++i)
                {
                    iHash = UnityEngine.Animator.StringToHash(playMakerFSM.FsmVariables.StringVariables[i].Name);
                    TPlaymakerFSMVarString constVarStr = FindItemByName(varStrings, iHash);
                    if (constVarStr != null)
                    {
                        playMakerFSM.FsmVariables.StringVariables[i].Value = constVarStr.varString;
                    }
                }
            }

            if (playMakerFSM.FsmVariables.Vector3Variables.Length > 0)
            {
                for (i = 0; i < playMakerFSM.FsmVariables.Vector3Variables.Length; ++i)
                {
                    iHash = UnityEngine.Animator.StringToHash(playMakerFSM.FsmVariables.Vector3Variables[i].Name);
                    TPlaymakerFSMVarVector3 constVarVec = FindItemByName(varVector3s, iHash);
                    if (constVarVec != null)
                    {
                        playMakerFSM.FsmVariables.Vector3Variables[i].Value = constVarVec.varVector3;
                    }
                }
            }

            if (playMakerFSM.FsmVariables.QuaternionVariables.Length > 0)
            {
                // One buffer is reused for every quaternion; GetQuat fills it by reference before
                // each assignment.
                UnityEngine.Quaternion tempQuat = UnityEngine.Quaternion.identity;
                for (i = 0; i < playMakerFSM.FsmVariables.QuaternionVariables.Length; ++i)
                {
                    iHash = UnityEngine.Animator.StringToHash(playMakerFSM.FsmVariables.QuaternionVariables[i].Name);
                    TPlaymakerFSMVarQuat constVarQuat = FindItemByName(varQuats, iHash);
                    if (constVarQuat!= null)
                    {
                        constVarQuat.GetQuat(ref tempQuat);
                        playMakerFSM.FsmVariables.QuaternionVariables[i].Value = tempQuat;
                    }
                }
            }

            if (playMakerFSM.FsmVariables.GameObjectVariables.Length > 0)
            {
                for (i = 0; i < playMakerFSM.FsmVariables.GameObjectVariables.Length; ++i)
                {
                    iHash = UnityEngine.Animator.StringToHash(playMakerFSM.FsmVariables.GameObjectVariables[i].Name);
                    TPlaymakerFSMVarGameObj constVarGameObj = FindItemByName(varGameObjs, iHash);
                    if (constVarGameObj != null)
                    {
                        // The stored index is turned back into an object through the same
                        // sceneData that produced it, and that includes an index of -1.
                        playMakerFSM.FsmVariables.GameObjectVariables[i].Value = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetGameObjectByIndex(constVarGameObj.varGameObjIndex);
                    }
                }
            }

            if (playMakerFSM.FsmVariables.MaterialVariables.Length > 0)
            {
                for (i = 0; i < playMakerFSM.FsmVariables.MaterialVariables.Length; ++i)
                {
                    iHash = UnityEngine.Animator.StringToHash(playMakerFSM.FsmVariables.MaterialVariables[i].Name);
                    TPlaymakerFSMVarMaterial constVarMaterial = FindItemByName(varMats, iHash);
                    if (constVarMaterial != null)
                    {
                        playMakerFSM.FsmVariables.MaterialVariables[i].Value = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetMaterialByIndex(constVarMaterial.varMatIndex);
                    }
                }
            }

            if (playMakerFSM.FsmVariables.ArrayVariables.Length > 0)
            {
                for (i = 0; i < playMakerFSM.FsmVariables.ArrayVariables.Length; ++i)
                {
                    iHash = UnityEngine.Animator.StringToHash(playMakerFSM.FsmVariables.ArrayVariables[i].Name);
                    // The switch uses the live variable's element type, so only the record array
                    // of that type is searched. A variable whose element type changed since
                    // Extract matches nothing.
                    switch (playMakerFSM.FsmVariables.ArrayVariables[i].ElementType)
                    {
                        case VariableType.Float:
                            TPlaymakerFSMVarFloatArray varFloatArr = FindItemByName(varFloatArrays, iHash);
                            if (varFloatArr == null) break;
                            playMakerFSM.FsmVariables.ArrayVariables[i].floatValues = varFloatArr.varFloatArray;
                            break;
                        case VariableType.Int:
                            TPlaymakerFSMVarIntArray varIntArr = FindItemByName(varIntArrays, iHash);
                            if (varIntArr == null) break;
                            playMakerFSM.FsmVariables.ArrayVariables[i].intValues = varIntArr.varIntArray;
                            break;
                        case VariableType.Bool:
                            TPlaymakerFSMVarBoolArray varBoolArr = FindItemByName(varBoolArrays, iHash);
                            if (varBoolArr == null) break;
                            playMakerFSM.FsmVariables.ArrayVariables[i].boolValues = varBoolArr.varBoolArray;
                            break;
                        case VariableType.Vector3:
                            TPlaymakerFSMVarVectorArray varVecArr = FindItemByName(varVector3Arrays, iHash);
                            if (varVecArr == null) break;
                            playMakerFSM.FsmVariables.ArrayVariables[i].vector4Values = varVecArr.varVectorArray;
                            break;
                        case VariableType.String:
                            TPlaymakerFSMVarStringArray varStrArr = FindItemByName(varStringArrays, iHash);
                            if (varStrArr == null) break;
                            playMakerFSM.FsmVariables.ArrayVariables[i].stringValues = varStrArr.varStringArray;
                            break;
                        case VariableType.GameObject:
                            TPlaymakerFSMVarGameObjArray varGameObjArr = FindItemByName(varGameObjArrays, iHash);
                            if (varGameObjArr == null) break;
                            // The Values array is replaced only when the slot counts differ.
                            // Otherwise the existing array is reused, and the loop below
                            // overwrites every slot.
                            if (playMakerFSM.FsmVariables.ArrayVariables[i].Values.Length != varGameObjArr.varGameObjIndexArray.Length)
                            {
                                playMakerFSM.FsmVariables.ArrayVariables[i].Values = new UnityEngine.GameObject[varGameObjArr.varGameObjIndexArray.Length];
                            }
                            for(int j = 0; j < varGameObjArr.varGameObjIndexArray.Length; ++j)
                            {
                                // -1 marks a slot that was empty or unresolved at Extract, and it
                                // is restored as null without a lookup.
                                if (varGameObjArr.varGameObjIndexArray[j] != -1)
                                {
                                    playMakerFSM.FsmVariables.ArrayVariables[i].Values[j] = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetGameObjectByIndex(varGameObjArr.varGameObjIndexArray[j]);
                                }
                                else
                                {
                                    playMakerFSM.FsmVariables.ArrayVariables[i].Values[j] = null;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            // The state is switched only after every variable holds its restored value, and only
            // when both the game object and the FSM are active.
            if (target.gameObject.activeSelf && playMakerFSM.Active)
            {
                playMakerFSM.SetState(activeStateName);
            }
        }

        public override bool Compare(UnityEngine.Component target)
        {
            return false;
        }

    }
}
