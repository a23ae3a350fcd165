// Stand-in for the engine's coroutine scheduler and yield instructions (WaitForSeconds, AsyncOperation, CustomYieldInstruction ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Schedules coroutines. Start pushes the routine onto the coroutine's own stack and advances
    /// it at once. Advance steps the top enumerator, pushes a yielded IEnumerator so it runs
    /// inline, and stops at any other yielded value, which becomes the wait. Run is called by the
    /// loop for a normal pass and an end-of-frame pass. It resumes those coroutines whose wait
    /// Ready judges over, and finished ones are swept from All.
    /// </summary>
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
        public override void Reset() => until = Time.realtimeSinceStartup + waitTime;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> p; public WaitUntil(Func<bool> predicate) { p = predicate; }
        public override bool keepWaiting => !p();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> p; public WaitWhile(Func<bool> predicate) { p = predicate; }
        public override bool keepWaiting => p();
    }

    public class AsyncOperation : YieldInstruction
    {
        bool done;
        public bool isDone { get => done; internal set { if (done || !value) { done = value; return; } done = true; progress = 1f; var c = completedCb; completedCb = null; c?.Invoke(this); } }
        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        Action<AsyncOperation> completedCb;
        public event Action<AsyncOperation> completed
        {
            add { if (done) value?.Invoke(this); else completedCb += value; }
            remove { completedCb -= value; }
        }
        // Called once a frame by the loop while not done (scene loads, resource loads use it).
        internal Action<AsyncOperation> Tick;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator root;
        internal string methodName;
        internal object wait;
        internal int waitFrame;
        internal float waitUntil;
        internal bool done;
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!mb || !mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (mb ? mb.name : "?") + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, root = routine, methodName = methodName };
            co.stack.Push(routine);
            All.Add(co);
            Advance(co);
            return co.done ? null : co; // as the engine does, a coroutine that ended at once has no handle
        }

        internal static void Stop(MonoBehaviour mb, IEnumerator routine) { foreach (var c in All) if (c.owner == (object)mb && c.root == routine) c.done = true; Sweep(); }
        internal static void Stop(MonoBehaviour mb, Coroutine co) { if (co != null) co.done = true; Sweep(); }
        internal static void Stop(MonoBehaviour mb, string name) { foreach (var c in All) if (c.owner == (object)mb && c.methodName == name) c.done = true; Sweep(); }
        internal static void StopAll(MonoBehaviour mb) { foreach (var c in All) if (c.owner == (object)mb) c.done = true; Sweep(); }
        internal static void Clear() { foreach (var c in All) c.done = true; All.Clear(); }
        static void Sweep() => All.RemoveAll(c => c.done);

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.wait)
            {
                case WaitForEndOfFrame _: return true;
                case WaitForSeconds _: return Time.frameCount > co.waitFrame && Time.time >= co.waitUntil;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                // WaitForFixedUpdate, null and any other value land here and resume in the normal
                // pass of a later frame, so WaitForFixedUpdate does not wait for a fixed step as
                // it does in Unity.
                default: return !endOfFrame && Time.frameCount > co.waitFrame;
            }
        }

        // Runs the coroutines whose wait is over; endOfFrame = the pass after LateUpdate.
        internal static void Run(bool endOfFrame)
        {
            foreach (var co in All.ToList())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if ((co.wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (Ready(co, endOfFrame)) Advance(co);
            }
            Sweep();
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; break; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co.owner); co.done = true; break; }
                if (!more) { co.stack.Pop(); co.wait = null; continue; }
                var cur = top.Current;
                if (cur is IEnumerator nested && !(cur is Coroutine)) { co.stack.Push(nested); continue; }
                co.wait = cur;
                co.waitFrame = Time.frameCount;
                if (cur is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
                if (cur is Coroutine c && c.done) continue;
                if (cur is AsyncOperation op && op.isDone) continue;
                break;
            }
        }
    }
}
