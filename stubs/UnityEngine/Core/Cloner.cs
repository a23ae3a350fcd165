// Stand-in for the engine's Instantiate: copies a hierarchy and its serialized fields, remapping references inside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // Types written as stand-ins (this assembly and the plug-ins) keep all their fields on a copy.
        internal static bool IsEngineSide(Type t) => t.Assembly == typeof(Object).Assembly || t.Assembly.GetName().Name == "Plugins";

        internal static bool HasSerializeField(FieldInfo f) => f.IsDefined(typeof(SerializeField), true);

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || HasSerializeField(f));

        // Fields copied by Instantiate for a component or serializable object of this type.
        static FieldInfo[] CopiedFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var r)) return r;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                     && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Transform); t = t.BaseType)
                    foreach (var f in t.GetFields(Inst))
                    {
                        if (f.IsStatic || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        // For a MonoBehaviour from the Plugins assembly, this also copies private
                        // unmarked, readonly and [NonSerialized] instance fields; Unity would
                        // leave those at the values the new instance was constructed with.
                        if (IsEngineSide(t) ? true : IsSerialized(f)) list.Add(f);
                    }
                return fieldCache[type] = list.ToArray();
            }
        }

        static bool IsSerializableClass(Type t) =>
            t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t)
            && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && (t.Namespace == null || !t.Namespace.StartsWith("System"));

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // Copies one value the way serialization would; the flag says whether to assign it at all.
        static object CopyValue(object v, Dictionary<object, object> map, int depth, out bool assign)
        {
            assign = true;
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (depth > 8) { assign = false; return null; }
            var t = v.GetType();
            if (t.IsArray)
            {
                var a = (Array)v; var b = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) b.SetValue(CopyElement(a.GetValue(i), map, depth), i);
                return b;
            }
            if (IsList(t))
            {
                var src = (IList)v; var dst = (IList)Activator.CreateInstance(t);
                foreach (var e in src) dst.Add(CopyElement(e, map, depth));
                return dst;
            }
            if (IsSerializableClass(t))
            {
                object n;
                try { n = Activator.CreateInstance(t, true); } catch { n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
                CopyFields(v, n, CopiedFields(t), map, depth + 1);
                return n;
            }
            assign = false;
            return null;
        }
        static object CopyElement(object e, Dictionary<object, object> map, int depth)
        {
            var r = CopyValue(e, map, depth + 1, out bool assign);
            return assign ? r : e;
        }

        static void CopyFields(object src, object dst, FieldInfo[] fields, Dictionary<object, object> map, int depth)
        {
            foreach (var f in fields)
            {
                object v;
                try { v = f.GetValue(src); } catch { continue; }
                var c = CopyValue(v, map, depth, out bool assign);
                if (assign) try { f.SetValue(dst, c); } catch { }
            }
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name, true, null);
            dst.SetActiveRaw(src.activeSelf);
            dst.layer = src.layer; dst.tag = src.tag; dst.Placeholder = src.Placeholder; dst.InspectorData = src.InspectorData; dst.hideFlags = src.hideFlags;
            if (src.transform is RectTransform) Transform.MakeRect(dst);
            dst.transform.CopyLocal(src.transform);
            map[src] = dst; map[src.transform] = dst.transform;
            if (src.transform is RectTransform srt) pairs.Add((srt, dst.transform));
            foreach (var c in src.ComponentList)
            {
                if (c is Transform || !c) continue;
                Component n;
                try { n = (Component)Activator.CreateInstance(c.GetType(), true); }
                catch (Exception) { n = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(c.GetType()); }
                n.go = dst;
                n.placeholderFilled = c.placeholderFilled;
                if (c is Behaviour cb) ((Behaviour)n).SetEnabledRaw(cb.enabled);
                dst.ComponentList.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in src.transform.children)
            {
                var d = CloneTree(ch.gameObject, map, pairs);
                d.transform.parentTr = dst.transform;
                dst.transform.children.Add(d.transform);
            }
            return dst;
        }

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                var srcGo = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                var pairs = new List<(Component, Component)>();
                var dst = CloneTree(srcGo, map, pairs);
                foreach (var (s, d) in pairs) CopyFields(s, d, s is Transform ? RectFields() : CopiedFields(s.GetType()), map, 0);
                dst.name = srcGo.name + "(Clone)";
                foreach (var t in dst.transform.SelfAndDescendants(true)) t.gameObject.IsAsset = false;
                var st = srcGo.transform;
                if (parent != null)
                {
                    dst.transform.parentTr = parent; parent.children.Add(dst.transform);
                    if (worldSpace && pos == null) { dst.transform.position = st.position; dst.transform.rotation = st.rotation; }
                }
                else
                {
                    dst.MoveToScene(SceneManagement.SceneManager.ActiveData);
                    if (st.parentTr != null) { dst.transform.position = st.position; dst.transform.rotation = st.rotation; }
                }
                if (pos != null) dst.transform.position = pos.Value;
                if (rot != null) dst.transform.rotation = rot.Value;
                if (dst.activeInHierarchy) Lifecycle.Activate(dst);
                return original is GameObject ? dst : (Object)map[original];
            }
            var copy = original.ShallowCopy();
            if (original is ScriptableObject so)
            {
                var n = (ScriptableObject)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, n, CopiedFields(original.GetType()), new Dictionary<object, object>(ReferenceEqualityComparer.Instance), 0);
                copy = n;
                ScriptableObject.Live.Add(n);
            }
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static FieldInfo[] RectFields() => typeof(RectTransform).GetFields(Inst).Where(f => !f.IsStatic).ToArray();
    }
}
