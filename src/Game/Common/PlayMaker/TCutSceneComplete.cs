/*
 * A PlayMaker action that reports its FSM's scene name to TPlayMakerManager, starts unloading that
 * scene, and finishes at once.
 */
using HutongGames.PlayMaker;
using UnityEngine.SceneManagement;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Common.PlayMaker
{
    /// <summary>
    /// 过场场景的FSM在过场结束时调用：通知等待中的TPlayCutScene，并卸载该过场场景
    /// </summary>
    [ActionCategory("TOS")]
    public class TCutSceneComplete : FsmStateAction
    {
        public override void OnEnter()
        {
            string sceneName = Fsm.GameObject.scene.name;
            TPlayMakerManager.instance.notifictionCutSceneComplete(sceneName);
            SceneManager.UnloadSceneAsync(sceneName);
            Finish();
        }
    }
}
