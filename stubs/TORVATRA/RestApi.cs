// Stand-in for the TORVATRA platform SDK's REST layer (RestApiHelper, CoreApi and their result types): there is no platform to reach, so requests fail with a plain error; a payment order is recorded locally so that the payment view can open.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using UniRx;

namespace TORVATRA.Unity
{
    public enum OAuthKind { OAuth1, OAuth2 }
    public enum AuthLeggedType { OAuth1, OAuth2Form }

    public class OAuthParams
    {
        public string consumerKey;
        public string consumerSecret;
        public string accessToken;
    }

    public class RawResult
    {
        public int statusCode;
        public byte[] body = new byte[0];
        public Dictionary<string, string> headers = new Dictionary<string, string>();
    }

    // An HTTP error reply; result holds its status code and body.
    public class HttpException : Exception
    {
        public RawResult result;
        public HttpException(RawResult result) : base("HTTP " + result.statusCode) { this.result = result; }
    }

    public class RestApiResult<T>
    {
        public int statusCode;
        public List<T> entry;
        public virtual IList<T> GetEntry() => entry;
        public T GetFirstEntry()
        {
            var list = GetEntry();
            return list != null && list.Count > 0 ? list[0] : default;
        }
    }

    // A reply whose "entry" is one object rather than an array.
    public class RestApiSimplexResult<T> : RestApiResult<T>
    {
        public new T entry;
        public override IList<T> GetEntry() => entry == null ? null : new List<T> { entry };
    }

    public class Person
    {
        public string grade;
    }

    public static class CoreApi
    {
        public static global::IObservable<RawResult> RawRequestAsObservable(string method, string url,
            IEnumerable<KeyValuePair<string, string>> query, Dictionary<string, string> contentHeaders, byte[] body,
            OAuthKind oauthKind, OAuthParams oauthParams, Dictionary<string, string> requestHeaders) =>
            Observable.Throw<RawResult>(new Exception("TORVATRA platform: not available (" + method + " " + url + ")"));
    }

    public static class RestApiHelper
    {
        public static class Request
        {
            // Not signed in: there is no profile to read.
            public static global::IObservable<RestApiResult<Person>> GetMyProfile() =>
                Observable.Throw<RestApiResult<Person>>(new Exception("TORVATRA platform: not signed in"));

            // Records the order locally (a new payment id and the order time) and answers it as created.
            public static global::IObservable<RestApiResult<Payment>> PostPayment(Payment payment) => Observable.Defer(() =>
            {
                if (payment == null || payment.paymentItems == null || payment.paymentItems.Count == 0)
                    return Observable.Throw<RestApiResult<Payment>>(new ArgumentException("TORVATRA platform: payment without items"));
                var created = new Payment
                {
                    paymentId = Guid.NewGuid().ToString("N"),
                    appId = SdkPlugin.settings.appId,
                    userId = SdkPlugin.loginInfo.userId,
                    callbackUrl = payment.callbackUrl,
                    finishPageUrl = payment.finishPageUrl,
                    orderedTime = DateTime.Now,
                    paymentItems = payment.paymentItems.ToList(),
                };
                return Observable.Return<RestApiResult<Payment>>(new RestApiSimplexResult<Payment> { statusCode = 201, entry = created });
            });
        }
    }

    public class TorvatraDateTimeConverter : DateTimeConverter
    {
        string format = "yyyy-MM-dd\\THH:mm:ssK";
        public virtual string FormatString { get { return format; } set { format = value; } }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
            value is string s ? DateTime.ParseExact(s, FormatString, CultureInfo.InvariantCulture) : base.ConvertFrom(context, culture, value);

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) =>
            value is DateTime d && destinationType == typeof(string) ? d.ToString(FormatString, CultureInfo.InvariantCulture) : base.ConvertTo(context, culture, value, destinationType);
    }

    // Query parameters of a REST call, kept by name in _parameters.
    public class QueryParameterBuilder
    {
        protected readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        T Get<T>(string key) => _parameters.TryGetValue(key, out var v) && v is T t ? t : default;
        void Set(string key, object value)
        {
            if (value == null) _parameters.Remove(key);
            else _parameters[key] = value;
        }

        protected List<string> fields { get { return Get<List<string>>("fields"); } set { Set("fields", value); } }
        protected int? count { get { return Get<int?>("count"); } set { Set("count", value); } }
        protected int? startIndex { get { return Get<int?>("startIndex"); } set { Set("startIndex", value); } }
        protected string filterBy { get { return Get<string>("filterBy"); } set { Set("filterBy", value); } }
        protected string filterOp { get { return Get<string>("filterOp"); } set { Set("filterOp", value); } }
        protected string filterValue { get { return Get<string>("filterValue"); } set { Set("filterValue", value); } }
    }

    public static class NetUtility
    {
        public static void AppendEncodedPath(UriBuilder uri, string segment)
        {
            uri.Path = (uri.Path ?? "").TrimEnd('/') + "/" + Uri.EscapeDataString(segment ?? "");
        }
    }

    public enum TaskEventClassType { }
    public enum TaskEventType { }
    public delegate void TaskEventHandler(object sender, TaskEventArgs e);
}
