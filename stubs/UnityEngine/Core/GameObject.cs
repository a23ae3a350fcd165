// Stand-in for UnityEngine.GameObject: components, activation, tags, hierarchy lookup, messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Holds a GameObject's components (its Transform first), its self-active flag and its scene
    /// membership. Activation changes go to Lifecycle, and component lookups walk the Transform
    /// hierarchy. On Placeholder objects, lookups also fill components through Placeholders or add
    /// a missing type, which Unity never does.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        internal Transform tr;
        bool selfActive = true;
        internal SceneData sceneData;   // set on roots only
        internal bool IsAsset;          // a prefab/placeholder asset: no lifecycle, not in a scene
        internal bool Placeholder;      // made by Resources' placeholder: GetComponent<T> adds T
        internal System.Text.Json.JsonElement? InspectorData; // a placeholder prefab's inspector values, set on the scripts it adds

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, null) { }
        public GameObject(string name, params Type[] components) : this(name, false, components) { }

        internal GameObject(string name, bool asset, Type[] components)
        {
            this.name = name ?? "";
            IsAsset = asset;
            bool rect = components != null && components.Contains(typeof(RectTransform));
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            ComponentList.Add(tr);
            if (!asset) MoveToScene(SceneManager.ActiveData);
            if (components != null)
                foreach (var t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is kept here; Unity rejects layers outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted and CompareTag is a plain string test here, while Unity reports a
        /// tag that is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }
        public bool CompareTag(string t) => tag == t;
        public Scene scene => new Scene(transform.root.gameObject.sceneData);

        public bool activeSelf => selfActive;
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public bool activeInHierarchy
        {
            get
            {
                for (var t = tr; t != null; t = t.parentTr)
                    if (!t.go.selfActive) return false;
                return true;
            }
        }

        internal void SetActiveRaw(bool v) => selfActive = v;

        public void SetActive(bool value)
        {
            if (selfActive == value || destroyed) return;
            bool was = activeInHierarchy;
            selfActive = value;
            bool now = activeInHierarchy;
            if (IsAsset || was == now) return;
            if (now) Lifecycle.Activate(this); else Lifecycle.Deactivate(this);
        }

        internal void MoveToScene(SceneData s)
        {
            if (sceneData == s) return;
            sceneData?.roots.Remove(this);
            sceneData = s;
            if (s != null && !s.roots.Contains(this)) s.roots.Add(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return tr;
            if (type == typeof(RectTransform)) return tr is RectTransform ? tr : Transform.MakeRect(this);
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError("AddComponent: cannot add " + type); return null; }
            // The engine adds the components a script requires ([RequireComponent]) before it.
            foreach (RequireComponent need in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { need.m_Type0, need.m_Type1, need.m_Type2 })
                    if (t != null && Find(t) == null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            ComponentList.Add(c);
            if (Placeholder) { Placeholders.ApplyInspectorData(c); Placeholders.Fill(c); }
            Lifecycle.ComponentAdded(c);
            return c;
        }

        // A placeholder prefab adds what it is asked for, but asking for a game base class that other scripts derive from
        // (a popup kind, say) is a kind test: once it plays another game script (a page) it answers with what it holds.
        // Leaf helpers (an image loader beside a button script) are still added, but not a script of the same game base
        // as one it holds (another page beside its page, not the page its base script was): asking for that is a kind test too.
        bool CanAutoAdd(Type t) => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters
            && (Cloner.IsEngineSide(t) || !IsBaseScript(t) || !ComponentList.Exists(c => !ReferenceEquals(c, null) && !c.destroyed && c is MonoBehaviour && !Cloner.IsEngineSide(c.GetType())))
            && (Cloner.IsEngineSide(t) || !ComponentList.Exists(c => !ReferenceEquals(c, null) && !c.destroyed && SameGameBase(c.GetType(), t)));
        static bool SameGameBase(Type held, Type t)
        {
            if (held.IsAssignableFrom(t)) return false;
            for (var b = t.BaseType; b != null && !Cloner.IsEngineSide(b); b = b.BaseType)
                if (b.IsAssignableFrom(held)) return true;
            return false;
        }
        static readonly Dictionary<Type, bool> baseScripts = new Dictionary<Type, bool>();
        static bool IsBaseScript(Type t)
        {
            if (!baseScripts.TryGetValue(t, out var b))
            {
                try { b = t.Assembly.GetTypes().Any(x => x != t && t.IsAssignableFrom(x)); } catch (System.Reflection.ReflectionTypeLoadException) { b = false; }
                baseScripts[t] = b;
            }
            return b;
        }

        internal Component Find(Type type)
        {
            foreach (var c in ComponentList) if (!ReferenceEquals(c, null) && !c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(Type type)
        {
            var c = Find(type);
            // On a Placeholder object a miss adds the type, or the script named after the object,
            // and returns it; in Unity GetComponent only finds.
            if (c == null && Placeholder && CanAutoAdd(type)) c = AddComponent(NamedScript(type) ?? type);
            if (c != null && Placeholder) Placeholders.Fill(c);
            return c;
        }

        // A placeholder prefab named after a script (Prefabs/.../ItemFilterPopup) holds that script where a base of it
        // is asked for.
        Type NamedScript(Type type)
        {
            if (Cloner.IsEngineSide(type) || !IsBaseScript(type)) return null;
            string script = name;
            while (script.EndsWith("(Clone)")) script = script.Substring(0, script.Length - 7);
            Type named = type.Assembly.GetTypes().FirstOrDefault(t => t.Name == script);
            return named != null && !named.IsAbstract && type.IsAssignableFrom(named) ? named : null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(string type)
        {
            foreach (var c in ComponentList) if (c && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }

        /// <summary>
        /// On a Placeholder object each match goes through Placeholders.Fill before it is yielded;
        /// Unity's lookups only read.
        /// </summary>
        IEnumerable<Component> Live(Func<Component, bool> match)
        {
            foreach (var c in ComponentList.ToList())
                if (c && match(c)) { if (Placeholder) Placeholders.Fill(c); yield return c; }
        }
        public Component[] GetComponents(Type type) => Live(type.IsInstanceOfType).ToArray();
        public T[] GetComponents<T>() => Live(c => c is T).Cast<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var t in tr.SelfAndDescendants(includeInactive))
            {
                var c = t.go.Find(type);
                if (c != null) { if (t.go.Placeholder) Placeholders.Fill(c); return c; }
            }
            // Unlike Unity, a miss on a Placeholder object adds the type to this object itself,
            // when it is active or inactive objects are included.
            if (Placeholder && CanAutoAdd(type) && (includeInactive || activeInHierarchy)) return GetComponent(type);
            return null;
        }
        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) =>
            tr.SelfAndDescendants(includeInactive).SelectMany(t => t.go.GetComponents(type)).ToArray();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            tr.SelfAndDescendants(includeInactive).SelectMany(t => t.go.GetComponents<T>()).ToArray();
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

        IEnumerable<GameObject> SelfAndAncestors(bool includeInactive)
        {
            for (var t = tr; t != null; t = t.parentTr)
                if (includeInactive || t.go.activeInHierarchy) yield return t.go;
        }
        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            foreach (var g in SelfAndAncestors(includeInactive)) { var c = g.Find(type); if (c != null) return c; }
            if (Placeholder && CanAutoAdd(type) && (includeInactive || activeInHierarchy)) return GetComponent(type);
            return null;
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T), false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) =>
            SelfAndAncestors(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => SelfAndAncestors(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInParent<T>(includeInactive)); }

        // ---- messages ----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = false;
            foreach (var t in tr.SelfAndDescendants(false).ToList()) any |= Messages.Send(t.go, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, object value) => SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var g in SelfAndAncestors(true).ToList()) any |= Messages.Send(g, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var roots = EngineLoop.Roots.ToList();
            if (name.Contains('/'))
            {
                var path = name.TrimStart('/');
                int i = path.IndexOf('/');
                string first = path.Substring(0, i), rest = path.Substring(i + 1);
                foreach (var r in roots)
                    if (r.activeSelf && r.name == first)
                    {
                        var t = r.transform.Find(rest);
                        if (t != null && t.go.activeInHierarchy) return t.go;
                    }
                if (name.StartsWith("/")) return null;
            }
            foreach (var r in roots)
                foreach (var t in r.transform.SelfAndDescendants(false))
                    if (t.go.name == name) return t.go;
            if (name.Contains('/'))
                foreach (var r in roots)
                    foreach (var t in r.transform.SelfAndDescendants(false))
                    {
                        var f = t.Find(name);
                        if (f != null && f.go.activeInHierarchy) return f.go;
                    }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        /// <summary>
        /// An undefined tag just gives an empty result here, while Unity throws for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            EngineLoop.Roots.ToList().SelectMany(r => r.transform.SelfAndDescendants(false)).Select(t => t.go).Where(g => g.tag == tag).ToArray();

        /// <summary>
        /// Only an empty named object is made here; Unity adds a mesh, renderer and collider for
        /// the shape.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
