// Stand-in for UniRx's Observable: factories on the frame loop and the operators the game calls, handed on to System.Reactive.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;
using RxExt = System.ObservableExtensions;

namespace UniRx
{
    // Operators take UniRx.IObservable<T> (so they win over System's Subscribe for the game's streams)
    // and return the global IObservable<T>, which converts to either name.
    public static partial class Observable
    {
        static global::IObservable<T> W<T>(System.IObservable<T> s) => Wrapped<T>.Of(s);

        // ---- factories ----
        public static global::IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => W(Rx.Create(subscribe));
        public static global::IObservable<T> Defer<T>(Func<System.IObservable<T>> factory) => W(Rx.Defer(factory));
        public static global::IObservable<T> Return<T>(T value) => W(Rx.Return(value, System.Reactive.Concurrency.ImmediateScheduler.Instance));
        public static global::IObservable<T> Empty<T>() => W(Rx.Empty<T>(System.Reactive.Concurrency.ImmediateScheduler.Instance));
        public static global::IObservable<T> Throw<T>(Exception error) => W(Rx.Throw<T>(error, System.Reactive.Concurrency.ImmediateScheduler.Instance));

        // Counts 0, 1, 2 ... : first after dueTime, then every period (at most once a frame); no period: one value, then completes.
        public static global::IObservable<long> Timer(TimeSpan dueTime) => MakeTimer(dueTime, null);
        public static global::IObservable<long> Timer(TimeSpan dueTime, TimeSpan period) => MakeTimer(dueTime, period);

        static global::IObservable<long> MakeTimer(TimeSpan dueTime, TimeSpan? period) => Create<long>(o =>
        {
            long n = 0;
            var serial = new System.Reactive.Disposables.SerialDisposable();
            void Tick()
            {
                o.OnNext(n++);
                if (period == null) { o.OnCompleted(); return; }
                if (!serial.IsDisposed) serial.Disposable = MainThreadDispatcher.Schedule((float)period.Value.TotalSeconds, Tick);
            }
            serial.Disposable = MainThreadDispatcher.Schedule((float)dueTime.TotalSeconds, Tick);
            return serial;
        });

        // The application's focus changes, as the engine reports them to the dispatcher.
        public static global::IObservable<bool> EveryApplicationFocus() { var d = MainThreadDispatcher.Instance; return MainThreadDispatcher.focus.AsObservable(); }

        // One value a frame (0, 1, 2 ...), from the engine's Update.
        public static global::IObservable<long> EveryUpdate() => Create<long>(o =>
        {
            long n = 0;
            return MainThreadDispatcher.EveryFrame(() => o.OnNext(n++));
        });

        // Runs the coroutine on the dispatcher; one Unit when it ends, then completes.
        public static global::IObservable<Unit> ToObservable(this IEnumerator coroutine, bool publishEveryYield = false) => Create<Unit>(o =>
        {
            var cancel = new System.Reactive.Disposables.BooleanDisposable();
            MainThreadDispatcher.StartCoroutine(Drive(coroutine, o, cancel, publishEveryYield));
            return cancel;
        });

        static IEnumerator Drive(IEnumerator co, IObserver<Unit> o, System.Reactive.Disposables.BooleanDisposable cancel, bool everyYield)
        {
            while (true)
            {
                if (cancel.IsDisposed) yield break;
                object current;
                try
                {
                    if (!co.MoveNext()) break;
                    current = co.Current;
                }
                catch (Exception e) { o.OnError(e); yield break; }
                if (everyYield) o.OnNext(Unit.Default);
                yield return current;
            }
            if (cancel.IsDisposed) yield break;
            if (!everyYield) o.OnNext(Unit.Default);
            o.OnCompleted();
        }

        // ---- subscribe ----
        public static IDisposable Subscribe<T>(this UniRx.IObservable<T> source) => RxExt.Subscribe(source);
        public static IDisposable Subscribe<T>(this UniRx.IObservable<T> source, Action<T> onNext) => RxExt.Subscribe(source, onNext);
        public static IDisposable Subscribe<T>(this UniRx.IObservable<T> source, Action<T> onNext, Action<Exception> onError) => RxExt.Subscribe(source, onNext, onError);
        public static IDisposable Subscribe<T>(this UniRx.IObservable<T> source, Action<T> onNext, Action onCompleted) => RxExt.Subscribe(source, onNext, onCompleted);
        public static IDisposable Subscribe<T>(this UniRx.IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) => RxExt.Subscribe(source, onNext, onError, onCompleted);

