/*
 * Runs inside the TLoading scene. Awake takes the destination from the UI manager and starts fully
 * black. Load fades the mask out, frees unused assets and managed memory, loads the destination
 * additively, resets a sound state and then unloads TLoading itself.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.Common
{
	public class TLoading : MonoBehaviour
	{
		public Image maskImage;

		public Image backgroundImage;

		public string nextSceneName;

		private float fadeDuration = 1f;

		private void Awake()
		{
			this.nextSceneName = TMonoSingleton<TUIManager>.instance.nextSceneName;
			this.maskImage.color = Color.black;
		}

		public void Load()
		{
			this.backgroundImage.sprite = null;
			this.backgroundImage.color = Color.black;
			base.StartCoroutine(this.LoadingProgress(true));
		}

		private IEnumerator LoadingProgress(bool enableFading)
		{
			float fadeSpeed = 1f / this.fadeDuration;
			if (enableFading)
			{
				yield return this.FadeInProgress(fadeSpeed);
			}
			// Collects, runs finalizers, then collects again, so objects released by finalizers
			// are reclaimed before the next scene loads.
			Resources.UnloadUnusedAssets();
			Debug.Log("[TLoading.LoadingProgress][UnloadUnusedAssets]");
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			yield return null;

			yield return this.LoadSceneProgress(this.nextSceneName);
			if (TGameObjectSingleton<Sound.TSoundRelationship>.instance)
			{
				TGameObjectSingleton<Sound.TSoundRelationship>.instance.PlayForKey("Reset_Voice_Low_pass_Filter_ShadowSwitch");
			}
			SceneManager.UnloadSceneAsync("TLoading");
			yield break;
		}

		private IEnumerator FadeInProgress(float fadeSpeed)
		{
			// The colour is read from the image again every frame, so with fadeDuration 1 the mask
			// clears in about one second of scaled time.
			for (Color maskColor = this.maskImage.color; ; maskColor = this.maskImage.color)
			{
				maskColor.a -= fadeSpeed * Time.deltaTime;
				if (maskColor.a <= 0f)
				{
					this.maskImage.color = Color.clear;
					break;
				}
				this.maskImage.color = maskColor;
				yield return null;
			}
			yield break;
		}

		private IEnumerator LoadSceneProgress(string sceneName)
		{
			float startTime = Time.realtimeSinceStartup;
			AsyncOperation loadOpr = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
			loadOpr.allowSceneActivation = false;
			while (!loadOpr.isDone)
			{
				// Activation is allowed once progress reaches 0.8, letting the load complete in
				// place.
				if (loadOpr.progress >= 0.8f)
				{
					loadOpr.allowSceneActivation = true;
				}
				yield return null;
			}
			float deltaTime = Time.realtimeSinceStartup - startTime;
			Debug.Log("[TLoading.LoadSceneProgress]sceneName: " + sceneName + "; loadTime: " + deltaTime + "Sec"); 
			yield break;
		}
	}
}
