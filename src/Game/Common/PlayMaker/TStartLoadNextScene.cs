/*
 * PlayMaker action that asks the UI manager's load manager to load nextSceneName with the given
 * fade-out time and then finishes at once. If the manager or its load manager is missing, or the
 * name is empty, it only finishes.
 */
using HutongGames.PlayMaker;
using Assets.Scripts.Common;

namespace Assets.Scripts.Game.Common.PlayMaker
{
    [ActionCategory("TOS")]
    public class TStartLoadNextScene : FsmStateAction
    {
        [RequiredField]
        public FsmString nextSceneName;
        public FsmFloat fadeOutDuration = 3.0f;

        public override void Reset()
        {
            // Only the scene name is cleared here, so fadeOutDuration keeps its current value.
            nextSceneName = string.Empty;
        }

        public override void OnEnter()
        {
            if (TMonoSingleton<TUIManager>.instance && TMonoSingleton<TUIManager>.instance.loadManager && !string.IsNullOrEmpty(nextSceneName.Value))
            {
                TMonoSingleton<TUIManager>.instance.loadManager.LoadNextScene(nextSceneName.Value, fadeOutDuration.Value);
            }

            Finish();
        }
    }

}