        // ---- operators ----
        public static global::IObservable<T> AsObservable<T>(this UniRx.IObservable<T> source) => W(Rx.AsObservable(source));
        public static global::IObservable<R> Select<T, R>(this UniRx.IObservable<T> source, Func<T, R> selector) => W(Rx.Select(source, selector));
        public static global::IObservable<T> Where<T>(this UniRx.IObservable<T> source, Func<T, bool> predicate) => W(Rx.Where(source, predicate));
        public static global::IObservable<R> SelectMany<T, R>(this UniRx.IObservable<T> source, Func<T, System.IObservable<R>> selector) => W(Rx.SelectMany(source, selector));
        public static global::IObservable<R> SelectMany<T, R>(this UniRx.IObservable<T> source, System.IObservable<R> other) => W(Rx.SelectMany(source, other));
        public static global::IObservable<T> First<T>(this UniRx.IObservable<T> source) => W(Rx.FirstAsync(source));
        public static global::IObservable<T> First<T>(this UniRx.IObservable<T> source, Func<T, bool> predicate) => W(Rx.FirstAsync(source, predicate));
        public static global::IObservable<T> LastOrDefault<T>(this UniRx.IObservable<T> source) => W(Rx.LastOrDefaultAsync(source));
        public static global::IObservable<T> Take<T>(this UniRx.IObservable<T> source, int count) => W(Rx.Take(source, count));
        public static global::IObservable<T> TakeWhile<T>(this UniRx.IObservable<T> source, Func<T, bool> predicate) => W(Rx.TakeWhile(source, predicate));
        public static global::IObservable<T> TakeUntil<T, U>(this UniRx.IObservable<T> source, System.IObservable<U> other) => W(Rx.TakeUntil(source, other));
        public static global::IObservable<T> Do<T>(this UniRx.IObservable<T> source, Action<T> onNext) => W(Rx.Do(source, onNext));
        public static global::IObservable<T> Do<T>(this UniRx.IObservable<T> source, Action<T> onNext, Action onCompleted) => W(Rx.Do(source, onNext, onCompleted));
        public static global::IObservable<T> DoOnCompleted<T>(this UniRx.IObservable<T> source, Action onCompleted) => W(Rx.Do(source, _ => { }, onCompleted));
        public static global::IObservable<T> DoOnError<T>(this UniRx.IObservable<T> source, Action<Exception> onError) => W(Rx.Do(source, _ => { }, onError));
        public static global::IObservable<T> Finally<T>(this UniRx.IObservable<T> source, Action finallyAction) => W(Rx.Finally(source, finallyAction));
        public static global::IObservable<T> Catch<T, TException>(this UniRx.IObservable<T> source, Func<TException, System.IObservable<T>> errorHandler) where TException : Exception => W(Rx.Catch(source, errorHandler));
        public static global::IObservable<T> CatchIgnore<T>(this UniRx.IObservable<T> source) => W(Rx.Catch(source, Rx.Empty<T>()));
        public static global::IObservable<T> CatchIgnore<T, TException>(this UniRx.IObservable<T> source, Action<TException> errorAction) where TException : Exception =>
            W(Rx.Catch<T, TException>(source, e => { errorAction(e); return Rx.Empty<T>(); }));
        public static global::IObservable<T> Retry<T>(this UniRx.IObservable<T> source, int retryCount) => W(Rx.Retry(source, retryCount));
        public static global::IObservable<T> Concat<T>(this UniRx.IObservable<T> source, params System.IObservable<T>[] seconds)
        {
            var all = new List<System.IObservable<T>> { source };
            all.AddRange(seconds);
            return W(Rx.Concat(all));
        }
        public static global::IObservable<IList<T>> Buffer<T>(this UniRx.IObservable<T> source, int count, int skip) => W(Rx.Buffer(source, count, skip));
        public static global::IObservable<T> Delay<T>(this UniRx.IObservable<T> source, TimeSpan dueTime) => W(Rx.Delay(source, dueTime, Scheduler.MainThread));
        public static global::IObservable<T> Timeout<T>(this UniRx.IObservable<T> source, TimeSpan dueTime) => W(Rx.Timeout(source, dueTime, Scheduler.MainThread));
        public static global::IObservable<T> ObserveOnMainThread<T>(this UniRx.IObservable<T> source) => W(Rx.ObserveOn(source, Scheduler.MainThread));
        public static T Wait<T>(this UniRx.IObservable<T> source) => Rx.Wait(source);

        // Lets the first value through, then drops values for dueTime (Time.time).
        public static global::IObservable<T> ThrottleFirst<T>(this UniRx.IObservable<T> source, TimeSpan dueTime) => Create<T>(o =>
        {
            float openAt = float.MinValue;
            return RxExt.Subscribe(source, x =>
            {
                if (Time.time < openAt) return;
                openAt = Time.time + (float)dueTime.TotalSeconds;
                o.OnNext(x);
            }, o.OnError, o.OnCompleted);
        });

        // Subscribes again each time the source completes, until the object is destroyed.
        public static global::IObservable<T> RepeatUntilDestroy<T>(this UniRx.IObservable<T> source, GameObject target) => Create<T>(o =>
        {
            var serial = new System.Reactive.Disposables.SerialDisposable();
            var all = new System.Reactive.Disposables.CompositeDisposable(serial);
            bool done = false;
            void Run()
            {
                if (done || target == null) { o.OnCompleted(); return; }
                // Each resubscription after the source completes waits for the dispatcher's next
                // Update, so the source starts at most once a frame. UniRx resubscribes at once,
                // and waits only until the end of the frame when the previous run also began in
                // that frame.
                serial.Disposable = RxExt.Subscribe(source, o.OnNext, o.OnError, () => MainThreadDispatcher.Schedule(0f, Run));
            }
            if (target != null)
                all.Add(RxExt.Subscribe(Triggers.ObservableTriggerExtensions.OnDestroyAsObservable(target), _ => { done = true; serial.Dispose(); o.OnCompleted(); }));
            Run();
            return all;
        });
        public static global::IObservable<T> RepeatUntilDestroy<T>(this UniRx.IObservable<T> source, Component target) =>
            source.RepeatUntilDestroy(target == null ? null : target.gameObject);
    }
}
