/*
 * Snapshots a character's root transform. When a PlayerMoveCommonController exists in its
 * children, it also captures that object's transform, its movement controller state, whether its
 * GrounderFBBIK is enabled, and the renderers named bag, body, dress and hair. Restore and Compare
 * find the same objects on the target by type and name, and skip any part that was not captured or
 * is not found. RestorCoroutine disables the NavMeshAgent around Restore and sets bit 2 of the
 * scene data manager's load flags while it runs.
 */
using RootMotion.FinalIK;
using System.Collections;
using Assets.Scripts.Game.Common.GameLogic;
using UnityEngine;
using UnityEngine.AI;
using Component = UnityEngine.Component;
namespace Assets.Scripts.Common.Components
{
    public class TSceneDataCharacterUnit
    {
        /// <summary>
        /// Slot indices into unitMeshes; MaxType is the array length, not a body part.
        /// </summary>
        public enum PlayBodyType
        {
            Bag = 0,
            Body = 1,
            Dress = 2,
            Hair = 3,
            MaxType = 4,
        }
        public TSceneDataTransformUnit unitCharTrans;
        public TSceneDataTransformUnit unitPlayTrans;
        public TSceneDataPlayerMoveCtrlUnit unitPlayMoveCtrl;
        public TSceneDataRendererUnit[] unitMeshes;
        /// <summary>
        /// Stays true when Extract found no PlayerMoveCommonController, and Restore then enables
        /// any grounder it finds.
        /// </summary>
        public bool enableIK = true;
        /// <summary>
        /// Linear search on GameObject name; returns the first match, or null when no item has that
        /// name.
        /// </summary>
        private T FindItemByName<T>(T[] items, string objName) where T: Component
        {
            for (var i=0; i<items.Length; ++i)
            {
                if (items[i].gameObject.name == objName)
                    return items[i];
            }
            return null;
        }
        public void Extract(GameObject target)
        {
            unitCharTrans = new TSceneDataTransformUnit();
            unitCharTrans.Extract(target.transform);
            PlayerMoveCommonController moveCtrl = target.GetComponentInChildren<PlayerMoveCommonController>();
            if (moveCtrl != null)
            {
                unitPlayTrans = new TSceneDataTransformUnit();
                unitPlayTrans.Extract(moveCtrl.transform);

                unitPlayMoveCtrl = new TSceneDataPlayerMoveCtrlUnit();
                unitPlayMoveCtrl.Extract(moveCtrl);
                
                // A missing grounder is recorded as IK off.
                GrounderFBBIK groundIK = moveCtrl.GetComponentInChildren<GrounderFBBIK>();
                if (groundIK)
                    enableIK = groundIK.enabled;
                else
                    enableIK = false;
                Renderer[] matList = moveCtrl.GetComponentsInChildren<Renderer>();
                // The array is allocated whenever there is any renderer. Slots whose named
                // renderer was not found stay null, and Restore and Compare skip null slots.
                if (matList.Length > 0)
                {
                    unitMeshes = new TSceneDataRendererUnit[(int) PlayBodyType.MaxType];

                    Renderer rend;
                    rend = FindItemByName(matList, "bag");
                    if (rend)
                    {
                        unitMeshes[(int) PlayBodyType.Bag] = new TSceneDataRendererUnit();
                        unitMeshes[(int) PlayBodyType.Bag].Extract(rend);
                    }
                    rend = FindItemByName(matList, "body");
                    if (rend)
                    {
                        unitMeshes[(int)PlayBodyType.Body] = new TSceneDataRendererUnit();
                        unitMeshes[(int)PlayBodyType.Body].Extract(rend);
                    }
                    rend = FindItemByName(matList, "dress");
                    if (rend)
                    {
                        unitMeshes[(int)PlayBodyType.Dress] = new TSceneDataRendererUnit();
                        unitMeshes[(int)PlayBodyType.Dress].Extract(rend);
                    }
                    rend = FindItemByName(matList, "hair");
                    if (rend)
                    {
                        unitMeshes[(int)PlayBodyType.Hair] = new TSceneDataRendererUnit();
                        unitMeshes[(int)PlayBodyType.Hair].Extract(rend);
                    }
                }
            }
        }

        public IEnumerator RestorCoroutine(GameObject target)
        {
            TPrefabSingleton<TSceneDataManager>.instance.inLoadProcess |= 2u;
            PlayerMoveCommonController moveCtrl = target.GetComponentInChildren<PlayerMoveCommonController>();
            // A disabled agent does not drive the transform, so the restored transform stands. The
            // agent's earlier enabled state is put back one frame after Restore.
            var agent = moveCtrl != null ? moveCtrl.GetComponent<NavMeshAgent>() : null;
            // Records false when there is no agent, but it is only written back when an agent
            // exists.
            bool orgValue = agent != null && agent.enabled;

            if (agent != null)
                agent.enabled = false;

            // One frame passes before Restore and one after it, both inside the bit-2 window.
            yield return null;
            Restore(target);
            yield return null;
            if (agent != null)
                agent.enabled = orgValue;
            TPrefabSingleton<TSceneDataManager>.instance.inLoadProcess &= ~2u;
        }

