// Stand-in for the engine's script messaging: Awake/OnEnable/Start/Update/OnDisable/OnDestroy by reflection, SendMessage, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        internal static MethodInfo[] Methods(Type type, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name), out var m)) return m;
                var list = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
                    foreach (var mi in t.GetMethods(Flags))
                        if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1
                            && !list.Any(x => SameSig(x, mi))) list.Add(mi);
                m = list.ToArray();
                cache[(type, name)] = m;
                return m;
            }
        }
        static bool SameSig(MethodInfo a, MethodInfo b) =>
            a.GetParameters().Select(p => p.ParameterType).SequenceEqual(b.GetParameters().Select(p => p.ParameterType));

        internal static bool Has(object target, string name) => Methods(target.GetType(), name).Length > 0;

        static MethodInfo Pick(MethodInfo[] ms, object arg, bool hasArg, bool lenient = false)
        {
            MethodInfo zero = null, one = null;
            foreach (var m in ms)
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) zero ??= m;
                else if (hasArg ? (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)) : ps[0].IsOptional || lenient) one ??= m;
            }
            return hasArg ? one ?? zero : zero ?? one;
        }

        // Calls a message; returns (found, result). Exceptions are logged as the engine does.
        internal static bool Call(object target, string name, object arg, bool hasArg, out object result, bool lenient = false)
        {
            result = null;
            var m = Pick(Methods(target.GetType(), name), arg, hasArg, lenient);
            if (m == null) return false;
            try
            {
                var ps = m.GetParameters();
                object a = hasArg ? arg : ps.Length == 1 && ps[0].IsOptional ? Type.Missing
                    : ps.Length == 1 && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null;
                result = m.Invoke(target, ps.Length == 0 ? null : new[] { a });
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target as Object); }
            catch (Exception e) { Debug.LogException(e, target as Object); }
            return true;
        }

        // Invokes a message method on a script; an IEnumerator result becomes a coroutine (as Start may).
        internal static void Fire(MonoBehaviour mb, string name)
        {
            if (Call(mb, name, null, false, out var r) && r is IEnumerator e && !mb.destroyed) mb.StartCoroutine(e);
        }

        internal static bool Send(GameObject go, string name, object arg)
        {
            bool any = false;
            foreach (var c in go.ComponentList.ToList())
                if (c is MonoBehaviour mb && mb && Call(mb, name, arg, arg != null, out var r, true))
                {
                    any = true;
                    if (r is IEnumerator e && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
                }
            return any;
        }

        internal static IEnumerator InvokeForEnumerator(MonoBehaviour mb, string name, object arg)
        {
            if (!Call(mb, name, arg, arg != null, out var r, true)) { Debug.LogError("Coroutine '" + name + "' couldn't be started!"); return null; }
            return r as IEnumerator;
        }
    }

    internal static class Lifecycle
    {
        internal static readonly List<MonoBehaviour> Live = new List<MonoBehaviour>();

        static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            if (mb.gameObject.Placeholder) Placeholders.Fill(mb, true);
            Live.Add(mb);
            Messages.Fire(mb, "Awake");
        }
        static void Enable(Behaviour b)
        {
            if (b.enableNotified || !b.enabled || b.destroyed) return;
            b.enableNotified = true;
            if (b is MonoBehaviour mb) Messages.Fire(mb, "OnEnable");
        }
        static void Disable(Behaviour b)
        {
            if (!b.enableNotified) return;
            b.enableNotified = false;
            if (b is MonoBehaviour mb) Messages.Fire(mb, "OnDisable");
        }

        internal static void ComponentAdded(Component c)
        {
            var go = c.gameObject;
            if (go.IsAsset || !go.activeInHierarchy || !(c is Behaviour b)) return;
            if (b is MonoBehaviour mb) Awake(mb);
            if (!b.destroyed && go.activeInHierarchy) Enable(b);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.go == null || b.go.IsAsset || b.destroyed || !b.go.activeInHierarchy) return;
            if (b is MonoBehaviour mb && !mb.awoken) return;
            if (b.enabled) Enable(b); else Disable(b);
        }

        // Object just became active in hierarchy: Awake/OnEnable in hierarchy order.
        internal static void Activate(GameObject root)
        {
            foreach (var t in root.transform.SelfAndDescendants(false).ToList())
                foreach (var c in t.gameObject.ComponentList.ToList())
                {
                    if (!(c is Behaviour b) || b.destroyed || !t.gameObject.activeInHierarchy) continue;
                    if (b is MonoBehaviour mb) Awake(mb);
                    if (!b.destroyed && t.gameObject.activeInHierarchy) Enable(b);
                }
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (var t in root.transform.SelfAndDescendants(true).ToList())
                foreach (var c in t.gameObject.ComponentList.ToList())
                    if (c is Behaviour b)
                    {
                        Disable(b);
                        if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
                    }
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            if (c is Behaviour b)
            {
                Disable(b);
                if (b is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                    Invokes.Cancel(mb, null);
                    if (mb.awoken) Messages.Fire(mb, "OnDestroy");
                    Coroutines.StopAll(mb);
                    Live.Remove(mb);
                }
            }
            c.destroyed = true;
            c.gameObject?.ComponentList.Remove(c);
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed) return;
            var all = go.transform.SelfAndDescendants(true).ToList();
            if (!go.IsAsset && go.activeInHierarchy) Deactivate(go);
            foreach (var t in all)
            {
                foreach (var c in t.gameObject.ComponentList.ToList())
                {
                    if (c is MonoBehaviour mb)
                    {
                        Coroutines.StopAll(mb);
                        Invokes.Cancel(mb, null);
                        if (mb.awoken && !mb.destroyed) Messages.Fire(mb, "OnDestroy");
                        Coroutines.StopAll(mb);
                        Live.Remove(mb);
                    }
                    c.destroyed = true;
                }
                t.gameObject.destroyed = true;
            }
            var tr = go.transform;
            if (tr.parentTr != null) { tr.parentTr.children.Remove(tr); tr.parentTr = null; }
            go.MoveToScene(null);
        }

        internal static void DestroyOther(Object o)
        {
            if (o.destroyed) return;
            if (o is ScriptableObject so)
            {
                Messages.Call(so, "OnDisable", null, false, out _);
                Messages.Call(so, "OnDestroy", null, false, out _);
                ScriptableObject.Live.Remove(so);
            }
            o.destroyed = true;
        }
    }

    internal static class Invokes
    {
        class Entry { public MonoBehaviour mb; public string name; public float at; public float repeat; public bool dead; }
        static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour mb, string name, float time, float repeat) =>
            entries.Add(new Entry { mb = mb, name = name, at = Time.time + Math.Max(0f, time), repeat = repeat });
        internal static void Cancel(MonoBehaviour mb, string name)
        {
            foreach (var e in entries) if (e.mb == (object)mb && (name == null || e.name == name)) e.dead = true;
            entries.RemoveAll(e => e.dead);
        }
        internal static bool Has(MonoBehaviour mb, string name) => entries.Any(e => !e.dead && e.mb == (object)mb && (name == null || e.name == name));
        internal static void Clear() => entries.Clear();

        internal static void Run()
        {
            foreach (var e in entries.ToList())
            {
                if (e.dead || Time.time < e.at) continue;
                if (!e.mb) { e.dead = true; continue; }
                if (e.repeat > 0f) e.at += e.repeat; else e.dead = true;
                if (!e.mb.isActiveAndEnabled && e.repeat > 0f) continue;
                Messages.Call(e.mb, e.name, null, false, out _);
            }
            entries.RemoveAll(e => e.dead);
        }
    }
}
