// Stand-in for UniRx's core types (IObservable names, Unit, Tuple, Subject, ReactiveProperty, disposables), handing on to System.Reactive.
using System;
using System.Collections;
using System.Collections.Generic;
using RxSubject = System.Reactive.Subjects;

// The game names both UniRx.IObservable<T> and a bare IObservable<T> in files that also import System,
// so the bare name is declared here in the global namespace (which wins over imported namespaces).
// Every observable made by this stand-in implements it, and with it UniRx's and System's interfaces.
public interface IObservable<T> : UniRx.IObservable<T> { }

namespace UniRx
{
    public interface IObservable<T> : System.IObservable<T> { }

    internal sealed class Wrapped<T> : global::IObservable<T>
    {
        readonly System.IObservable<T> source;
        public Wrapped(System.IObservable<T> source) { this.source = source; }
        public IDisposable Subscribe(IObserver<T> observer) => source.Subscribe(observer);
        public static global::IObservable<T> Of(System.IObservable<T> s) => s as global::IObservable<T> ?? new Wrapped<T>(s);
    }

    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static Unit Default => default;
        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
        public static bool operator ==(Unit a, Unit b) => true;
        public static bool operator !=(Unit a, Unit b) => false;
    }

    /// <summary>
    /// These are classes deriving from System.Tuple here, so they are reference types that can be
    /// null and compare by their items through System.Tuple; UniRx's own Tuple types are structs.
    /// </summary>
    public class Tuple<T1, T2> : System.Tuple<T1, T2>
    {
        public Tuple(T1 item1, T2 item2) : base(item1, item2) { }
    }
    public class Tuple<T1, T2, T3> : System.Tuple<T1, T2, T3>
    {
        public Tuple(T1 item1, T2 item2, T3 item3) : base(item1, item2, item3) { }
    }
    public class Tuple<T1, T2, T3, T4> : System.Tuple<T1, T2, T3, T4>
    {
        public Tuple(T1 item1, T2 item2, T3 item3, T4 item4) : base(item1, item2, item3, item4) { }
    }
    public class Tuple<T1, T2, T3, T4, T5> : System.Tuple<T1, T2, T3, T4, T5>
    {
        public Tuple(T1 item1, T2 item2, T3 item3, T4 item4, T5 item5) : base(item1, item2, item3, item4, item5) { }
    }
    public class Tuple<T1, T2, T3, T4, T5, T6> : System.Tuple<T1, T2, T3, T4, T5, T6>
    {
        public Tuple(T1 item1, T2 item2, T3 item3, T4 item4, T5 item5, T6 item6) : base(item1, item2, item3, item4, item5, item6) { }
    }

    public interface ISubject<T> : IObserver<T>, global::IObservable<T> { }

    // A hot stream: values sent before a subscriber attaches are not replayed.
    public sealed class Subject<T> : ISubject<T>, IDisposable
    {
        readonly RxSubject.Subject<T> inner = new RxSubject.Subject<T>();
        public bool HasObservers => inner.HasObservers;
        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public void Dispose() => inner.Dispose();
    }

    // Holds a value; a subscriber gets the current value at once, then every change.
    [Serializable]
    public class ReactiveProperty<T> : global::IObservable<T>, IDisposable
    {
        T value;
        readonly RxSubject.Subject<T> changes = new RxSubject.Subject<T>();
        bool disposed;

        public ReactiveProperty() : this(default(T)) { }
        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                SetValueAndForceNotify(value);
            }
        }

        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            if (!disposed) changes.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (disposed) { observer.OnCompleted(); return System.Reactive.Disposables.Disposable.Empty; }
            var d = changes.Subscribe(observer);
            observer.OnNext(value);
            return d;
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            changes.OnCompleted();
            changes.Dispose();
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = System.Reactive.Disposables.Disposable.Empty;
        public static IDisposable Create(Action disposeAction) => System.Reactive.Disposables.Disposable.Create(disposeAction);
    }

    // Disposes what it holds when it is disposed; anything added afterwards is disposed at once.
    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        readonly List<IDisposable> items = new List<IDisposable>();
        readonly object gate = new object();
        public bool IsDisposed { get; private set; }

        public CompositeDisposable() { }
        public CompositeDisposable(params IDisposable[] disposables) { items.AddRange(disposables); }

        public int Count { get { lock (gate) return items.Count; } }
        public bool IsReadOnly => false;

        public void Add(IDisposable item)
        {
            // A null item is ignored here; UniRx's CompositeDisposable.Add throws
            // ArgumentNullException for it.
            if (item == null) return;
            bool now;
            lock (gate) { now = IsDisposed; if (!now) items.Add(item); }
            if (now) item.Dispose();
        }

        public bool Remove(IDisposable item)
        {
            bool had;
            lock (gate) had = items.Remove(item);
            if (had) item.Dispose();
            return had;
        }

        public void Clear()
        {
            IDisposable[] old;
            lock (gate) { old = items.ToArray(); items.Clear(); }
            foreach (var d in old) d.Dispose();
        }

        public void Dispose()
        {
            lock (gate) { if (IsDisposed) return; IsDisposed = true; }
            Clear();
        }

        public bool Contains(IDisposable item) { lock (gate) return items.Contains(item); }
        public void CopyTo(IDisposable[] array, int arrayIndex) { lock (gate) items.CopyTo(array, arrayIndex); }
        public IEnumerator<IDisposable> GetEnumerator() { lock (gate) return new List<IDisposable>(items).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
