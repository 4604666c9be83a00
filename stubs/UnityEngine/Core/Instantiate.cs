// Stand-in for UnityEngine: Object.Instantiate, cloning a GameObject tree with its components' serialized fields (references inside the tree remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static partial class Engine
    {
        static readonly Assembly s_Stubs = typeof(Engine).Assembly;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (original is null || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return CloneAsset(original);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(src, map);
            copy.name = src.name + "(Clone)";
            bool active = copy.m_ActiveSelf;
            copy.m_ActiveSelf = false;
            foreach (var pair in map.ToArray()) if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
            Transform t = copy.transform, st = src.transform;
            if (parent != null) t.SetParent(parent, false);
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            else if ((parent != null ? worldSpace : st.parent != null && !(t is RectTransform))) { t.position = st.position; t.rotation = st.rotation; }
            copy.m_ActiveSelf = active;
            if (copy.activeInHierarchy) RefreshActive(copy);
            return original is Component oc ? map[oc] as Object : copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject g = new GameObject(src.name, src.transform is RectTransform);
            map[src] = g;
            g.m_ActiveSelf = src.m_ActiveSelf; g.tag = src.tag; g.layer = src.layer;
            map[src.transform] = g.transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = g; g.m_Components.Add(n);
                if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
                map[c] = n;
            }
            g.m_ActiveSelf = false; // no messages while the tree is assembled
            foreach (Transform ch in src.transform.m_Children)
            {
                GameObject cg = CloneTree(ch.gameObject, map);
                cg.transform.SetParent(g.transform, false);
            }
            g.m_ActiveSelf = src.m_ActiveSelf;
            CopyTransform(src.transform, g.transform);
            return g;
        }
        static void CopyTransform(Transform s, Transform d)
        {
            d.m_LocalRotation = s.m_LocalRotation; d.m_LocalScale = s.m_LocalScale; d.m_LocalPosition = s.m_LocalPosition;
            if (s is RectTransform rs && d is RectTransform rd)
            {
                rd.anchorMin = rs.anchorMin; rd.anchorMax = rs.anchorMax; rd.pivot = rs.pivot;
                rd.sizeDelta = rs.sizeDelta; rd.anchoredPosition3D = rs.anchoredPosition3D;
            }
        }

        static Object CloneAsset(Object o)
        {
            Object n = (Object)Activator.CreateInstance(o.GetType(), true);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [o] = n };
            CopyFields(o, n, map);
            n.name = o.name + "(Clone)";
            return n;
        }

        // Fields copied like Unity's serializer: public or [SerializeField] in game types; every field of stand-in types.
        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (f.FieldType.IsSubclassOf(typeof(Delegate))) return false;
            if (f.DeclaringType.Assembly == s_Stubs) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }
        internal static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                if (Serialized(f)) f.SetValue(dst, CloneValue(f.GetValue(src), f.DeclaringType.Assembly == s_Stubs, map, f.GetValue(dst)));
        }
        static object CloneValue(object v, bool stub, Dictionary<object, object> map, object fallback)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            if (t.IsPrimitive || t.IsEnum || v is string || t.Namespace == "UnityEngine" && t.IsValueType) return v;
            if (v is Delegate) return null;
            // A plain object reached twice maps to one copy, so shared and cyclic references
            // survive, while Unity's serializer without SerializeReference copies each such
            // reference inline and loses the sharing.
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = n;
                for (int i = 0; i < a.Length; i++) n.SetValue(CloneValue(a.GetValue(i), stub, map, null), i);
                return n;
            }
            if (v is IList list && t.IsGenericType)
            {
                IList n = (IList)Activator.CreateInstance(t);
                map[v] = n;
                if (!typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0])) foreach (object e in list) n.Add(CloneValue(e, stub, map, null));
                return n;
            }
            // Dictionaries are deep-copied here, while Unity does not serialize dictionary fields,
            // so a Unity clone keeps whatever its field initializer gives.
            if (v is IDictionary dict && t.IsGenericType)
            {
                IDictionary n = (IDictionary)Activator.CreateInstance(t);
                map[v] = n;
                foreach (DictionaryEntry e in dict) n[CloneValue(e.Key, stub, map, null)] = CloneValue(e.Value, stub, map, null);
                return n;
            }
            string an = t.Assembly.GetName().Name;
            bool framework = t.Assembly == typeof(object).Assembly || an.StartsWith("System") || an.StartsWith("Microsoft") || an.StartsWith("Newtonsoft");
            if (framework || (t.Assembly != s_Stubs && !t.IsDefined(typeof(SerializableAttribute), false))) return stub || t.IsValueType ? v : fallback;
            object c = t.IsValueType ? v : (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t));
            if (!t.IsValueType) map[v] = c;
            // Every instance field of a [Serializable] game type is copied here, private ones
            // without [SerializeField] included, while Unity copies only public or
            // [SerializeField] fields of such a class.
            for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsStatic && !f.IsLiteral && (stub || !f.IsDefined(typeof(NonSerializedAttribute), false))) f.SetValue(c, CloneValue(f.GetValue(v), stub, map, f.GetValue(c)));
            return c;
        }
    }
}
