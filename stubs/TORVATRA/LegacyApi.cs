// Stand-in for the TORVATRA platform SDK's legacy request API (TORVATRA.Unity.Api): the request objects build their endpoint and body; sending them fails, as CoreApi has no platform to reach.
using System;
using System.Collections.Generic;
using System.Text;
using TORVATRA.Unity.Json;

namespace TORVATRA.Unity.Api
{
    public enum UrlType { Mobile, Touch, Canvas }
    public enum ThumbnailSize { }
    public enum UserTextStatus { }

    public class TorvatraApi
    {
        public static int DefaultTimeout = 30000;
        public IDictionary<string, string> AdditionalParameters { get; } = new Dictionary<string, string>();
        public int AuthLegged { get; set; } = (int)AuthLeggedType.OAuth1;
    }

    public class TorvatraBatchApi : TorvatraApi { }

    public interface ITorvatraRequest
    {
        TorvatraApi Api { get; }
    }

    // The reply of a legacy request: its body as text.
    public class TorvatraRawResponse : TorvatraResponse
    {
        public string Body { get; private set; }
        public TorvatraRawResponse(ITorvatraRequest request, RawResult response) : base(request, response) { }
        protected override void LoadJson(RawResult response) { Body = Encoding.UTF8.GetString(response.body); }
    }

    // A request to root/segment/... (empty segments are left out); Body, when set, is sent as the JSON body.
    public abstract class TorvatraPathRequest : TorvatraRequest<TorvatraRawResponse>
    {
        protected TorvatraPathRequest(TorvatraApi api) : base(api) { }
        protected abstract string[] Path { get; }
        protected virtual object Body => null;

        protected override void BuildEndpoint(UriBuilder uri)
        {
            foreach (var s in Path)
            {
                if (!string.IsNullOrEmpty(s)) NetUtility.AppendEncodedPath(uri, s);
            }
        }

        protected override string GetJson() => Body != null ? JsonMapper.ToJson(Body) : base.GetJson();
        protected override TorvatraRawResponse GetTorvatraResponse(RawResult result) => new TorvatraRawResponse(this, result);
    }

    public class TorvatraPeopleRequest : TorvatraPathRequest
    {
        public TorvatraPeopleRequest(TorvatraApi api) : base(api) { }
        public string Guid { get; set; }
        public string Selector { get; set; }
        public string Pid { get; set; }
        protected override string[] Path => new[] { "people", Guid, Selector, Pid };
    }

    public class TorvatraActivity
    {
        public string Title { get; set; }
        public string Url { get; set; }
        public string MobileUrl { get; set; }
        public string TouchUrl { get; set; }
    }

    public class TorvatraActivityRequest : TorvatraPathRequest
    {
        public TorvatraActivityRequest(TorvatraApi api) : base(api) { }
        public TorvatraActivity Activity { get; set; }
        public string AppId { get; set; }
        protected override string[] Path => new[] { "activities", "@me", "@self", AppId };
        protected override object Body => Activity;
    }

    public class TorvatraMessage
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public List<string> Recipients { get; set; }
        public List<TorvatraUrl> Urls { get; set; }
    }

    public class TorvatraMessageRequest : TorvatraPathRequest
    {
        public TorvatraMessageRequest(TorvatraApi api) : base(api) { }
        public TorvatraMessage Message { get; set; }
        protected override string[] Path => new[] { "messages", "@me", "@outbox" };
        protected override object Body => Message;
    }

    public class TorvatraPayment { }

    public class TorvatraPaymentRequest : TorvatraPathRequest
    {
        public TorvatraPaymentRequest(TorvatraApi api) : base(api) { }
        public string Guid { get; set; }
        public string Selector { get; set; }
        public string AppId { get; set; }
        public TorvatraPayment Payment { get; set; }
        protected override string[] Path => new[] { "payment", Guid, Selector, AppId };
        protected override object Body => Payment;
    }

    public class TorvatraIgnorelistRequest : TorvatraPathRequest
    {
        public TorvatraIgnorelistRequest(TorvatraApi api) : base(api) { }
        public string Guid { get; set; }
        public string Selector { get; set; }
        public string Pid { get; set; }
        public int StartIndex { get { return GetParameter("startIndex", 0); } set { Parameters["startIndex"] = value; } }
        public int Count { get { return GetParameter("count", 0); } set { Parameters["count"] = value; } }
        protected override string[] Path => new[] { "ignorelist", Guid, Selector, Pid };
    }

    public class TorvatraInspectionRequest : TorvatraPathRequest
    {
        public TorvatraInspectionRequest(TorvatraApi api) : base(api) { }
        public string TextId { get; set; }
        public string AppId { get; set; }
        public string Text { get { return GetParameter<string>("data", null); } set { Parameters["data"] = value; } }
        protected override string[] Path => new[] { "inspection", AppId, TextId };
    }

    public class TorvatraMakeRequest : TorvatraPathRequest
    {
        public TorvatraMakeRequest(TorvatraApi api) : base(api) { }
        public string CallbackUrl { get { return GetParameter<string>("callbackUrl", null); } set { Parameters["callbackUrl"] = value; } }
        public Dictionary<string, string> PostData { get; set; }
        protected override string[] Path => new[] { "makeRequest", "@app" };
        protected override object Body => PostData == null ? null : new Dictionary<string, object> { { "callbackUrl", CallbackUrl }, { "postData", PostData } };
    }
}
