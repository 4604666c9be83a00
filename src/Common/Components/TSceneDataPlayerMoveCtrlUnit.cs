/*
 * Saves and restores a PlayerMoveCommonController's shadow state, idle-randomise flag and bound
 * ShadowTransGate. The gate is stored as the scene data index of its GameObject, or -1 when no
 * gate is bound. Each override handles its own fields and then hands off to the base unit.
 */
namespace Assets.Scripts.Common.Components
{
    using Assets.Scripts.Game.Common.GameLogic;
    using UnityEngine;

    public class TSceneDataPlayerMoveCtrlUnit : TSceneDataComponentUnit
    {
        public bool shadowState;
        public int bindTransGateIndex;
        public bool stopIdleRandomise;

        public TSceneDataPlayerMoveCtrlUnit()
        {
        }

        override public void Extract(Component target)
        {
            // The as-cast yields null for any other component type, and the next line would then
            // throw, so the target must be this controller.
            PlayerMoveCommonController ins = target as PlayerMoveCommonController;
            if (ins.bindShadowTransGate != null)
            {
                bindTransGateIndex = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetIndexByGameObject(ins.bindShadowTransGate.gameObject);
            }
            else
            {
                bindTransGateIndex = -1;
            }
            shadowState = ins.playerShadowState;
            stopIdleRandomise = ins.stopIdleRandomise;
            base.Extract(target);
        }

        override public void Restore(Component target)
        {
            PlayerMoveCommonController ins = target as PlayerMoveCommonController;
            GameObject transObj = null;
            if (bindTransGateIndex != -1)
            {
                // If the index does not resolve to an object, the gate below is cleared rather
                // than left unchanged.
                transObj = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetGameObjectByIndex(bindTransGateIndex);
            }
            if (transObj != null)
            {
                // If the object has no ShadowTransGate, GetComponent gives null and the controller
                // ends up unbound.
                ins.bindShadowTransGate = transObj.GetComponent<ShadowTransGate>();
            }
            else
            {
                ins.bindShadowTransGate = null;
            }
            ins.playerShadowState = shadowState;
            ins.stopIdleRandomise = stopIdleRandomise;
            base.Restore(target);
        }

        public override bool Compare(Component target)
        {
            PlayerMoveCommonController ins = target as PlayerMoveCommonController;
            if (ins.playerShadowState != shadowState)
            {
                return false;
            }
            // Unity's bool conversion treats a destroyed gate as missing, so it matches a stored
            // -1.
            if (!(bool)ins.bindShadowTransGate)
            {
                if(bindTransGateIndex != -1)
                {
                    return false;
                }
            }
            else
            {
                // The index is worked out again from the live gate, e.g. a gate now at index 5
                // matches only a stored 5.
                if(bindTransGateIndex != TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetIndexByGameObject(ins.bindShadowTransGate.gameObject))
                {
                    return false;
                }
            }
            return base.Compare(target);
        }
    }
}
