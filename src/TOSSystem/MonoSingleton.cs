/*
 * Gives each subclass T one shared instance: first the cached one, else a T found in the scene,
 * else a new GameObject named after T. Awake claims the slot only when it is empty, so a later
 * duplicate does not replace it.
 */
using UnityEngine;

namespace TOSSystem
{
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T s_Instance;

        public static T GetInstance()
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<T>();
                if (s_Instance == null)
                {
                    s_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return s_Instance;
        }

        protected virtual void Awake()
        {
            if (s_Instance == null)
            {
                s_Instance = (T)this;
            }
        }
    }
}
