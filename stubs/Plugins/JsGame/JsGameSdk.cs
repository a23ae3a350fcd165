// Stand-in for the JsGame Android SDK: ShowPay answers a failed (cancelled) payment unless a test sets JsGameUnitySDK.Paid; toasts go to the log.
using System;
using UnityEngine;

namespace JsGame.Sdk
{
    public class AndroidPaymentCallbackInfo
    {
        public string money;
        public string msg;
    }

    public class AndroidPaymentErrorMsg
    {
        public int code;
        public string msg;
        public string money;
    }

    public class AndroidOnPaymentListener
    {
        readonly Action<AndroidPaymentCallbackInfo> success;
        readonly Action<AndroidPaymentErrorMsg> fail;
        public AndroidOnPaymentListener(Action<AndroidPaymentCallbackInfo> success, Action<AndroidPaymentErrorMsg> fail)
        {
            this.success = success;
            this.fail = fail;
        }
        internal void Success(AndroidPaymentCallbackInfo info) => success?.Invoke(info);
        internal void Fail(AndroidPaymentErrorMsg error) => fail?.Invoke(error);
    }
}

namespace JsGame.Sdk.Unity
{
    using JsGame.Sdk;

    public class JsGameUnitySDK
    {
        // Only tests (InternalsVisibleTo Game.Tests) may turn purchases into payments.
        internal static bool Paid;
        public static JsGameUnitySDK Instance { get; } = new JsGameUnitySDK();

        public void ToastMesssage(string message) => Debug.Log("[JsGame toast] " + message);

        public void ShowPay(string userId, string money, string serverId, string productName, string productDesc, string orderId, AndroidOnPaymentListener listener)
        {
            EngineLoop.Post(() =>
            {
                if (Paid) listener?.Success(new AndroidPaymentCallbackInfo { money = money, msg = "paid" });
                else listener?.Fail(new AndroidPaymentErrorMsg { code = -1, msg = "Payment cancelled.", money = money });
            });
        }
    }
}
