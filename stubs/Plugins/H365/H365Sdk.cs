// Stand-in for the H365 Unity SDK's payment client: every purchase answers cancelled (an exception) unless a test sets PaymentClient.Paid.
using System;
using UnityEngine;

namespace H365.Sdk.Unity
{
    internal static class NamespaceMarker { }
}

namespace H365.Sdk.Unity.H365SDK
{
    internal static class NamespaceMarker { }
}

namespace H365.Sdk.Unity.Payment
{
    public static class H365SDK
    {
        public static PaymentClient PaymentClient { get; } = new PaymentClient();
    }

    public class PaymentItem
    {
        public string ItemId { get; set; }
        public string ItemName { get; set; }
        public double UnitPrice { get; set; }
        public int Quantity { get; set; }
        public string ImageUrl { get; set; }
        public string Description { get; set; }
        public PaymentItem(string itemId, string itemName, double unitPrice, int quantity, string imageUrl, string description)
        {
            ItemId = itemId; ItemName = itemName; UnitPrice = unitPrice; Quantity = quantity; ImageUrl = imageUrl; Description = description;
        }
    }

    public class PaymentData
    {
        public string CallbackUrl { get; set; }
        public string OrderId { get; set; }
        public PaymentItem Item { get; set; }
        public string Currency { get; set; }
        public PaymentData(string callbackUrl, string orderId, PaymentItem item, string currency)
        {
            CallbackUrl = callbackUrl; OrderId = orderId; Item = item; Currency = currency;
        }
    }

    public class PaymentInfo
    {
        public string PaymentId { get; internal set; }
    }

    public class PurchaseResult
    {
        public Exception Exception { get; internal set; }
        public PaymentInfo Info { get; internal set; }
    }

    public class PaymentClient
    {
        // Only tests (InternalsVisibleTo Game.Tests) may turn purchases into payments.
        internal static bool Paid;

        public void Purchase(PaymentData data, Action<PurchaseResult> callback)
        {
            var result = Paid
                ? new PurchaseResult { Info = new PaymentInfo { PaymentId = "test-" + data.OrderId } }
                : new PurchaseResult { Exception = new OperationCanceledException("Payment cancelled.") };
            EngineLoop.Post(() => callback?.Invoke(result));
        }
    }
}
