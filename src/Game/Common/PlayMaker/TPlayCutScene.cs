/*
 * PlayMaker action that plays a cutscene by loading the named scene additively and then waits for
 * the cutscene to report back. While the scene loads, the UI camera is switched off, and once
 * loading completes the main camera is switched off too. OnUpdate polls the playmaker manager for
 * a completion notice under the same scene name. When the notice appears, it re-enables both
 * cameras, removes the notice so it cannot end a later run, and finishes.
 */
namespace Assets.Scripts.Game.Common.PlayMaker
{
    using HutongGames.PlayMaker;
    using Assets.Scripts.Common;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using System.Collections;

	public class TPlayCutScene : HutongGames.PlayMaker.FsmStateAction
	{
        Camera m_MainCamera;
        public HutongGames.PlayMaker.FsmString cutscene;

		public override void Reset()
		{
			cutscene = null;
		}

		public override void OnEnter()
		{
            m_MainCamera = Camera.main;
			DoAction();
		}

        public override void OnUpdate()
        {
            if(TPlayMakerManager.instance.ContainNotifictionCutSceneComplete(cutscene.Value))
            {
                TUIManager.instance.uiCamera.enabled = true;
				m_MainCamera.enabled = true;
                TPlayMakerManager.instance.removeNotifictionCutSceneComplete(cutscene.Value);
                Finish();
            }
        }

		private void DoAction()
		{
            StartCoroutine(LoadYourAsyncScene());
            TUIManager.instance.uiCamera.enabled = false;
		}

        IEnumerator LoadYourAsyncScene()
        {
            // The Application loads the Scene in the background as the current Scene runs.
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(cutscene.Value, LoadSceneMode.Additive);
            TUIManager.instance.uiCamera.enabled = false;
			// Wait until the asynchronous scene fully loads
			while (!asyncLoad.isDone)
            {
				yield return null;
			}
			m_MainCamera.enabled = false;
        }
    }
}
