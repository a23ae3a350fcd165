// Stand-in for the TORVATRA platform SDK's Tween helper: quadratic easing from start by change over duration seconds, one value per tick of the given update stream, then the end value.
using System;
using UniRx;
using UnityEngine;

namespace TORVATRA.Unity
{
    public static class Tween
    {
        public static global::IObservable<float> QuadEaseIn(global::IObservable<Unit> update, float start, float change, float duration) =>
            Run(update, duration, t => start + change * t * t);

        public static global::IObservable<float> QuadEaseOut(global::IObservable<Unit> update, float start, float change, float duration) =>
            Run(update, duration, t => start - change * t * (t - 2f));

        public static global::IObservable<Vector2> QuadEaseIn(global::IObservable<Unit> update, Vector2 start, Vector2 change, float duration) =>
            Run(update, duration, t => start + change * (t * t));

        public static global::IObservable<Vector2> QuadEaseOut(global::IObservable<Unit> update, Vector2 start, Vector2 change, float duration) =>
            Run(update, duration, t => start + change * (-t * (t - 2f)));

        static global::IObservable<T> Run<T>(global::IObservable<Unit> update, float duration, Func<float, T> at) => Observable.Create<T>(o =>
        {
            float elapsed = 0f;
            IDisposable sub = null;
            sub = update.Subscribe(_ =>
            {
                elapsed += Time.deltaTime;
                if (duration > 0f && elapsed < duration)
                {
                    o.OnNext(at(elapsed / duration));
                    return;
                }
                o.OnNext(at(1f));
                o.OnCompleted();
                sub?.Dispose();
            }, o.OnError, o.OnCompleted);
            return Disposable.Create(() => sub?.Dispose());
        });
    }
}
