/*
 * PlayMaker action that saves scene data under a named save point through the scene data manager
 * singleton, then finishes in the same frame. The save is skipped when the manager is absent or
 * the name is empty. Each save logs how long it took in real seconds.
 */
namespace Assets.Scripts.Game.Common.PlayMaker
{
	using UnityEngine;
	using Assets.Scripts.Common;

	[HutongGames.PlayMaker.ActionCategory("TUI")]
	[HutongGames.PlayMaker.Tooltip("设置存档点")]
	public class TSaveSceneData : HutongGames.PlayMaker.FsmStateAction
	{
		[HutongGames.PlayMaker.Tooltip("存档点名字")]
		public HutongGames.PlayMaker.FsmString savePointName;

		public override void Reset()
		{
			savePointName = string.Empty;
		}

		// Code that runs on entering the state.
		public override void OnEnter()
		{
			DoAction();
			Finish();
		}

		private void DoAction()
		{
			if(TPrefabSingleton<TSceneDataManager>.instance != null && savePointName.Value.Length > 0)
			{
				float t1 = Time.realtimeSinceStartup;
				TPrefabSingleton<TSceneDataManager>.instance.Save(savePointName.Value, null);
				// Real time is used, so the measured duration is not affected by time scale.
				float t2 = Time.realtimeSinceStartup - t1;
				Debug.Log("[TSceneDataManager.Save]keyName:" + savePointName.Value + "; dTime: " + t2 + "Sec");
			}
		}

		public override string ErrorCheck()
		{
			if(string.IsNullOrEmpty(savePointName.Value))
				return "savePointName不能为空";
			return null;
		}
	}
}
