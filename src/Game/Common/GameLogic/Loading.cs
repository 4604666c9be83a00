/*
 * Shows a fade-to-black cover while it loads the scene named by the static LoadingSceneName
 * additively, then unloads the scene that was active. Callers set the static fields before this
 * component's scene starts. Awake optionally adds loadingPrefab under the object named "Canvas",
 * and Start launches LoadSceneCoroutine. Update advances the fade and performs the unload, and
 * OnGUI draws the cover every frame.
 */
using HutongGames.PlayMaker;
using System.Collections;
using TOSSystem;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class Loading : MonoBehaviour
    {
        // The name of the level to load.
        [HideInInspector]
        public static string LoadingSceneName = "NextScene";

        public static GameObject loadingPrefab;

        public float duraction = 0.4f;

        public static bool UnloadPreviousScene;

        Color m_ColorLerp;
        float m_CurrentTime;
        bool isFading = false;

        // Screen rectangle for the loading cover.
        Rect screenRect = new Rect();

        void Awake()
        {
            m_ColorLerp = Color.clear;
            m_CurrentTime = 0;
            isFading = false;

            if (loadingPrefab != null)
            {
                GameObject go = Instantiate(loadingPrefab) as GameObject;
                // Needs a scene object named "Canvas". Zero offsets make the instance's rect match
                // its anchors, and the scale is reset after reparenting.
                go.GetComponent<Transform>().parent = GameObject.Find("Canvas").GetComponent<Transform>();
                go.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                go.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                go.GetComponent<Transform>().localScale = new Vector3(1, 1, 1);
            }
        }

        void Start()
        {
            if (LoadingSceneName != null)
            {
                StartCoroutine(LoadSceneCoroutine(LoadingSceneName));
            }
        }


        void Update()
        {
            if (UnloadPreviousScene)
            {
                UnloadPreviousScene = false;
                // The coroutine raises this flag after activation, and it is cleared here before
                // the unload, so the unload runs once. An Additive LoadSceneAsync does not change
                // the active scene, so this name is still the previous scene's.
                SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().name);
            }
            if (!isFading)
            {
                return;
            }

            m_CurrentTime += Time.deltaTime;
            
            // Color.Lerp clamps its factor. With duraction 0.4 the cover is half black at 0.2 s
            // and fully black from 0.4 s on.
            m_ColorLerp = Color.Lerp(Color.clear, Color.black, (m_CurrentTime / duraction));
        }


        void OnGUI()
        {
            // The colour starts clear, so the white texture drawn below stays invisible until the
            // fade begins.
            GUI.color = m_ColorLerp;

            screenRect.xMin = 0;
            screenRect.yMin = 0;
            screenRect.width = Screen.width;
            screenRect.height = Screen.height;

            // Draw the texture to fill the cover rectangle.
            GUI.DrawTexture(screenRect, ActionHelpers.WhiteTexture);
        }

        public IEnumerator LoadSceneCoroutine(string sceneName)
        {
            SceneSerializationService ser = new SceneSerializationService();
            LoadManager.sceneData = ser.GetDataWithScenename(sceneName);
            yield return new WaitForSeconds(1);
            AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            operation.allowSceneActivation = false;
            // With activation held back, Unity stops progress at 0.9, so this waits for the loaded
            // data rather than for 1.0.
            while (operation.progress < 0.9f)
            {
                yield return null;
            }
            isFading = true;
            yield return new WaitForSeconds(duraction);
            isFading = false;
            yield return new WaitForEndOfFrame();
            operation.allowSceneActivation = true;
            UnloadPreviousScene = true;
        }
    } 
}
