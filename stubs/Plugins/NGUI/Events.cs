// Stand-in for NGUI's event types (EventDelegate, UIEventListener, UIEventTrigger, UICamera): real dispatch, no input system.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    /// <summary>
    /// Holds a fixed value only, unlike NGUI's Parameter, which can also read a named field or
    /// property of an object when the call runs.
    /// </summary>
    public class Parameter
    {
        public object value;
        public Parameter() { }
        public Parameter(object val) { value = val; }
    }

    MonoBehaviour mTarget;
    string mMethodName;
    Callback mCallback;
    Parameter[] mParameters;
    MethodInfo mMethod;
    bool mCached;
    public bool oneShot;

    public EventDelegate(Callback call) { Set(call); }
    public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

    bool isValid => mCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName));

    public Parameter[] parameters
    {
        get { if (!mCached) Cache(); return mParameters; }
    }

    public void Set(Callback call)
    {
        Clear();
        if (call == null) return;
        mCallback = call;
        mTarget = call.Target as MonoBehaviour;
        mMethodName = call.Method.Name;
    }

    public void Set(MonoBehaviour target, string methodName)
    {
        Clear();
        mTarget = target;
        mMethodName = methodName;
    }

    void Clear()
    {
        mTarget = null; mMethodName = null; mCallback = null; mParameters = null; mMethod = null; mCached = false;
    }

    void Cache()
    {
        mCached = true;
        if (mCallback != null || mTarget == null || string.IsNullOrEmpty(mMethodName)) return;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
            foreach (MethodInfo mi in t.GetMethods(flags))
                if (mi.Name == mMethodName) { mMethod = mi; break; }
        if (mMethod == null) { Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType()); return; }
        int count = mMethod.GetParameters().Length;
        if (mParameters == null || mParameters.Length != count)
        {
            mParameters = new Parameter[count];
            for (int i = 0; i < count; ++i) mParameters[i] = new Parameter();
        }
    }

    public bool Execute()
    {
        if (!mCached) Cache();
        if (mCallback != null) { mCallback(); return true; }
        if (mMethod == null || mTarget == null) return false;
        ParameterInfo[] infos = mMethod.GetParameters();
        object[] args = null;
        if (infos.Length > 0)
        {
            args = new object[infos.Length];
            for (int i = 0; i < infos.Length; ++i)
            {
                object v = mParameters[i] != null ? mParameters[i].value : null;
                Type pt = infos[i].ParameterType;
                args[i] = v == null && pt.IsValueType ? Activator.CreateInstance(pt) : v;
            }
        }
        try { mMethod.Invoke(mTarget, args); }
        catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
        return true;
    }

    public override bool Equals(object obj)
    {
        if (obj == null) return !isValid;
        if (obj is Callback cb)
        {
            if (mCallback != null) return mCallback.Equals(cb);
            return mTarget != null && ReferenceEquals(mTarget, cb.Target) && mMethodName == cb.Method.Name;
        }
        if (obj is EventDelegate del)
        {
            if (mCallback != null || del.mCallback != null) return mCallback != null && mCallback.Equals(del.mCallback);
            return ReferenceEquals(mTarget, del.mTarget) && mMethodName == del.mMethodName;
        }
        return false;
    }

    public override int GetHashCode() => 0;

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count;)
        {
            EventDelegate del = list[i];
            if (del != null)
            {
                try { del.Execute(); }
                catch (Exception e) { Debug.LogException(e); }
                if (i >= list.Count) break;
                if (list[i] != del) continue;
                if (del.oneShot) { list.RemoveAt(i); continue; }
            }
            ++i;
        }
    }

    internal static bool IsValid(List<EventDelegate> list)
    {
        if (list != null)
            foreach (EventDelegate del in list)
                if (del != null && del.isValid) return true;
        return false;
    }

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        EventDelegate del = new EventDelegate(callback);
        list.Clear();
        list.Add(del);
        return del;
    }

    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        if (list == null) return;
        list.Clear();
        list.Add(del);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback) => Add(list, callback, false);

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null) { Debug.LogWarning("Attempting to add a callback to a list that's null"); return null; }
        foreach (EventDelegate d in list)
            if (d != null && d.Equals(callback)) return d;
        EventDelegate del = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(del);
        return del;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev) => Add(list, ev, ev.oneShot);

    public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
    {
        if (ev.mCallback != null || ev.mTarget == null || string.IsNullOrEmpty(ev.mMethodName))
        {
            Add(list, ev.mCallback, oneShot);
            return;
        }
        if (list == null) { Debug.LogWarning("Attempting to add a callback to a list that's null"); return; }
        foreach (EventDelegate d in list)
            if (d != null && d.Equals(ev)) return;
        EventDelegate copy = new EventDelegate(ev.mTarget, ev.mMethodName) { oneShot = oneShot };
        if (ev.mParameters != null) copy.mParameters = (Parameter[])ev.mParameters.Clone();
        list.Add(copy);
    }
}

/// <summary>
/// Only clicks are relayed here; NGUI's UIEventListener also has delegates for hover, press, drag,
/// select, key and other events.
/// </summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    void OnClick() { onClick?.Invoke(gameObject); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}

/// <summary>
/// Only press, release and click lists exist here; NGUI's UIEventTrigger also has lists for hover,
/// select, drag and drop events.
/// </summary>
public class UIEventTrigger : MonoBehaviour
{
    static UIEventTrigger current;
    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnClick()
    {
        if (current != null) return;
        current = this;
        EventDelegate.Execute(onClick);
        current = null;
    }

    void OnPress(bool pressed)
    {
        if (current != null) return;
        current = this;
        EventDelegate.Execute(pressed ? onPress : onRelease);
        current = null;
    }
}

/// <summary>
/// Sends nothing in this stub: NGUI's UICamera raycasts mouse and touch input and sends OnClick,
/// OnPress and the other messages, so here those handlers run only when code calls them.
/// </summary>
public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
        public GameObject last;
        public GameObject current;
        public GameObject pressed;
        public GameObject dragged;
    }

    public static MouseOrTouch currentTouch;
    public static Camera currentCamera;
    public static RaycastHit lastHit;
}
