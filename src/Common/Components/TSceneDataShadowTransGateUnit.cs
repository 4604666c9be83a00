/*
 * Saves a ShadowTransGate's enabled flag and its active shadow path object. The object is stored
 * as its scene-data index, with -1 meaning none. Restore maps -1 to null without a lookup and
 * resolves any other index through sceneData.
 */
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Common.Components
{
    public class TSceneDataShadowTransGateUnit : TSceneDataComponentUnit
    {
        public bool enableTransGate;
        /// <summary>
        /// -1 when no path object was set at Extract; otherwise this is the object's index in
        /// sceneData.
        /// </summary>
        public int activeShadowPathObjIdx;
        public override void Extract(UnityEngine.Component target)
        {
            ShadowTransGate transGateComp = target as ShadowTransGate;
            enableTransGate = transGateComp.enableTransGate;
            if(transGateComp.activeShadowPath == null)
            {
                activeShadowPathObjIdx = -1;
            }
            else
            {
                activeShadowPathObjIdx = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetIndexByGameObject(transGateComp.activeShadowPath);
            }
            base.Extract(target);
        }

        public override void Restore(UnityEngine.Component target)
        {
            ShadowTransGate transGateComp = target as ShadowTransGate;
            transGateComp.enableTransGate = enableTransGate;
            // -1 is handled here directly, so GetGameObjectByIndex is only called with an index
            // that Extract actually obtained.
            if(activeShadowPathObjIdx == -1)
            {
                transGateComp.activeShadowPath = null;
            }
            else
            {
                transGateComp.activeShadowPath = TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetGameObjectByIndex(activeShadowPathObjIdx);
            }
            base.Restore(target);
        }

        public override bool Compare(UnityEngine.Component target)
        {
            ShadowTransGate transGateComp = target as ShadowTransGate;
            if(transGateComp.enableTransGate != enableTransGate)
            {
                return false;
            }
            if(activeShadowPathObjIdx == -1)
            {
                if(transGateComp.activeShadowPath != null)
                {
                    return false;
                }
            }
            else
            {
                // Here the stored index is resolved back to an object and compared with the live
                // reference, instead of converting the live object to an index.
                if(TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetGameObjectByIndex(activeShadowPathObjIdx) != transGateComp.activeShadowPath)
                {
                    return false;
                }
            }
            return base.Compare(target);
        }
    }
}
