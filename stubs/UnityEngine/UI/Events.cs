// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent listener lists invoked in order of adding.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [System.Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<System.Delegate> m_Listeners = new List<System.Delegate>();

        protected void Add(System.Delegate call) { if (call != null) m_Listeners.Add(call); }
        /// <summary>
        /// Only the last matching listener is removed, where Unity's RemoveListener removes every
        /// match of the same target and method.
        /// </summary>
        protected void Remove(System.Delegate call) { int i = m_Listeners.LastIndexOf(call); if (i >= 0) m_Listeners.RemoveAt(i); }
        protected IEnumerable<T> Calls<T>() where T : System.Delegate { foreach (System.Delegate d in m_Listeners.ToArray()) yield return (T)d; }
        public void RemoveAllListeners() { m_Listeners.Clear(); }
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { foreach (UnityAction a in Calls<UnityAction>()) a(); }
    }

    [System.Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls<UnityAction<T0>>()) a(arg0); }
    }

    [System.Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in Calls<UnityAction<T0, T1>>()) a(arg0, arg1); }
    }
}
