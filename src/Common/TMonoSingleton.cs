/*
 * Lazily resolves one T per closed generic type. It reuses the cached object, or else finds one in
 * the scene, or else builds a GameObject carrying T. The found or built object's root then
 * survives scene loads. Destruction clears the cache, and quitting stops new objects from being
 * built.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
    public class TMonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T m_Instance;
        private static bool m_ApplicationQuitting = false;

        public static T instance
        {
            get { return GetInstance(false); }
        }

        public static T GetInstance()
        {
            return GetInstance(false);
        }

        // fromPrefab: made from the prefab view "Common/<TypeName>" (a bare object when no view exists).
        protected static T GetInstance(bool fromPrefab)
        {
            if (m_Instance == null)
            {
                // After OnApplicationQuit on any T, a lost instance yields null instead of
                // spawning a fresh object during teardown.
                if (m_ApplicationQuitting)
                {
                    return null;
                }
                m_Instance = FindObjectOfType<T>();
                if (m_Instance == null)
                {
                    GameObject prefab = fromPrefab ? Resources.Load("Common/" + typeof(T).Name) as GameObject : null;
                    GameObject obj = prefab != null ? Instantiate(prefab) : new GameObject();
                    obj.name = typeof(T).Name;
                    // A prefab may already carry T; only otherwise is the component added.
                    m_Instance = obj.GetComponent<T>();
                    if (m_Instance == null)
                    {
                        m_Instance = obj.AddComponent<T>();
                    }
                }
                // Applied to the root, so a scene-found instance keeps its whole parent hierarchy
                // alive across scene loads too.
                DontDestroyOnLoad(m_Instance.transform.root.gameObject);
            }
            return m_Instance;
        }

        protected virtual void OnApplicationQuit()
        {
            m_ApplicationQuitting = true;
        }

        protected virtual void OnDestroy()
        {
            // Only the cached instance clears the cache, so destroying a duplicate T leaves it
            // intact.
            if (m_Instance == this)
            {
                m_Instance = null;
            }
        }
    }
}
