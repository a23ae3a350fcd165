// Stand-in for UniRx.Triggers and UniRx's uGUI helpers: components that turn engine messages into streams.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RxSubject = System.Reactive.Subjects;

namespace UniRx.Triggers
{
    /// <summary>
    /// Unlike UniRx's ObservableTriggerBase, this base offers only the destroy stream, with no
    /// AwakeAsObservable or StartAsObservable.
    /// </summary>
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        RxSubject.Subject<Unit> destroyed;
        bool calledDestroy;

        public global::IObservable<Unit> OnDestroyAsObservable()
        {
            if (calledDestroy) return Observable.Return(Unit.Default);
            return Wrapped<Unit>.Of(destroyed ??= new RxSubject.Subject<Unit>());
        }

        protected void OnDestroy()
        {
            if (calledDestroy) return;
            calledDestroy = true;
            RaiseOnDestroy();
            destroyed?.OnNext(Unit.Default);
            destroyed?.OnCompleted();
        }

        /// <summary>
        /// The hook has an empty default body in this stub, so a subclass need not override it; in
        /// UniRx the matching hook, RaiseOnCompletedOnDestroy, is abstract.
        /// </summary>
        protected virtual void RaiseOnDestroy() { }
    }

    public sealed class ObservableDestroyTrigger : ObservableTriggerBase
    {
        readonly CompositeDisposable onDestroy = new CompositeDisposable();
        /// <summary>
        /// In this stub IsActivated turns true only when the object is destroyed. In UniRx it is
        /// set in Awake, so it is already true for any live trigger whose Awake has run.
        /// </summary>
        public bool IsActivated { get; private set; }
        public void AddDisposableOnDestroy(IDisposable disposable) => onDestroy.Add(disposable);
        protected override void RaiseOnDestroy()
        {
            IsActivated = true;
            onDestroy.Dispose();
        }
    }

    public sealed class ObservableUpdateTrigger : ObservableTriggerBase
    {
        readonly RxSubject.Subject<Unit> update = new RxSubject.Subject<Unit>();
        void Update() => update.OnNext(Unit.Default);
        public global::IObservable<Unit> UpdateAsObservable() => Wrapped<Unit>.Of(update);
        protected override void RaiseOnDestroy() => update.OnCompleted();
    }

    public sealed class ObservableDragTrigger : ObservableTriggerBase, IDragHandler
    {
        readonly RxSubject.Subject<PointerEventData> drag = new RxSubject.Subject<PointerEventData>();
        void IDragHandler.OnDrag(PointerEventData eventData) => drag.OnNext(eventData);
        public global::IObservable<PointerEventData> OnDragAsObservable() => Wrapped<PointerEventData>.Of(drag);
        protected override void RaiseOnDestroy() => drag.OnCompleted();
    }

    public sealed class ObservableEndDragTrigger : ObservableTriggerBase, IEndDragHandler
    {
        readonly RxSubject.Subject<PointerEventData> endDrag = new RxSubject.Subject<PointerEventData>();
        void IEndDragHandler.OnEndDrag(PointerEventData eventData) => endDrag.OnNext(eventData);
        public global::IObservable<PointerEventData> OnEndDragAsObservable() => Wrapped<PointerEventData>.Of(endDrag);
        protected override void RaiseOnDestroy() => endDrag.OnCompleted();
    }

    public static class ObservableTriggerExtensions
    {
        static T Get<T>(GameObject go) where T : Component => go.GetComponent<T>() ?? go.AddComponent<T>();

        public static global::IObservable<Unit> UpdateAsObservable(this GameObject gameObject) =>
            gameObject == null ? Observable.Empty<Unit>() : Get<ObservableUpdateTrigger>(gameObject).UpdateAsObservable();
        public static global::IObservable<Unit> UpdateAsObservable(this Component component) =>
            component == null ? Observable.Empty<Unit>() : component.gameObject.UpdateAsObservable();

        public static global::IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject) =>
            gameObject == null ? Observable.Return(Unit.Default) : Get<ObservableDestroyTrigger>(gameObject).OnDestroyAsObservable();
        public static global::IObservable<Unit> OnDestroyAsObservable(this Component component) =>
            component == null ? Observable.Return(Unit.Default) : component.gameObject.OnDestroyAsObservable();

        public static global::IObservable<PointerEventData> OnDragAsObservable(this UIBehaviour component) =>
            component == null ? Observable.Empty<PointerEventData>() : Get<ObservableDragTrigger>(component.gameObject).OnDragAsObservable();
        public static global::IObservable<PointerEventData> OnEndDragAsObservable(this UIBehaviour component) =>
            component == null ? Observable.Empty<PointerEventData>() : Get<ObservableEndDragTrigger>(component.gameObject).OnEndDragAsObservable();
    }
}

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        public static global::IObservable<Unit> OnClickAsObservable(this Button button) => button.onClick.AsObservable();
    }

    public static class UnityEventExtensions
    {
        public static global::IObservable<Unit> AsObservable(this UnityEngine.Events.UnityEvent unityEvent) =>
            Observable.Create<Unit>(o =>
            {
                UnityEngine.Events.UnityAction h = () => o.OnNext(Unit.Default);
                unityEvent.AddListener(h);
                return Disposable.Create(() => unityEvent.RemoveListener(h));
            });
    }
}
