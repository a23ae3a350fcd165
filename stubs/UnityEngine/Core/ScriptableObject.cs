// Stand-in for UnityEngine.ScriptableObject: plain data objects made by CreateInstance (Awake/OnEnable called).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> Live = new List<ScriptableObject>();

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t;
                try { t = a.GetType(className); } catch { continue; }
                if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            }
            return null;
        }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Live.Add(so);
            Messages.Call(so, "Awake", null, false, out _);
            Messages.Call(so, "OnEnable", null, false, out _);
            return so;
        }
        /// <summary>
        /// Empty in this stub; Unity's version marks the object dirty in the editor.
        /// </summary>
        public void SetDirty() { }
    }
}
