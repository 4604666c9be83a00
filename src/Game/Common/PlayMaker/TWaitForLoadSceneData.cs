/*
 * PlayMaker action that holds the state until TSceneDataManager's inLoadProcess reaches 0. On
 * entry it also finishes if no manager instance exists, so OnUpdate runs only when an instance was
 * present and a load was still in progress.
 */
using HutongGames.PlayMaker;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Common.PlayMaker
{
    [ActionCategory("TOS")]
    [Tooltip("Waiting for load save data process completed")]
    public class TWaitForLoadSceneData : FsmStateAction
    {
        public override void Reset()
        {
        }

        public override void OnEnter()
        {
            if (TPrefabSingleton<TSceneDataManager>.instance == null || TPrefabSingleton<TSceneDataManager>.instance.inLoadProcess == 0)
            {
                Finish();
            } 
        }

        public override void OnUpdate()
        {
            if (TPrefabSingleton<TSceneDataManager>.instance.inLoadProcess == 0)
            {
                Finish();
            }
        }
    }
}
