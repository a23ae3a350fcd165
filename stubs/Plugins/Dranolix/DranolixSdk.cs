// Stand-in for the Dranolix platform SDK: a local guest with no account; Purchase answers "cancel" unless a test sets DranolixSdk.Paid; calls answer on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SDKDranolix
{
    // A JSON-like answer: objects are dictionaries (LitJson's JsonMapper writes them), a leaf prints its value.
    public class SdkJson : Dictionary<string, object>
    {
        readonly string leaf;
        public SdkJson() { }
        SdkJson(string leaf) { this.leaf = leaf; }
        public new SdkJson this[string key]
        {
            get
            {
                if (!TryGetValue(key, out var v)) throw new KeyNotFoundException(key);
                return v as SdkJson ?? new SdkJson(v?.ToString());
            }
        }
        public override string ToString() => leaf ?? base.ToString();
    }

    public class SdkCall<T> : IObservable<T>
    {
        readonly Func<T> run;
        public SdkCall(Func<T> run) { this.run = run; }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            EngineLoop.Post(() =>
            {
                T value;
                try { value = run(); }
                catch (Exception e) { observer.OnError(e); return; }
                observer.OnNext(value);
                observer.OnCompleted();
            });
            return new Unsubscriber();
        }

        public IDisposable Subscribe(Action<T> onNext, Action<Exception> onError) => Subscribe(new Observer(onNext, onError));

        sealed class Unsubscriber : IDisposable { public void Dispose() { } }

        sealed class Observer : IObserver<T>
        {
            readonly Action<T> next;
            readonly Action<Exception> error;
            public Observer(Action<T> next, Action<Exception> error) { this.next = next; this.error = error; }
            public void OnNext(T value) => next?.Invoke(value);
            public void OnError(Exception e) { if (error != null) error(e); else Debug.LogException(e); }
            public void OnCompleted() { }
        }
    }

    public class DranolixSdk
    {
        // Only tests (InternalsVisibleTo Game.Tests) may turn purchases into payments.
        internal static bool Paid;
        public static DranolixSdk instance { get; } = new DranolixSdk();
        readonly Dictionary<string, SdkJson> orders = new Dictionary<string, SdkJson>();

        public SdkCall<SdkJson> Purchase(string productId, int count, string gameOrderId, string extra) => new SdkCall<SdkJson>(() =>
        {
            string id = Paid ? Guid.NewGuid().ToString() : "";
            var order = new SdkJson { { "order_uuid", id }, { "product_id", productId }, { "count", count }, { "status", Paid ? "unconfirmed" : "cancel" } };
            if (Paid) orders[id] = order;
            return new SdkJson { { "paymentResult", Paid ? "ok" : "cancel" }, { "order", order } };
        });

        public SdkCall<SdkJson> ConfirmOrder(string orderUuid) => new SdkCall<SdkJson>(() =>
        {
            var order = Find(orderUuid);
            SetStatus(order, "confirmed");
            return order;
        });

        public void ConfirmPurchaseAll()
        {
            foreach (var o in orders.Values) SetStatus(o, "confirmed");
        }

        public SdkCall<SdkJson> GetOrderDetail(string orderUuid) => new SdkCall<SdkJson>(() => Find(orderUuid));

        public SdkCall<SdkJson> GetUnconfirmedOrderList() => new SdkCall<SdkJson>(() =>
        {
            var list = new List<object>();
            foreach (var o in orders.Values) if ((string)o.GetValueOrDefault("status") == "unconfirmed") list.Add(o);
            return new SdkJson { { "orders", list } };
        });

        public SdkCall<SdkJson> TrackActive() => new SdkCall<SdkJson>(() => new SdkJson { { "result", "ok" } });
        public SdkCall<string> ContactUrl() => new SdkCall<string>(() => throw new InvalidOperationException("No contact page in this build."));
        public SdkCall<SdkJson> ProfileUrl() => new SdkCall<SdkJson>(() => throw new InvalidOperationException("Not signed in."));

        public string getAuthToken() => "";
        public string getUserUuid() => "";
        public string getEmail() => "";
        public string getChannel() => "";
        public bool getIsGuest() => true;
        public void linkAccount() => Debug.Log("[Dranolix] account linking is not available.");
        public string getPlatformCode() => "";
        public string getGameApiKey() => "";

        static void SetStatus(Dictionary<string, object> order, string status) => order["status"] = status;

        SdkJson Find(string orderUuid)
        {
            if (orderUuid != null && orders.TryGetValue(orderUuid, out var o)) return o;
            throw new KeyNotFoundException("Order not found: " + orderUuid);
        }
    }
}
