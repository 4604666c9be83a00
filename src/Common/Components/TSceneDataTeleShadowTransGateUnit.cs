/*
 * Adds the gate's teleport target to the shadow gate unit. The target is stored as an index into
 * the scene data's object list rather than as a reference, and is resolved back to a
 * TeleportShadowTransGate on restore.
 */
using Assets.Scripts.Game.Common.GameLogic;

namespace Assets.Scripts.Common.Components
{
    public class TSceneDataTeleShadowTransGateUnit : TSceneDataShadowTransGateUnit
    {
        /// <summary>
        /// -1 stands for no target and is also what GetTeleportTransObjIdx returns when the gate
        /// has none.
        /// </summary>
        public int teleportTransObjIdx = -1;

        private static int GetTeleportTransObjIdx(TeleportShadowTransGate transGateComp)
        {
            return transGateComp.teleportTransObj == null ? -1
                : TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetIndexByGameObject(transGateComp.teleportTransObj.gameObject);
        }

        public override void Extract(UnityEngine.Component target)
        {
            teleportTransObjIdx = GetTeleportTransObjIdx(target as TeleportShadowTransGate);
            base.Extract(target);
        }

        public override void Restore(UnityEngine.Component target)
        {
            TeleportShadowTransGate transGateComp = target as TeleportShadowTransGate;
            // When the lookup gives null, or the object has no TeleportShadowTransGate, the target
            // is cleared to null.
            UnityEngine.GameObject go = teleportTransObjIdx == -1 ? null
                : TPrefabSingleton<TSceneDataManager>.instance.sceneData.GetGameObjectByIndex(teleportTransObjIdx);
            transGateComp.teleportTransObj = go != null ? go.GetComponent<TeleportShadowTransGate>() : null;
            base.Restore(target);
        }

        public override bool Compare(UnityEngine.Component target)
        {
            // Targets are compared by index, so the check matches what Extract would record now.
            if (GetTeleportTransObjIdx(target as TeleportShadowTransGate) != teleportTransObjIdx)
            {
                return false;
            }
            return base.Compare(target);
        }
    }
}
