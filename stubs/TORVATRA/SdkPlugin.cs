// Stand-in for the TORVATRA platform SDK's plugin (SdkPlugin): no platform here, so nobody is signed in, views open nothing and the payment view answers Cancelled unless a test sets Paid.
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace TORVATRA.Unity
{
    public enum DevelopmentMode { Sandbox, Release, GuestSandbox, GuestRelease }
    public enum FlickPosition { Left, Right }
    public enum WebViewPage { }
    public enum WebViewEventKind { Succeeded, Failed, Cancelled }

    public class SdkSettings
    {
        public string appId;
        public string gameName;
        public string developmentMode;
        public string consumerKey;
        public string consumerSecret;
    }

    // Empty: not signed in.
    public class LoginInfo
    {
        public string userId;
        public string exploitId;
        public string accessToken;
    }

    public class SocialApiInfo
    {
        public string scheme;
        public string host;
        public string endpoint;
        public bool adult;
    }

    public class CommunityInfo
    {
        public bool available;
        public string title;
    }

    public class RecommendedGame
    {
        public string appId;
        public string title;
    }

    public class WebViewEvent
    {
        public WebViewEventKind kind;
        public string value;
        public string message;
    }

    public class NativeBridge
    {
        public global::IObservable<IList<RecommendedGame>> GetRecommendedGamesAsObservable() =>
            Observable.Throw<IList<RecommendedGame>>(new Exception("TORVATRA platform: not available"));

        public void OpenRecommendedGame(string appId) => Debug.Log("TORVATRA platform: not available (recommended game " + appId + ")");
    }

    public static class SdkPlugin
    {
        // Only tests (InternalsVisibleTo Game.Tests) may make the payment view answer Succeeded.
        internal static bool Paid;

        public static SdkSettings settings { get; private set; } = new SdkSettings();
        public static LoginInfo loginInfo { get; private set; } = new LoginInfo();
        public static SocialApiInfo socialApiPath { get; private set; } = new SocialApiInfo();
        public static CommunityInfo communityInfo { get; private set; } = new CommunityInfo();
        public static NativeBridge nativeBridge { get; } = new NativeBridge();

        public static void Initialize()
        {
            settings = new SdkSettings();
            loginInfo = new LoginInfo();
            socialApiPath = new SocialApiInfo();
            communityInfo = new CommunityInfo();
        }

        static void NotAvailable(string what) => Debug.Log("TORVATRA platform: not available (" + what + ")");

        public static void OpenUpgradeDialogForGuest() => NotAvailable("upgrade dialog");
        public static void OpenGameStore() => NotAvailable("game store");
        public static void OpenMyGames() => NotAvailable("my games");
        public static void OpenCommunity() => NotAvailable("community");
        public static void OpenTermsOfServiceView() => NotAvailable("terms of service");
        public static void OpenInfomation() => NotAvailable("information");

        public static global::IObservable<WebViewEvent> OpenChargePointViewAsObservable() => ClosedView("charge point view");
        public static global::IObservable<WebViewEvent> OpenSettingsViewAsObservable() => ClosedView("settings view");
        public static global::IObservable<WebViewEvent> OpenInquiryViewAsObservable() => ClosedView("inquiry view");

        // The payment page: answered on the next frame, Cancelled (never paid) unless a test set Paid.
        public static global::IObservable<WebViewEvent> OpenPaymentViewAsObservable(Payment payment) =>
            Answer(Paid
                ? new WebViewEvent { kind = WebViewEventKind.Succeeded, value = payment.paymentId }
                : new WebViewEvent { kind = WebViewEventKind.Cancelled, value = payment.paymentId, message = "TORVATRA platform: payment cancelled" });

        static global::IObservable<WebViewEvent> ClosedView(string what) =>
            Answer(new WebViewEvent { kind = WebViewEventKind.Cancelled, message = "TORVATRA platform: not available (" + what + ")" });

        static global::IObservable<WebViewEvent> Answer(WebViewEvent e) => Observable.Create<WebViewEvent>(o =>
        {
            bool disposed = false;
            EngineLoop.Post(() =>
            {
                if (disposed) return;
                o.OnNext(e);
                o.OnCompleted();
            });
            return Disposable.Create(() => disposed = true);
        });
    }
}
