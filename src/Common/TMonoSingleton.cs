using UnityEngine;

namespace Assets.Scripts.Common
{
    public class TMonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T m_Instance;
        private static bool m_ApplicationQuitting = false;

        public static T instance
        {
            get { return GetInstance(); }
        }

        public static T GetInstance()
        {
            if (m_Instance == null)
            {
                if (m_ApplicationQuitting)
                {
                    return null;
                }
                m_Instance = FindObjectOfType<T>();
                if (m_Instance == null)
                {
                    GameObject obj = new GameObject(typeof(T).Name);
                    m_Instance = obj.AddComponent<T>();
                }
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
            if (m_Instance == this)
            {
                m_Instance = null;
            }
        }
    }
}
