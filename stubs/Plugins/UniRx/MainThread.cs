// Stand-in for UniRx's MainThreadDispatcher, Scheduler.MainThread and AddTo: timed work runs in the engine's Update, on Time.time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using UnityEngine;

namespace UniRx
{
    // A hidden object whose Update runs due work and per-frame callbacks. Destroying it (EngineLoop.Reset)
    // drops all pending work; it is made again on the next request.
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        internal sealed class Work : IDisposable
        {
            public float at;
            public Action run;
            public volatile bool cancelled;
            public void Dispose() => cancelled = true;
        }

        static readonly object gate = new object();
        static readonly List<Work> pending = new List<Work>();
        static readonly List<Action> perFrame = new List<Action>();
        static MainThreadDispatcher instance;
        internal static readonly Subject<bool> focus = new Subject<bool>();
        void OnApplicationFocus(bool hasFocus) => focus.OnNext(hasFocus);
        static volatile bool alive;

        public static MainThreadDispatcher Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MainThreadDispatcher>();
                    alive = true;
                }
                return instance;
            }
        }

        // Thread-safe: the object itself is made on the loop thread.
        static void Ensure()
        {
            if (!alive) EngineLoop.Post(() => { var _ = Instance; });
        }

        internal static IDisposable Schedule(float delaySeconds, Action run)
        {
            var w = new Work { at = Time.time + Math.Max(0f, delaySeconds), run = run };
            lock (gate) pending.Add(w);
            Ensure();
            return w;
        }

        internal static IDisposable EveryFrame(Action a)
        {
            lock (gate) perFrame.Add(a);
            Ensure();
            return System.Reactive.Disposables.Disposable.Create(() => { lock (gate) perFrame.Remove(a); });
        }

        public static new Coroutine StartCoroutine(IEnumerator routine) => ((MonoBehaviour)Instance).StartCoroutine(routine);

        void Update()
        {
            float now = Time.time;
            Work[] due;
            Action[] frame;
            lock (gate)
            {
                due = pending.FindAll(w => w.cancelled || w.at <= now).ToArray();
                pending.RemoveAll(w => w.cancelled || w.at <= now);
                frame = perFrame.ToArray();
            }
            Array.Sort(due, (a, b) => a.at.CompareTo(b.at));
            foreach (var w in due)
            {
                if (w.cancelled) continue;
                try { w.run(); } catch (Exception e) { Debug.LogException(e); }
            }
            foreach (var a in frame)
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        void OnDestroy()
        {
            if (instance != this) return;
            alive = false;
            instance = null;
            lock (gate) { pending.Clear(); perFrame.Clear(); }
        }
    }

    public static class Scheduler
    {
        public static readonly IScheduler MainThread = new MainThreadScheduler();
    }

    // Rx scheduler over the dispatcher; its clock is Time.time.
    internal sealed class MainThreadScheduler : IScheduler, IServiceProvider, IStopwatchProvider
    {
        static readonly DateTimeOffset Epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

        /// <summary>
        /// Now counts game seconds from a fixed start instead of the wall clock that UniRx's
        /// main-thread scheduler reports. Absolute due times given to Schedule are therefore
        /// measured against Time.time.
        /// </summary>
        public DateTimeOffset Now => Epoch + TimeSpan.FromSeconds(Time.time);

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action) => Schedule(state, TimeSpan.Zero, action);

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action) => Schedule(state, dueTime - Now, action);

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var inner = new System.Reactive.Disposables.SingleAssignmentDisposable();
            var work = MainThreadDispatcher.Schedule((float)dueTime.TotalSeconds, () => inner.Disposable = action(this, state));
            return System.Reactive.Disposables.Disposable.Create(() => { work.Dispose(); inner.Dispose(); });
        }

        public object GetService(Type serviceType) => serviceType == typeof(IStopwatchProvider) ? this : null;

        public IStopwatch StartStopwatch() => new Watch(Time.time);

        sealed class Watch : IStopwatch
        {
            readonly float start;
            public Watch(float start) { this.start = start; }
            public TimeSpan Elapsed => TimeSpan.FromSeconds(Math.Max(0f, Time.time - start));
        }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        // Disposed when the object is destroyed (at once when it already is).
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null) { disposable.Dispose(); return disposable; }
            var trigger = gameObject.GetComponent<Triggers.ObservableDestroyTrigger>() ?? gameObject.AddComponent<Triggers.ObservableDestroyTrigger>();
            trigger.AddDisposableOnDestroy(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (component == null) { disposable.Dispose(); return disposable; }
            return disposable.AddTo(component.gameObject);
        }
    }
}
