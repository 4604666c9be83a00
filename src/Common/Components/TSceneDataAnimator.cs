/*
 * Snapshots an Animator's enabled flag, its layer-0 current state and its float, int and bool
 * parameters into plain data records, then can push them back or check whether a live Animator
 * still matches. Extract counts the parameters by type, sizes three arrays, and fills them in a
 * second pass. Restore and Compare only read those arrays, so they must be populated first.
 * Trigger parameters are not captured.
 */
using UnityEngine;

namespace Assets.Scripts.Common.Components
{
    /// <summary>
    /// Name and type of one Animator parameter; each subclass adds a value of the matching type.
    /// </summary>
    public class TSceneDataAnimatorParamUnit
    {
        public string name;
        public AnimatorControllerParameterType type;
    }

    public class TSceneDataAnimatorFloatParamUnit : TSceneDataAnimatorParamUnit
    {
        public float value;
    }

    public class TSceneDataAnimatorIntParamUnit : TSceneDataAnimatorParamUnit
    {
        public int value;
    }

    public class TSceneDataAnimatorBoolParamUnit : TSceneDataAnimatorParamUnit
    {
        public bool value;
    }

    public class TSceneDataAnimatorUnit : TSceneDataComponentUnit
    {
        public int stateNameHash;
        public TSceneDataAnimatorFloatParamUnit[] floatAnimParams;
        public TSceneDataAnimatorIntParamUnit[] intAnimParams;
        public TSceneDataAnimatorBoolParamUnit[] boolAnimParams;

        public override void Extract(Component target)
        {
            base.Extract(target);

            // target must be an Animator; the calls below dereference the cast result without a
            // check.
            Animator animator = target as Animator;

            AnimatorControllerParameter[] animParameters;

            // With no controller, or when the Animator is inactive or disabled, nothing is read:
            // the state hash becomes 0 and all three arrays end up empty.
            if (animator.runtimeAnimatorController &&
                animator.isActiveAndEnabled)
            {
                // Only layer 0's current state is stored, by its short name hash, which Restore
                // passes to Play.
                stateNameHash = animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
                animParameters = animator.parameters;
            }
            else
            {
                stateNameHash = 0;
                animParameters = new AnimatorControllerParameter[0];
            }

            int iInitCount = 0;
            int iBoolParamCount, iIntParamCount, iFloatParamCount;

            iFloatParamCount = iIntParamCount = iBoolParamCount = iInitCount;

            // The first pass only counts each type, so the arrays are allocated at exact size;
            // e.g. Float, Bool, Float, Trigger gives 2 floats, 0 ints and 1 bool.
            for (int i = 0; i < animParameters.Length; ++i)
            {
                switch (animParameters[i].type)
                {
                    case AnimatorControllerParameterType.Float:
                        {
                            ++iFloatParamCount;
                            break;
                        }

                    case AnimatorControllerParameterType.Int:
                        {
                            ++iIntParamCount;
                            break;
                        }

                    case AnimatorControllerParameterType.Bool:
                        {
                            ++iBoolParamCount;
                            break;
                        }
                    // Triggers and any other parameter type are dropped in both passes.
                    default:
                        break;
                }
            }

            floatAnimParams = new TSceneDataAnimatorFloatParamUnit[iFloatParamCount];
            intAnimParams = new TSceneDataAnimatorIntParamUnit[iIntParamCount];
            boolAnimParams = new TSceneDataAnimatorBoolParamUnit[iBoolParamCount];


            // The counters are reused as write cursors for the second pass, restarting at 0.
            int iParamIndex = 0;
            iBoolParamCount = iParamIndex;
            iIntParamCount = iParamIndex;
            iFloatParamCount = iParamIndex;

            for (int i = 0; i < animParameters.Length; ++i)
            {
                switch (animParameters[i].type)
                {
                    case AnimatorControllerParameterType.Float:
                        {
                            floatAnimParams[iFloatParamCount] = new TSceneDataAnimatorFloatParamUnit();
                            floatAnimParams[iFloatParamCount].name = animParameters[i].name;
                            floatAnimParams[iFloatParamCount].type = animParameters[i].type;
                            floatAnimParams[iFloatParamCount].value = animator.GetFloat(animParameters[i].name);
                            ++iFloatParamCount;
                            break;
                        }

                    case AnimatorControllerParameterType.Int:
                        {
                            intAnimParams[iIntParamCount] = new TSceneDataAnimatorIntParamUnit();
                            intAnimParams[iIntParamCount].name = animParameters[i].name;
                            intAnimParams[iIntParamCount].type = animParameters[i].type;
                            intAnimParams[iIntParamCount].value = animator.GetInteger(animParameters[i].name);
                            ++iIntParamCount;
                            break;
                        }

                    case AnimatorControllerParameterType.Bool:
                        {
                            boolAnimParams[iBoolParamCount] = new TSceneDataAnimatorBoolParamUnit();
                            boolAnimParams[iBoolParamCount].name = animParameters[i].name;
                            boolAnimParams[iBoolParamCount].type = animParameters[i].type;
                            boolAnimParams[iBoolParamCount].value = animator.GetBool(animParameters[i].name);
                            ++iBoolParamCount;
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        public override void Restore(Component target)
        {
            // The base restores the enabled flag first, so a stored enabled value of true already
            // applies when isActiveAndEnabled is checked below.
            base.Restore(target);

            Animator animator = target as Animator;

            // Parameters are applied only under the same condition Extract used to read them;
            // otherwise only the enabled flag is restored.
            if (animator.runtimeAnimatorController != null && animator.isActiveAndEnabled)
            {
                for (int i = 0; i < floatAnimParams.Length; ++i)
                    animator.SetFloat(floatAnimParams[i].name, floatAnimParams[i].value);

                for (int i = 0; i < intAnimParams.Length; ++i)
                    animator.SetInteger(intAnimParams[i].name, intAnimParams[i].value);

                for (int i = 0; i < boolAnimParams.Length; ++i)
                    animator.SetBool(boolAnimParams[i].name, boolAnimParams[i].value);

                // The parameters are set first, then the saved layer-0 state is played by its
                // hash.
                animator.Play(stateNameHash);
            }
        }

        /// <summary>
        /// Returns false at the first mismatch, in this order: enabled flag, layer-0 state hash,
        /// then each stored parameter by name. Floats use CompareFloat's tolerance, and ints and
        /// bools must be exactly equal. Parameters the Animator has but the snapshot lacks are not
        /// checked.
        /// </summary>
        public override bool Compare(Component target)
        {
            if (!base.Compare(target))
                return false;

            Animator animator = target as Animator;

            if (stateNameHash != animator.GetCurrentAnimatorStateInfo(0).shortNameHash)
                return false;

            for (int i = 0; i < floatAnimParams.Length; ++i)
            {
                if (!TSceneDataCompareUnit.CompareFloat(floatAnimParams[i].value, animator.GetFloat(floatAnimParams[i].name)))
                    return false;
            }

            for (int i = 0; i < intAnimParams.Length; ++i)
            {
                if (intAnimParams[i].value != animator.GetInteger(intAnimParams[i].name))
                    return false;
            }

            for (int i = 0; i < boolAnimParams.Length; ++i)
            {
                if (boolAnimParams[i].value != animator.GetBool(boolAnimParams[i].name))
                    return false;
            }

            return true;
        }
    }
}
