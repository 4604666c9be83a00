/*
 * Covers scene changes with a full-screen black image. LoadNextScene stores the target scene and
 * save point on the UI manager, stops in-game sound and runs LoadTLoadingSceneProgress: pause,
 * disable input, fade to black, save options, unpause, then swap the current scene for the
 * TLoading scene. FadeIn, which also starts on Awake, holds the screen black until the scene data
 * manager reports no load in progress or the frame budget runs out. It then fades to clear and
 * turns input back on. The fadeProcess flag makes fades wait for each other instead of
 * overlapping.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.Common
{
	public class TLoadManager : MonoBehaviour
	{
		public Image backgroundImage;

		private bool fadeProcess;

		/// <summary>
		/// Upper bound, in frames, on waiting for inLoadProcess to reach 0 before fading in anyway.
		/// </summary>
		public int maxWaitFrame = 120;

		[Range(0.1f, 5f)]
		public float fadeInDuration = 3f;

		private void Awake()
		{
			// The speed is alpha per second, so the default 3 seconds gives about 0.33 per second.
			base.StartCoroutine(this.FadeInProgress(1f / this.fadeInDuration));
		}

		public void FadeIn()
		{
			base.StartCoroutine(this.FadeInProgress(1f / this.fadeInDuration));
		}

		private IEnumerator FadeInProgress(float fadeSpeed)
		{
			// Waits for any running fade to finish, so two fades never drive the image at the same
			// time.
			while (this.fadeProcess)
			{
				yield return null;
			}
			this.fadeProcess = true;
			this.backgroundImage.gameObject.SetActive(true);
			this.backgroundImage.color = Color.black;
			// Black is held for ten frames before the load check begins.
			int delayFrame = 10;
			while (delayFrame > 0)
			{
				delayFrame--;
				yield return null;
			}

			int maxDelayFrame = this.maxWaitFrame;
			while (TPrefabSingleton<TSceneDataManager>.instance.inLoadProcess != 0u && maxDelayFrame > 0)
			{
				maxDelayFrame--;
				yield return null;
			}

			Color maskColor = this.backgroundImage.color;
			for (;;)
			{
				// Unscaled time keeps the fade running whatever Time.timeScale is.
				maskColor.a -= fadeSpeed * Time.unscaledDeltaTime;
				if (maskColor.a <= 0f)
				{
					maskColor.a = 0f;
					this.backgroundImage.color = Color.clear;
					this.backgroundImage.gameObject.SetActive(false);
					break;
				}
				this.backgroundImage.color = maskColor;
				yield return null;
			}
			// Input comes back only after the screen is fully clear.
			TPrefabSingleton<TInputManager>.instance.gameObject.SetActive(true);
			this.fadeProcess = false;
			yield break;
		}

		private IEnumerator FadeOutProgress(float fadeSpeed)
		{
			while (this.fadeProcess)
			{
				yield return null;
			}
			this.fadeProcess = true;
			this.backgroundImage.gameObject.SetActive(true);
			this.backgroundImage.color = Color.clear;
			Color maskColor = this.backgroundImage.color;
			for (;;)
			{
				maskColor.a += fadeSpeed * Time.unscaledDeltaTime;
				if (maskColor.a >= 1f)
				{
					this.backgroundImage.color = Color.black;
					break;
				}
				this.backgroundImage.color = maskColor;
				yield return null;
			}
			this.fadeProcess = false;
			yield break;
		}

		private IEnumerator ShiftSceneProgress(string sceneName)
		{
			string curSceneName = SceneManager.GetActiveScene().name;
			float loadTime = 0f;
			AsyncOperation loadOpr = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
			// Activation is held back and allowed once progress reaches 0.8. Unity reports 0.9
			// while activation is blocked, so activation is allowed as soon as loading finishes.
			loadOpr.allowSceneActivation = false;
			while (!loadOpr.isDone)
			{
				loadTime += Time.deltaTime;
				if (loadOpr.progress >= 0.8f)
				{
					loadOpr.allowSceneActivation = true;
				}
				yield return null;
			}
			Debug.LogFormat("[Loading]sceneName: {0}; loadTime: {1}", new object[]
			{
				sceneName,
				loadTime
			});
			// The previously active scene is unloaded once the new one has finished loading.
			SceneManager.UnloadSceneAsync(curSceneName);
			Debug.LogFormat("[UnLoading]sceneName: {0}", new object[]
			{
				curSceneName
			});
			yield break;
		}

		private IEnumerator LoadTLoadingSceneProgress(string nextSceneName, float fadeOutDuration)
		{
			AppPauseUtil.PauseGame(true, false, false);
			TPrefabSingleton<TInputManager>.instance.gameObject.SetActive(false);
			if (fadeOutDuration < 0.1f)
			{
				// Clamped so the fade speed stays at most 10 per second and the division never
				// uses zero.
				fadeOutDuration = 0.1f;
			}
			yield return this.FadeOutProgress(1f / fadeOutDuration);
			TMonoSingleton<TUIManager>.instance.gameOptionSet.Save();
			// Only names in the active scene list are stored as the start scene.
			if (this.CheckLevelSceneName(nextSceneName))
			{
				TPrefabSingleton<TSceneDataManager>.instance.SaveStartSceneName(nextSceneName);
			}
			AppPauseUtil.PauseGame(false, false, false);
			yield return this.ShiftSceneProgress("TLoading");
			yield break;
		}

		private bool CheckLevelSceneName(string sceneName)
		{
			string[] activeSceneNames = TMonoSingleton<TUIManager>.instance.gameScenes.activeSceneNames;
			for (int i = 0; i < activeSceneNames.Length; i++)
			{
				if (activeSceneNames[i] == sceneName)
				{
					return true;
				}
			}
			return false;
		}

		public void LoadNextScene(string nextSceneName, float fadeOutDuration = 3f, string savePoint = "", bool compressMode = false)
		{
			TMonoSingleton<TUIManager>.instance.nextSceneName = nextSceneName;
			TMonoSingleton<TUIManager>.instance.savePointName = savePoint;
			TMonoSingleton<TUIManager>.instance.compressMode = compressMode;
			Debug.Log("[LoadNextScene]sceneName: "+ nextSceneName + "; savePointName: "+ savePoint);
			if (TGameObjectSingleton<Sound.TSoundRelationship>.instance != null)
			{
				TGameObjectSingleton<Sound.TSoundRelationship>.instance.PlayForKey(TConstants.WwiseStopInGameKey);
			}
			base.StartCoroutine(this.LoadTLoadingSceneProgress(nextSceneName, fadeOutDuration));
		}
	}
}
