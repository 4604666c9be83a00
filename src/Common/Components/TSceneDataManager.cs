/*
 * Records the state of scene GameObjects into plain serializable units, writes that state back,
 * and checks whether a live object still matches it. TSceneDataGameObjectUnit stores the active
 * flag, layer name, parent, transform and one optional sub-unit for each recognised component
 * type. Restore and Compare look up the same component type on the target and act only when both
 * the stored unit and the live component exist. Parent and shadow-caster references are stored as
 * integer indices, and both directions of that mapping go through the sceneData of the
 * TSceneDataManager singleton, so the same index order must hold when restoring as when
 * extracting. Each component unit handles its own fields first and then defers to
 * TSceneDataComponentUnit for the shared part.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Object = UnityEngine.Object;
using Assets.Scripts.Game.Common.GameLogic;
using Assets.Scripts.Game.Theater.GameLogic;

namespace Assets.Scripts.Common.Components
{
    /// <summary>
    /// extract/restore object's info
    /// </summary>
    public class TSceneDataGameObjectUnit
    {
        /// <summary>
        /// object's name
        /// </summary>
        public string name;
        /// <summary>
        /// object's layer
        /// </summary>
        public string layerName;
        /// <summary>
        /// object is active or not
        /// </summary>
        public bool isActive;
        /// <summary>
        /// object is deleted or not
        /// </summary>
        public bool isDestroy;
        /// <summary>
        /// object's parent idx
        /// </summary>
        public int parentIdx;
        /// <summary>
        /// object's transform info
        /// </summary>
        public TSceneDataTransformUnit unitTransform;
        /// <summary>
        /// object's renderer info
        /// </summary>
        public TSceneDataRendererUnit unitRenderer;
        /// <summary>
        /// object's animator info
        /// </summary>
        public TSceneDataAnimatorUnit unitAnimator;
        /// <summary>
        /// object's collider info
        /// </summary>
        public TSceneDataColliderUnit unitCollider;
        /// <summary>
        /// object's interact object info
        /// </summary>
        public TSceneDataInteractObjUnit unitInteractObj;
        /// <summary>
        /// object's 2nd interact object info
        /// </summary>
        public TSceneData2ndInteractObjUnit unit2ndInteractObj;
        /// <summary>
        /// object's shadow projector info
        /// </summary>
        public TSceneDataShadowProjectorUnit unitShadowProj;
        /// <summary>
        /// object's light info
        /// </summary>
        public TSceneDataLightUnit unitLight;
        /// <summary>
        /// object's playmaker fsms
        /// </summary>
        public TSceneDataPlaymakerFSMUnit[] unitPlaymakers;
        /// <summary>
        /// object's normal transport gate
        /// </summary>
        public TSceneDataShadowTransGateUnit unitNrmShadowTransGate;
        /// <summary>
        /// object's teleport transport gate
        /// </summary>
        public TSceneDataTeleShadowTransGateUnit unitTeleShadowTransGate;
        /// <summary>
        /// object's light switch group
        /// </summary>
        public TSceneDataLightsBlinkUnit unitLightBlink;
        /// <summary>
        /// object's navmeshobstacle
        /// </summary>
        public TSceneDataComponentUnit unitNavMeshObstacle;
        /// <summary>
        /// object's ragdoll controller
        /// </summary>
        public TSceneDataRagdollControllerUnit unitRagdollCtrl;
        /// <summary>
        /// object's tab controller manager
        /// </summary>
        public TSceneDataTabManagerUnit unitTabManager;

        /// <summary>
        /// default construct
        /// </summary>
        public TSceneDataGameObjectUnit()
        {
        }

        /// <summary>
        /// extract game object information
        /// </summary>
        /// <param name="target">target game object</param>
        public void Extract(GameObject target)
        {
            // activeSelf is the object's own flag, not whether it is active in the hierarchy, so a
            // child under an inactive parent can still be recorded as active.
            name = target.name;
            isActive = target.activeSelf;
            // The parent is stored as an index into the scene data rather than as a reference so
            // it can be serialized, and -1 marks a root object.
            if (target.transform.parent != null)
            {
                parentIdx = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetIndexByGameObject(target.transform.parent.gameObject);
            }
            else
            {
                parentIdx = -1;
            }
            // The layer is kept by name and turned back into a number with NameToLayer in Restore,
            // so the stored value does not depend on layer numbering.
            layerName = LayerMask.LayerToName(target.layer);
            
            // The transform is extracted unconditionally, so unitTransform is never null after
            // Extract, and Restore and Compare always process it.
            unitTransform = new TSceneDataTransformUnit();
            unitTransform.Extract(target.transform);

            // player don't need save animator data
            bool isPlayer = false;
            // Being the player has only one effect here: its Animator state is not captured, so
            // Restore and Compare leave the player's animator alone.
            if (target.GetComponent<PlayerMoveCommonController>() != null)
            {
                isPlayer = true;
            }

            // Only the renderer, animator and PlayMaker fields are explicitly set to null when
            // their component is missing; the other component fields keep whatever value they
            // already held before this call.
            Renderer comRenderer = target.GetComponent<Renderer>();
            // Unity's Object-to-bool conversion is false for both a null reference and a destroyed
            // component.
            if (comRenderer)
            {
                unitRenderer = new TSceneDataRendererUnit();
                unitRenderer.Extract(comRenderer);
            }
            else
            {
                unitRenderer = null;
            }
            
            Animator comAnimator = target.GetComponent<Animator>();
            // With the player excluded, unitAnimator stays null, which makes the later Restore and
            // Compare blocks skip the animator entirely.
            if (comAnimator && !isPlayer)
            {
                unitAnimator = new TSceneDataAnimatorUnit();
                unitAnimator.Extract(comAnimator);
            }
            else
            {
                unitAnimator = null;
            }

            Collider comCollider = target.GetComponent<Collider>();
            if (comCollider)
            {
                unitCollider = new TSceneDataColliderUnit();
                unitCollider.Extract(comCollider);
            }

            // This and each following component block repeats one pattern: a unit is created and
            // filled only when the component is present on the object.
            InteractObjectEx comInteractObj = target.GetComponent<InteractObjectEx>();
            if (comInteractObj)
            {
                unitInteractObj = new TSceneDataInteractObjUnit();
                unitInteractObj.Extract(comInteractObj);
            }

            TSecondInteractObject com2ndInteractObj = target.GetComponent<TSecondInteractObject>();
            if (com2ndInteractObj)
            {
                unit2ndInteractObj = new TSceneData2ndInteractObjUnit();
                unit2ndInteractObj.Extract(com2ndInteractObj);
            }

            TShadowProjector comShadowProj = target.GetComponent<TShadowProjector>();
            if (comShadowProj)
            {
                unitShadowProj = new TSceneDataShadowProjectorUnit();
                unitShadowProj.Extract(comShadowProj);
            }

            Light comLight = target.GetComponent<Light>();
            if (comLight)
            {
                unitLight = new TSceneDataLightUnit();
                unitLight.Extract(comLight);
            }

            NormalShadowTransGate comNrmShadowTransGate = target.GetComponent<NormalShadowTransGate>();
            if (comNrmShadowTransGate)
            {
                unitNrmShadowTransGate = new TSceneDataShadowTransGateUnit();
                unitNrmShadowTransGate.Extract(comNrmShadowTransGate);
            }

            TeleportShadowTransGate comTeleShadowTransGate = target.GetComponent<TeleportShadowTransGate>();
            if (comTeleShadowTransGate)
            {
                unitTeleShadowTransGate = new TSceneDataTeleShadowTransGateUnit();
                unitTeleShadowTransGate.Extract(comTeleShadowTransGate);
            }

            Assets.Scripts.Game.Attric.GameLogic.LightsBlink comLightBlink = target.GetComponent<Assets.Scripts.Game.Attric.GameLogic.LightsBlink>();
            if (comLightBlink)
            {
                unitLightBlink = new TSceneDataLightsBlinkUnit();
                unitLightBlink.Extract(comLightBlink);
            }

            // The NavMeshObstacle is held in the plain base unit, so only what
            // TSceneDataComponentUnit itself extracts is recorded for it.
            UnityEngine.AI.NavMeshObstacle comNavMeshObstacle = target.GetComponent<UnityEngine.AI.NavMeshObstacle>();
            if (comNavMeshObstacle)
            {
                unitNavMeshObstacle = new TSceneDataComponentUnit();
                unitNavMeshObstacle.Extract(comNavMeshObstacle);
            }

            RagdollController comRagdollCtrl = target.GetComponent<RagdollController>();
            if (comRagdollCtrl)
            {
                unitRagdollCtrl = new TSceneDataRagdollControllerUnit();
                unitRagdollCtrl.Extract(comRagdollCtrl);
            }

            TabControllerManager comTabCtrlMgr = target.GetComponent<TabControllerManager>();
            if (comTabCtrlMgr)
            {
                unitTabManager = new TSceneDataTabManagerUnit();
                unitTabManager.Extract(comTabCtrlMgr);
            }
            
            // playmaker fsms
            PlayMakerFSM[] fsmArray = target.GetComponents<PlayMakerFSM>();
            // One unit per PlayMakerFSM, in component order; Restore and Compare later pair them
            // with live FSMs by fsmName, not by position, so reordering the components does not
            // break the pairing.
            if (fsmArray.Length > 0)
            {
                unitPlaymakers = new TSceneDataPlaymakerFSMUnit[fsmArray.Length];
                for (int i = 0; i < unitPlaymakers.Length; ++i)
                {
                    unitPlaymakers[i] = new TSceneDataPlaymakerFSMUnit();
                    unitPlaymakers[i].Extract(fsmArray[i]);
                }
            }
            else
            {
                unitPlaymakers = null;
            }
        }

        /// <summary>
        /// Linear search for the first FSM whose FsmName equals the given name, or null if none
        /// does; with two FSMs sharing a name, both stored units pair with the first.
        /// </summary>
        private PlayMakerFSM FindItemByName(PlayMakerFSM[] fsmArray, string fsmName)
        {
            for (int i = 0; i < fsmArray.Length; ++i)
            {
                if (fsmArray[i].FsmName == fsmName)
                {
                    return fsmArray[i];
                }
            }
            
            return null;
        }
        /// <summary>
        /// restore game object information
        /// </summary>
        /// <param name="target">target game object</param>
        public void Restore(GameObject target)
        {
            // SetActive is only called on an actual change, avoiding a redundant toggle when the
            // state already matches.
            if (target.activeSelf != isActive)
            {
                target.SetActive(isActive);
            }
            // A parent index of -1 leaves the current parent untouched, so restoring a root
            // snapshot does not detach an object that has since been parented; an index whose
            // lookup returns null is also skipped.
            if (parentIdx != -1)
            {
                GameObject parent = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetGameObjectByIndex(parentIdx);

                if (parent != null && parent.transform != target.transform.parent)
                {
                    // Assigning transform.parent keeps the world pose; because the parent is set
                    // before unitTransform.Restore below, the restored transform is applied under
                    // the correct parent.
                    target.transform.parent = parent.transform;
                }
            }
            
            // An empty or null stored layer name leaves the layer unchanged.
            if (string.IsNullOrEmpty(layerName) == false)
            {
                target.layer = LayerMask.NameToLayer(layerName);
            }

            if (unitTransform != null)
            {
                Transform comTransform = target.GetComponent<Transform>();
                unitTransform.Restore(comTransform);
            }

            // Each optional unit is restored only if both the stored unit and the matching live
            // component exist; a component removed since extraction is silently skipped rather
            // than recreated.
            if (unitRenderer != null)
            {
                Renderer comRenderer = target.GetComponent<Renderer>();
                if (comRenderer != null)
                {
                    unitRenderer.Restore(comRenderer);
                }
            }

            if (unitAnimator != null)
            {
                Animator comAnimator = target.GetComponent<Animator>();
                if (comAnimator)
                {
                    unitAnimator.Restore(comAnimator);
                }
            }

            if (unitCollider != null)
            {
                Collider comCollider = target.GetComponent<Collider>();
                if (comCollider)
                {
                    unitCollider.Restore(comCollider);
                }
            }

            if (unitInteractObj != null)
            {
                InteractObjectEx comInteractObj = target.GetComponent<InteractObjectEx>();
                if (comInteractObj)
                {
                    unitInteractObj.Restore(comInteractObj);
                }
            }

            if (unit2ndInteractObj != null)
            {
                TSecondInteractObject com2ndInteractObj = target.GetComponent<TSecondInteractObject>();
                if (com2ndInteractObj)
                {
                    unit2ndInteractObj.Restore(com2ndInteractObj);
                }
            }

            if (unitShadowProj != null)
            {
                TShadowProjector comShadowProj = target.GetComponent<TShadowProjector>();
                if (comShadowProj)
                {
                    unitShadowProj.Restore(comShadowProj);
                }
            }

            if (unitLight != null)
            {
                Light comLight = target.GetComponent<Light>();
                if (comLight)
                {
                    unitLight.Restore(comLight);
                }
            }

            if (unitNrmShadowTransGate != null)
            {
                NormalShadowTransGate comNrmShadowTransGate = target.GetComponent<NormalShadowTransGate>();
                if (comNrmShadowTransGate)
                {
                    unitNrmShadowTransGate.Restore(comNrmShadowTransGate);
                }
            }

            if (unitTeleShadowTransGate != null)
            {
                TeleportShadowTransGate comTeleShadowTransGate = target.GetComponent<TeleportShadowTransGate>();
                if (comTeleShadowTransGate)
                {
                    unitTeleShadowTransGate.Restore(comTeleShadowTransGate);
                }
            }

            if (unitLightBlink != null)
            {
                Assets.Scripts.Game.Attric.GameLogic.LightsBlink comLightBlink = target.GetComponent<Assets.Scripts.Game.Attric.GameLogic.LightsBlink>();
                if (comLightBlink)
                {
                    unitLightBlink.Restore(comLightBlink);
                }
            }

            if (unitNavMeshObstacle != null)
            {
                UnityEngine.AI.NavMeshObstacle comNavMeshObstacle = target.GetComponent<UnityEngine.AI.NavMeshObstacle>();
                if (comNavMeshObstacle)
                {
                    unitNavMeshObstacle.Restore(comNavMeshObstacle);
                }
            }

            if (unitRagdollCtrl != null)
            {
                RagdollController comRagdollCtrl = target.GetComponent<RagdollController>();
                if (comRagdollCtrl)
                {
                    unitRagdollCtrl.Restore(comRagdollCtrl);
                }
            }

            if (unitTabManager != null)
            {
                TabControllerManager comTabCtrlMgr = target.GetComponent<TabControllerManager>();
                if (comTabCtrlMgr)
                {
                    unitTabManager.Restore(comTabCtrlMgr);
                }
            }

            // playmaker fsms
            if (unitPlaymakers != null)
            {
                // Stored FSM units with no same-named FSM on the target are skipped, and FSMs on
                // the target that were not stored are left untouched.
                PlayMakerFSM[] fsmArray = target.GetComponents<PlayMakerFSM>();
                for (int i = 0; i < unitPlaymakers.Length; ++i)
                {
                    var fsm = FindItemByName(fsmArray, unitPlaymakers[i].fsmName);
                    if (fsm != null)
                    {
                        unitPlaymakers[i].Restore(fsm);
                    }
                }
            }
        }
        /// <summary>
        /// compare extract info and target object's info 
        /// </summary>
        /// <param name="target">target game object</param>
        /// <returns>extract info same as target object's info or not</returns>
        public bool Compare(GameObject target)
        {
            // Returns false at the first mismatch found. A stored unit whose component is now
            // missing counts as matching, and active flag, layer, parent, NavMeshObstacle, ragdoll
            // and tab manager state are not compared at all.
            if (unitTransform != null)
            {
                Transform comTransform = target.GetComponent<Transform>();
                if (unitTransform.Compare(comTransform) == false)
                {
                    return false;
                }
            }

            if (unitRenderer != null)
            {
                Renderer comRenderer = target.GetComponent<Renderer>();
                // A missing renderer does not fail the comparison; only a present renderer with
                // different data does.
                if (comRenderer != null && unitRenderer.Compare(comRenderer) == false)
                {
                    return false;
                }
            }

            if (unitAnimator != null)
            {
                Animator comAnimator = target.GetComponent<Animator>();
                if (comAnimator && unitAnimator.Compare(comAnimator) == false)
                {
                    return false;
                }
            }

            if (unitCollider != null)
            {
                Collider comCollider = target.GetComponent<Collider>();
                if (comCollider && unitCollider.Compare(comCollider) == false)
                {
                    return false;
                }
            }

            if (unitInteractObj != null)
            {
                InteractObjectEx comInteractObj = target.GetComponent<InteractObjectEx>();
                if (comInteractObj && unitInteractObj.Compare(comInteractObj) == false)
                {
                    return false;
                }
            }

            if (unit2ndInteractObj != null)
            {
                TSecondInteractObject com2ndInteractObj = target.GetComponent<TSecondInteractObject>();
                if (com2ndInteractObj && unit2ndInteractObj.Compare(com2ndInteractObj) == false)
                {
                    return false;
                }
            }

            if (unitShadowProj != null)
            {
                TShadowProjector comShadowProj = target.GetComponent<TShadowProjector>();
                if (comShadowProj && unitShadowProj.Compare(comShadowProj) == false)
                {
                    return false;
                }
            }

            if (unitLight != null)
            {
                Light comLight = target.GetComponent<Light>();
                if (comLight && unitLight.Compare(comLight) == false)
                {
                    return false;
                }
            }

            if (unitNrmShadowTransGate != null)
            {
                NormalShadowTransGate comNrmShadowTransGate = target.GetComponent<NormalShadowTransGate>();
                if (comNrmShadowTransGate && unitNrmShadowTransGate.Compare(comNrmShadowTransGate) == false)
                {
                    return false;
                }
            }

            if (unitTeleShadowTransGate != null)
            {
                TeleportShadowTransGate comTeleShadowTransGate = target.GetComponent<TeleportShadowTransGate>();
                if (comTeleShadowTransGate && unitTeleShadowTransGate.Compare(comTeleShadowTransGate) == false)
                {
                    return false;
                }
            }

            if (unitLightBlink != null)
            {
                Assets.Scripts.Game.Attric.GameLogic.LightsBlink comLightBlink = target.GetComponent<Assets.Scripts.Game.Attric.GameLogic.LightsBlink>();
                if (comLightBlink && unitLightBlink.Compare(comLightBlink) == false)
                {
                    return false;
                }
            }

            // playmaker fsms
            if (unitPlaymakers != null)
            {
                PlayMakerFSM[] fsmArray = target.GetComponents<PlayMakerFSM>();
                for (int i = 0; i < unitPlaymakers.Length; ++i)
                {
                    var fsm = FindItemByName(fsmArray, unitPlaymakers[i].fsmName);
                    // As in Restore, FSMs are paired by name and an unmatched stored FSM is
                    // ignored rather than treated as a difference.
                    if (fsm != null && unitPlaymakers[i].Compare(fsm) == false)
                    {
                        return false;
                    }
                }
            }
            
            // Reached only when every stored unit that has a live counterpart reported equality.
            return true;
        }
    }

    /// <summary>
    /// InteractObjectEx information
    /// </summary>
    public class TSceneDataInteractObjUnit : TSceneDataComponentUnit
    {
        /// <summary>
        /// interactable or not
        /// </summary>
        public bool interactable;
        
        /// <summary>
        /// default construct
        /// </summary>
        public TSceneDataInteractObjUnit()
        {
        }
        /// <summary>
        /// extract game object component information
        /// </summary>
        /// <param name="target">target component</param>
        public override void Extract(Component target)
        {
            // The as-cast yields null for any other component type and the next line would then
            // throw, so callers must pass an InteractObjectEx, as TSceneDataGameObjectUnit does.
            InteractObjectEx comInteractObj = target as InteractObjectEx;
            interactable = comInteractObj.interactable;
            // The own field is handled before the base call, the same order used by every
            // component unit in this file.
            base.Extract(target);
        }
        /// <summary>
        /// restore game object component information
        /// </summary>
        /// <param name="target">target component</param>
        public override void Restore(Component target)
        {
            InteractObjectEx comInteractObj = target as InteractObjectEx;
            comInteractObj.interactable = interactable;
            base.Restore(target);
        }
        /// <summary>
        /// compare extract info and target object's info 
        /// </summary>
        /// <param name="target">target component</param>
        /// <returns>extract info same as target object's info or not</returns>
        public override bool Compare(Component target)
        {
            InteractObjectEx comInteractObj = target as InteractObjectEx;
            // The own flag is checked first; the base comparison only runs when it matches.
            if (comInteractObj.interactable!=interactable)
            {
                return false;
            }
            return base.Compare(target);
        }
    }

    /// <summary>
    /// TSecondInteractObject information
    /// </summary>
    public class TSceneData2ndInteractObjUnit : TSceneDataComponentUnit
    {
        /// <summary>
        /// active or not
        /// </summary>
        public bool isActive;

        /// <summary>
        /// default construct
        /// </summary>
        public TSceneData2ndInteractObjUnit()
        {
        }
        /// <summary>
        /// extract game object component information
        /// </summary>
        /// <param name="target">target component</param>
        public override void Extract(Component target)
        {
            // The target must be a TSecondInteractObject, or the as-cast gives null and reading
            // isActive throws.
            TSecondInteractObject com2ndInteractObj = target as TSecondInteractObject;
            isActive = com2ndInteractObj.isActive;
            base.Extract(target);
        }
        /// <summary>
        /// restore game object component information
        /// </summary>
        /// <param name="target">target component</param>
        public override void Restore(Component target)
        {
            TSecondInteractObject com2ndInteractObj = target as TSecondInteractObject;
            // Writes the flag straight onto the component, without checking whether it differs.
            com2ndInteractObj.isActive = isActive;
            base.Restore(target);
        }
        /// <summary>
        /// compare extract info and target object's info 
        /// </summary>
        /// <param name="target">target component</param>
        /// <returns>extract info same as target object's info or not</returns>
        public override bool Compare(Component target)
        {
            TSecondInteractObject com2ndInteractObj = target as TSecondInteractObject;
            if (com2ndInteractObj.isActive != isActive)
            {
                return false;
            }
            return base.Compare(target);
        }
    }

    /// <summary>
    /// LightsBlink information
    /// </summary>
    public class TSceneDataLightsBlinkUnit : TSceneDataComponentUnit
    {
        /// <summary>
        /// lights style
        /// </summary>
	    public int lightStyle;

        /// <summary>
        /// default construct
        /// </summary>
        public TSceneDataLightsBlinkUnit()
        {
        }
        /// <summary>
        /// extract game object component information
        /// </summary>
        /// <param name="target">target component</param>
        public override void Extract(Component target)
        {
            // The target must be a LightsBlink from the Attric namespace, or the as-cast gives
            // null and the field access throws.
            Assets.Scripts.Game.Attric.GameLogic.LightsBlink comLightBlink = target as Assets.Scripts.Game.Attric.GameLogic.LightsBlink;
            lightStyle = comLightBlink.lightsStyle;
            base.Extract(target);
        }
        /// <summary>
        /// restore game object component information
        /// </summary>
        /// <param name="target">target component</param>
        public override void Restore(Component target)
        {
            Assets.Scripts.Game.Attric.GameLogic.LightsBlink comLightBlink = target as Assets.Scripts.Game.Attric.GameLogic.LightsBlink;
            comLightBlink.lightsStyle = lightStyle;
            base.Restore(target);
        }
        /// <summary>
        /// compare extract info and target object's info 
        /// </summary>
        /// <param name="target">target component</param>
        /// <returns>extract info same as target object's info or not</returns>
        public override bool Compare(Component target)
        {
            Assets.Scripts.Game.Attric.GameLogic.LightsBlink comLightBlink = target as Assets.Scripts.Game.Attric.GameLogic.LightsBlink;
            // The style is an int, so the comparison is exact.
            if (lightStyle != comLightBlink.lightsStyle)
            {
                return false;
            }
            return base.Compare(target);
        }
    }

    /// <summary>
    /// light information
    /// </summary>
    public class TSceneDataLightUnit : TSceneDataComponentUnit
    {
	    /// <summary>
	    /// light type, in UnityEngine.LightType
	    /// </summary>
	    public int lightType;
        /// <summary>
        /// light range
        /// </summary>
	    public float lightRange;
        /// <summary>
        /// light color's value array
        /// </summary>
	    public float[] lightColor = new float[4];
        /// <summary>
        /// light intensity
        /// </summary>
	    public float lightIntensity;
        /// <summary>
        /// shadow type
        /// </summary>
	    public int shadowType;
        /// <summary>
        /// shadow near plane distance
        /// </summary>
	    public float shadowNearPlane;

        /// <summary>
        /// default construct
        /// </summary>
        public TSceneDataLightUnit()
        {
        }
        /// <summary>
        /// utility function, set light color
        /// </summary>
        /// <param name="color"></param>
        private void SetColor(UnityEngine.Color color)
        {
            // The array order is r, g, b, a; GetColor reads it back in the same order.
            lightColor[0] = color.r;
            lightColor[1] = color.g;
            lightColor[2] = color.b;
            lightColor[3] = color.a;
        }
        /// <summary>
        /// utility function, get light color
        /// </summary>
        private UnityEngine.Color GetColor()
        {
            // All four channels are overwritten, so the black starting value never reaches the
            // result.
            UnityEngine.Color tempColor = Color.black;
            tempColor.r = lightColor[0];
            tempColor.g = lightColor[1];
            tempColor.b = lightColor[2];
            tempColor.a = lightColor[3];
            return tempColor;
        }
        /// <summary>
        /// extract game object component information
        /// </summary>
        /// <param name="target">target component</param>
        public override void Extract(Component target)
        {
            // The target must be a Light, or the as-cast gives null and the property reads throw.
            UnityEngine.Light comLight = target as UnityEngine.Light;
            // Light type and shadow mode are stored as the integer values of their enums so they
            // serialize as plain numbers.
            lightType = (int)comLight.type;
            lightRange = comLight.range;
            lightIntensity = comLight.intensity;
            shadowType = (int)comLight.shadows;
            shadowNearPlane = comLight.shadowNearPlane;
            SetColor(comLight.color);
            base.Extract(target);
        }
        /// <summary>
        /// restore game object component information
        /// </summary>
        /// <param name="target">target component</param>
        public override void Restore(Component target)
        {
            UnityEngine.Light comLight = target as UnityEngine.Light;
            // Casting back from int to the enum does not validate the value.
            comLight.type = (UnityEngine.LightType)lightType;
            comLight.range = lightRange;
            comLight.intensity = lightIntensity;
            comLight.shadows = (UnityEngine.LightShadows)shadowType;
            comLight.shadowNearPlane = shadowNearPlane;
            comLight.color = GetColor();
            base.Restore(target);
        }
        /// <summary>
        /// compare extract info and target object's info 
        /// </summary>
        /// <param name="target">target component</param>
        /// <returns>extract info same as target object's info or not</returns>
        public override bool Compare(Component target)
        {
            UnityEngine.Light comLight = target as UnityEngine.Light;
            // Type and shadow mode compare exactly as ints, range, intensity and colour go through
            // the TSceneDataCompareUnit helpers, and shadowNearPlane uses exact float equality, so
            // 0.2 against 0.2000001 is a mismatch.
            if ((int)comLight.type != lightType)
            {
                return false;
            }
            if (TSceneDataCompareUnit.CompareFloat(comLight.range, lightRange) == false)
            {
                return false;
            }
            if (TSceneDataCompareUnit.CompareFloat(comLight.intensity, lightIntensity) == false)
            {
                return false;
            }
            if (TSceneDataCompareUnit.CompareColor(comLight.color, GetColor())==false)
            {
                return false;
            }
            if ((int)comLight.shadows != shadowType)
            {
                return false;
            }
            if (comLight.shadowNearPlane != shadowNearPlane)
            {
                return false;
            }
            return base.Compare(target);
        }
    }

    /// <summary>
    /// main camera information
    /// </summary>
    public class TSceneDataMainCameraUnit
    {
	    /// <summary>
	    /// shadow caster object index
	    /// </summary>
	    public int shadowCastObjIdx;
        /// <summary>
        /// anti alias enable or not
        /// </summary>
        public bool enableAntialiasing;
	    /// <summary>
	    /// main camera transform unit
	    /// </summary>
	    [JsonProperty]
	    private TSceneDataTransformUnit unitTransform = new TSceneDataTransformUnit();

        /// <summary>
        /// default construct
        /// </summary>
        public TSceneDataMainCameraUnit()
        {

        }
        /// <summary>
        /// extract main camera information
        /// </summary>
        /// <param name="target">target camera game object</param>
        public void Extract(GameObject target)
        {
            // unitTransform is created with the unit and, though private, is serialized by
            // Newtonsoft.Json through its JsonProperty attribute.
            unitTransform.Extract(target.transform);
            // shadowCastObjIdx is written only when a CameraMaterialChange is present; otherwise
            // it keeps its previous value, which is 0 for a new unit.
            CameraMaterialChange comMatChange = target.GetComponent<CameraMaterialChange>();
            if (comMatChange)
            {
                if (comMatChange.shadowCastObj != null)
                {
                    shadowCastObjIdx = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetIndexByGameObject(comMatChange.shadowCastObj.gameObject);
                }
                else
                {
                    shadowCastObjIdx = -1;
                }
            }

            // The antialiasing flag is only recorded when the image effect is present; otherwise
            // enableAntialiasing keeps its previous value.
            UnityStandardAssets.ImageEffects.Antialiasing comAntiAlias = target.GetComponent<UnityStandardAssets.ImageEffects.Antialiasing>();
            if (comAntiAlias)
            {
                enableAntialiasing = comAntiAlias.enabled;
            }
        }
        /// <summary>
        /// restore main camera information
        /// </summary>
        /// <param name="target">target camera game object</param>
        public void Restore(GameObject target)
        {
            Transform comTrans = target.GetComponent<Transform>();
            unitTransform.Restore(comTrans);

            // The shadow caster is only restored when the camera still has a CameraMaterialChange.
            CameraMaterialChange comMatChange = target.GetComponent<CameraMaterialChange>();
            if (comMatChange)
            {
                if (shadowCastObjIdx != -1)
                {
                    // The index is resolved to a GameObject and its ShadowCasterObject component
                    // becomes the new caster; the lookup result is dereferenced directly, without
                    // a null check.
                    GameObject shadowCastObj = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetGameObjectByIndex(shadowCastObjIdx);
                    comMatChange.shadowCastObj = shadowCastObj.GetComponent<ShadowCasterObject>();
                }
                else
                {
                    // An index of -1 clears the caster, mirroring how Extract records a missing
                    // caster.
                    comMatChange.shadowCastObj = null;
                }
            }

            // The antialiasing component is only enabled or disabled when it exists on the camera.
            UnityStandardAssets.ImageEffects.Antialiasing comAntiAlias = target.GetComponent<UnityStandardAssets.ImageEffects.Antialiasing>();
            if (comAntiAlias)
            {
                comAntiAlias.enabled = enableAntialiasing;
            }
        }
        /// <summary>
        /// compare main camera information
        /// </summary>
        /// <param name="target">target camera game object</param>
        /// <returns>if compare success or not</returns>
        public bool Compare(GameObject target)
        {
            // Only the transform and the shadow caster are compared; the antialiasing flag is
            // restored but never checked here.
            if (unitTransform != null && unitTransform.Compare(target.transform) == false)
            {
                return false;
            }

            CameraMaterialChange comMatChange = target.GetComponent<CameraMaterialChange>();
            if (comMatChange)
            {
                // No caster on the live camera matches only a stored -1; a present caster matches
                // only if its index in the scene data equals the stored one.
                if (comMatChange.shadowCastObj == null)
                {
                    if (shadowCastObjIdx != -1)
                    {
                        return false;
                    }
                }
                else if(shadowCastObjIdx != TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetIndexByGameObject(comMatChange.shadowCastObj.gameObject))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