        public void Restore(GameObject target)
        {
            if (unitCharTrans != null)
            {
                Transform charTrans = target.GetComponent<Transform>();
                unitCharTrans.Restore(charTrans);
            }
            PlayerMoveCommonController moveCtrl = target.GetComponentInChildren<PlayerMoveCommonController>();
            if (moveCtrl != null)
            {
                if (unitPlayTrans != null)
                {
                    Transform trans = moveCtrl.GetComponent<Transform>();
                    unitPlayTrans.Restore(trans);
                }
                if (unitPlayMoveCtrl != null)
                {
                    unitPlayMoveCtrl.Restore(moveCtrl);
                }
                // The IK flag is written whenever a grounder exists, even if the snapshot had
                // none, in which case it holds the default true.
                GrounderFBBIK groundIK = moveCtrl.GetComponentInChildren<GrounderFBBIK>();
                if (groundIK)
                    groundIK.enabled = enableIK;
                if (unitMeshes != null)
                {
                    // The renderers are fetched fresh from the target, so names are matched
                    // against its current children, not against the objects seen at Extract.
                    Renderer[] rendComponents = moveCtrl.GetComponentsInChildren<Renderer>();
                    Renderer rend;
                    if (unitMeshes[(int) PlayBodyType.Bag] != null)
                    {
                        rend = FindItemByName(rendComponents, "bag");
                        if (rend != null)
                            unitMeshes[(int) PlayBodyType.Bag].Restore(rend);
                    }

                    if (unitMeshes[(int)PlayBodyType.Body] != null)
                    {
                        rend = FindItemByName(rendComponents, "body");
                        if (rend != null)
                            unitMeshes[(int)PlayBodyType.Body].Restore(rend);
                    }

                    if (unitMeshes[(int)PlayBodyType.Dress] != null)
                    {
                        rend = FindItemByName(rendComponents, "dress");
                        if (rend != null)
                            unitMeshes[(int)PlayBodyType.Dress].Restore(rend);
                    }

                    if (unitMeshes[(int)PlayBodyType.Hair] != null)
                    {
                        rend = FindItemByName(rendComponents, "hair");
                        if (rend != null)
                            unitMeshes[(int)PlayBodyType.Hair].Restore(rend);
                    }

                }

                // After the renderers are restored, ResetShaderParameter is called on a
                // ShadowCasterObject on the same object, if one is present.
                var shadowObj = moveCtrl.GetComponent<ShadowCasterObject>();
                if (shadowObj != null)
                    shadowObj.ResetShaderParameter();

            }
        }

        /// <summary>
        /// Checks the parts in the same order as Restore and stops at the first mismatch. Anything
        /// not captured, or not present on the target, counts as matching.
        /// </summary>
        public bool Compare(GameObject target)
        {
            if (unitCharTrans != null && !unitCharTrans.Compare(target.transform))
                return false;

            PlayerMoveCommonController moveCtrl = target.GetComponentInChildren<PlayerMoveCommonController>();
            if (moveCtrl != null)
            {
                if (unitPlayTrans != null && !unitPlayTrans.Compare(moveCtrl.transform))
                    return false;



                if (unitPlayMoveCtrl != null && !unitPlayMoveCtrl.Compare(moveCtrl))
                    return false;

                GrounderFBBIK groundIK = moveCtrl.GetComponentInChildren<GrounderFBBIK>();
                // A target without a grounder passes this check whatever enableIK holds.
                if (groundIK && groundIK.enabled != enableIK)
                    return false;

                if (unitMeshes != null)
                {
                    Renderer[] rendComponents = moveCtrl.GetComponentsInChildren<Renderer>();
                    Renderer rend;

                    if (unitMeshes[(int)PlayBodyType.Bag] != null)
                    {
                        rend = FindItemByName(rendComponents, "bag");
                        if (rend != null && !unitMeshes[(int)PlayBodyType.Bag].Compare(rend))
                            return false;
                    }
                    if (unitMeshes[(int)PlayBodyType.Body] != null)
                    {
                        rend = FindItemByName(rendComponents, "body");
                        if (rend != null && !unitMeshes[(int)PlayBodyType.Body].Compare(rend))
                            return false;
                    }
                    if (unitMeshes[(int)PlayBodyType.Dress] != null)
                    {
                        rend = FindItemByName(rendComponents, "dress");
                        if (rend != null && !unitMeshes[(int)PlayBodyType.Dress].Compare(rend))
                            return false;
                    }
                    if (unitMeshes[(int)PlayBodyType.Hair] != null)
                    {
                        rend = FindItemByName(rendComponents, "hair");
                        if (rend != null && !unitMeshes[(int)PlayBodyType.Hair].Compare(rend))
                            return false;
                    }
                }
            }
            return true;
        }
    }
}
