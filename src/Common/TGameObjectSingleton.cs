/*
 * Caches the first active T that FindObjectOfType returns; once that object is destroyed, Unity's
 * null check fails and the next call searches the scene again, answering null when none exists.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
    // Answers the object the scene holds; never creates one.
    public class TGameObjectSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T m_Instance;

        public static T instance
        {
            get { return GetInstance(); }
        }

        public static T GetInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<T>();
            }
            return m_Instance;
        }
    }
}
