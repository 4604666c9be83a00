/*
 * Loads a scene asynchronously while an optional background object covers the switch, then
 * destroys it. Both this manager and the background are kept across the load, so the coroutine and
 * the cover are not unloaded with the old scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TOSSystem
{
    // 旧版场景切换：加载期间显示背景，加载完成后移除
    public class LoadSceneManager : MonoSingleton<LoadSceneManager>
    {
        public void LoadScene(string sceneName, GameObject backgroundPrefab)
        {
            DontDestroyOnLoad(gameObject);
            StartCoroutine(LoadSceneCoroutine(sceneName, backgroundPrefab));
        }

        private IEnumerator LoadSceneCoroutine(string sceneName, GameObject backgroundPrefab)
        {
            GameObject background = null;
            if (backgroundPrefab != null)
            {
                background = Instantiate(backgroundPrefab);
                DontDestroyOnLoad(background);
            }

            AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
            // Polled once per frame until loading finishes.
            while (!operation.isDone)
            {
                yield return null;
            }

            if (background != null)
            {
                Destroy(background);
            }
        }
    }
}
