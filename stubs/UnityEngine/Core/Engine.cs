// Stand-in for UnityEngine: the engine's inner workings (object registry, lifecycle messages, coroutines, destruction).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static partial class Engine
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> s_PendingDestroy = new List<(Object, float)>();
        // Components made while a scene is being built wake (Awake, OnEnable) once the whole scene exists, as when Unity loads a scene.
        static readonly List<Component> s_Deferred = new List<Component>();
        static long s_WakeCount;
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
            if (!go.m_IsTemplate) go.m_Scene = SceneData.ForNewObject;
        }
        internal static IEnumerable<GameObject> LiveObjects() => s_Objects.Where(g => !g.m_Destroyed && !IsTemplate(g)).ToArray();
        static bool IsTemplate(GameObject g) => g.transform.root.gameObject.m_IsTemplate;
        internal static void SetScene(GameObject go, SceneData s) { foreach (GameObject g in go.Subtree(true)) g.m_Scene = s; }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (s_Methods.TryGetValue((type, name, args), out MethodInfo found)) return found;
            MethodInfo best = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && best == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == args) { best = m; break; }
                    if (n <= 1 && best == null) best = m;
                }
            return s_Methods[(type, name, args)] = best;
        }
        internal static bool Call(Component c, string name, object arg = null, bool hasArg = false)
        {
            MethodInfo m = FindMethod(c.GetType(), name, hasArg ? 1 : 0);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && c is MonoBehaviour mb && (name == "Start" || name.StartsWith("On"))) StartCoroutine(mb, e, null);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            catch (ArgumentException ex) { Debug.LogException(ex); }
            return true;
        }
        // Invokes a one-argument message (OnTriggerEnter(Collider)...) on every MonoBehaviour of the GameObject; answers whether one had it.
        internal static bool SendMessageToAll(GameObject go, string method, object arg)
        {
            bool any = false;
            if (go == null) return false;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour && !c.m_Destroyed) any |= Call(c, method, arg, true);
            return any;
        }
        internal static IEnumerable<MonoBehaviour> Behaviours() => LiveObjects().SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).ToArray();

        // ---- lifecycle ----
        internal static Component AddComponent(GameObject go, Type type, bool run)
        {
            if (go == null || go.m_Destroyed) return null;
            if (type == typeof(RectTransform)) return go.MakeRect();
            if (typeof(Transform).IsAssignableFrom(type)) return go.GetComponent(type);
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t, run);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (run && go.activeInHierarchy) RefreshComponent(c);
            return c;
        }
        // Brings a component to the state its object asks for: Awake on first activation, OnEnable/OnDisable on change.
        internal static void RefreshComponent(Component c)
        {
            if (c.m_Destroyed || c.m_GameObject == null) return;
            if (SceneData.s_Building != null && !c.m_Awoken) { if (!s_Deferred.Contains(c)) s_Deferred.Add(c); return; }
            bool active = c.m_GameObject.activeInHierarchy;
            if (active && !c.m_Awoken)
            {
                c.m_Awoken = true;
                c.m_WakeOrder = ++s_WakeCount;
                if (c is MonoBehaviour) Call(c, "Awake");
                if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
            }
            bool want = active && c.EngineEnabled;
            if (!active && c is MonoBehaviour mb) StopCoroutines(mb, x => true);
            if (want == c.m_EnabledState) return;
            c.m_EnabledState = want;
            if (c is MonoBehaviour) Call(c, want ? "OnEnable" : "OnDisable");
        }
        internal static void WakeDeferred()
        {
            Component[] all = s_Deferred.ToArray();
            s_Deferred.Clear();
            foreach (Component c in all) RefreshComponent(c);
        }
        internal static void RefreshActive(GameObject go)
        {
            foreach (GameObject g in go.Subtree(true).ToArray())
                foreach (Component c in g.m_Components.ToArray()) RefreshComponent(c);
        }

        // ---- destruction ----
        internal static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.m_Destroyed) return;
            if (obj is GameObject g) { if (t <= 0f && g.m_DestroyQueued) return; if (t <= 0f) g.m_DestroyQueued = true; }
            s_PendingDestroy.Add((obj, Time.time + t));
        }
        internal static void FlushDestroy(bool all)
        {
            var due = s_PendingDestroy.Where(p => all || p.time <= Time.time).ToArray();
            foreach (var p in due) { s_PendingDestroy.Remove(p); DestroyNow(p.obj); }
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform c in go.transform.m_Children.ToArray()) DestroyNow(c.gameObject);
                foreach (Component c in go.m_Components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
                go.transform.m_Destroyed = true;
                go.m_Destroyed = true;
                s_Objects.Remove(go);
            }
            else if (obj is Transform t) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c) DestroyComponent(c);
            else obj.m_Destroyed = true;
        }
        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (c.m_EnabledState) { c.m_EnabledState = false; Call(c, "OnDisable"); }
                if (c.m_Awoken) Call(c, "OnDestroy");
                StopCoroutines(mb, x => true);
            }
            c.m_Destroyed = true;
            c.m_GameObject?.m_Components.Remove(c);
        }
        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // Unity applies DontDestroyOnLoad only to a root GameObject and warns for any other;
            // here a child or a component moves its whole root hierarchy into the kept scene.
            SetScene(go.transform.root.gameObject, SceneData.DontDestroy);
        }

        // ---- finding ----
        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject)) return LiveObjects().Where(g => includeInactive || g.activeInHierarchy).Cast<Object>();
            return LiveObjects().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.m_Components)
                .Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).Cast<Object>();
        }
        internal static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            bool rooted = path.StartsWith("/");
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject g in LiveObjects())
            {
                if (!g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
                Transform t = g.transform; bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.parent; ok = t != null && t.gameObject.name == parts[i]; }
                if (ok && (!rooted || t.parent == null)) return g;
            }
            return null;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = owner, m_Root = routine, m_Method = method };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Resume(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in s_Coroutines.Where(c => c.m_Owner == (object)owner && match(c)).ToArray()) { c.m_Done = true; s_Coroutines.Remove(c); }
        }
        static void Resume(Coroutine co)
        {
            co.m_Wait = null;
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); more = false; co.m_Stack.Clear(); }
                if (co.m_Done) return;
                if (!more)
                {
                    if (co.m_Stack.Count > 0) co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { co.m_Done = true; s_Coroutines.Remove(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.m_Stack.Push(nested); continue; }
                if (y is WaitForSeconds w) co.m_WaitUntil = Time.time + w.m_Seconds;
                co.m_Wait = y ?? (object)Frame;
                co.m_Frame = Time.frameCount;
                return;
            }
        }
        static readonly object Frame = new object();
        static bool Ready(Coroutine co, Type phase)
        {
            object w = co.m_Wait;
            if (phase == typeof(WaitForEndOfFrame) || phase == typeof(WaitForFixedUpdate)) return w != null && w.GetType() == phase;
            if (w is WaitForEndOfFrame || w is WaitForFixedUpdate || Time.frameCount <= co.m_Frame) return false;
            switch (w)
            {
                case WaitForSeconds _: return Time.time >= co.m_WaitUntil;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case AsyncOperation a: return a.isDone;
                case Coroutine other: return other.m_Done;
                default: return true;
            }
        }
        internal static void RunCoroutines(Type phase)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (!co.m_Done && co.m_Owner && Ready(co, phase)) Resume(co);
        }

        // ---- frame ----
        internal static void RunPhase(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.m_Started && mb.m_EnabledState && !mb.m_Destroyed) Call(mb, message);
        }
        internal static void RunStarts()
        {
            for (bool again = true; again;)
            {
                again = false;
                foreach (MonoBehaviour mb in Behaviours().OrderBy(b => b.m_WakeOrder))     // Start in the order the behaviours woke
                    if (!mb.m_Started && mb.m_EnabledState && !mb.m_Destroyed) { mb.m_Started = true; again = true; Call(mb, "Start"); }
            }
        }
        internal static void TickComponents()
        {
            foreach (Component c in LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components).ToArray())
                if (!c.m_Destroyed && c.EngineEnabled) c.EngineTick();
        }
        internal static void ResetAll()
        {
            // Objects made by OnDestroy handlers meanwhile (a singleton asked for again) go too, not left alive outside the registry.
            for (int pass = 0; pass < 4 && s_Objects.Count > 0; pass++)
                foreach (GameObject g in s_Objects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(g);
            s_Objects.Clear(); s_Coroutines.Clear(); s_PendingDestroy.Clear(); s_Deferred.Clear();
        }
    }
}
