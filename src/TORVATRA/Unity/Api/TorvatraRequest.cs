/*
 * Builds and sends one REST call for a typed request and turns the raw reply into a response
 * object of type T. A subclass supplies the path through BuildEndpoint and the response object
 * through GetTorvatraResponse. The base class keeps Method, Timeout and a Parameters dictionary.
 * Execute and ExecuteAsync take the same steps: read the consumer key, secret and access token
 * from SdkPlugin, build the URI, then send Parameters either as query pairs or, for POST and PUT,
 * as a JSON body, and finally map the result. Execute blocks until the reply arrives, while
 * ExecuteAsync reports through callbacks on the main thread.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using TORVATRA.Unity.Json;

namespace TORVATRA.Unity.Api
{
	/// <summary>
	/// TorvatraRequestの抽象クラス
	/// </summary>
    [Obsolete("use TORVATRA.Unity.RestApiHelper instead.")]
    public abstract class TorvatraRequest<T> : ITorvatraRequest where T : TorvatraResponse
    {
        /// <summary>
        /// The timeout is in milliseconds. It starts at TorvatraApi.DefaultTimeout and bounds the
        /// whole request in both Execute and ExecuteAsync.
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// Starts as GET. The Method setter rejects null or empty values and stores the value in
        /// upper case, so "put" is kept as "PUT" and matches the exact POST/PUT checks in Execute
        /// and ExecuteAsync.
        /// </summary>
        string _method = "GET";

        /// <summary>
        /// HTTPリクエストメソッドを取得・設定します
        /// </summary>
        public string Method { get { return _method; } set { if (string.IsNullOrEmpty(value)) { throw new ArgumentException(); } _method = value.ToUpper(); } }

        /// <summary>
        /// リクエストパラメータを取得します
        /// </summary>
        public IDictionary<string, object> Parameters { get; private set; }

        /// <summary>
        /// コンテントタイプを取得します
        /// </summary>
        public string ContentType { get { return "application/json"; } }

        /// <summary>
        /// 認証形式を取得します。
        /// </summary>
        public int AuthLegged { get { return Api.AuthLegged; } }


        /// <summary>
        /// エンドポイントを生成します
        /// </summary>
        protected abstract void BuildEndpoint(System.UriBuilder uri);

        /// <summary>
        /// TorvatraRequestの生成時に呼ばれます
        /// </summary>
        internal TorvatraRequest(TorvatraApi api)
        {
            Api = api;
            Timeout = TorvatraApi.DefaultTimeout;
            // Parameters starts empty, so GetJson returns null and the query is empty until a
            // subclass or caller adds entries.
            Parameters = new Dictionary<string, object>();
        }

        /// <summary>
        /// <see cref="TorvatraApi"/>を取得します
        /// </summary>
        public TorvatraApi Api { get; private set; }

        /// <summary>
        /// ベース URL を取得します。
        /// </summary>
        protected virtual UriBuilder GetBaseUri()
        {
            // The scheme, host and base path come from SdkPlugin.socialApiPath each time this is
            // called. BuildEndpoint then appends the request's own segments to this same builder.
            return new UriBuilder()
            {
                Scheme = SdkPlugin.socialApiPath.scheme,
                Host = SdkPlugin.socialApiPath.host,
                Path = SdkPlugin.socialApiPath.endpoint,
            };
        }

        /// <summary>
        /// パラメータをJsonに変換して取得します
        /// </summary>
        protected virtual string GetJson()
        {
            // An empty dictionary yields null rather than "{}". The callers turn null into an
            // empty string, so a POST or PUT with no parameters sends a zero-length body.
            if (Parameters.Count == 0)
            {
                return null;
            }

            return JsonMapper.ToJson(Parameters);
        }

        /// <summary>
        /// レスポンスの内容をレスポンス識別クラスに変換して取得します
        /// </summary>
        protected abstract T GetTorvatraResponse(RawResult result);


        /// <summary>
        /// パラメータを取得します
        /// </summary>
        protected internal TV GetParameter<TV>(string key, TV def)
        {
            object value;
            // A missing key and a key stored as null both yield def. Otherwise the value is cast
            // to TV, so a stored value of another type, such as a boxed int read as long, throws
            // InvalidCastException instead of falling back to def.
            if (this.Parameters.TryGetValue(key, out value))
            {
                if (value == null)
                {
                    return def;
                }
                return (TV)value;
            }
            else
            {
                return def;
            }
        }
        

        /// <summary>
        /// TorvatraRequestを実行しレスポンスを返却します
        /// </summary>
        public T Execute()
        {
			{
				// The credentials are read on every call, so a token that changes after the
				// request is created is still the one used.
				var sdkSetitngs = SdkPlugin.settings;
				var access = SdkPlugin.loginInfo.accessToken;

				var oauthParams = new OAuthParams()
				{
					consumerKey = sdkSetitngs.consumerKey,
					consumerSecret = sdkSetitngs.consumerSecret,
					accessToken = access,
				};

                var uri = GetBaseUri();
                BuildEndpoint(uri);
                
                // Only the exact strings "POST" and "PUT" send a JSON body. Every other method,
                // DELETE included, sends Parameters as query pairs whose values are flattened by
                // ToString.
                var isMethodPostPut = (Method == "POST" || Method == "PUT");
				var jsonBody = isMethodPostPut ? Encoding.UTF8.GetBytes(GetJson() ?? string.Empty) : null;
				Dictionary<string, string> requestHeader = null;
				// The requestor id is sent as a header only when it is present in
				// AdditionalParameters, which the TorvatraRequestApi constructor always sets.
				if (Api.AdditionalParameters.ContainsKey("xoauth_requestor_id"))
				{
					requestHeader = new Dictionary<string, string>();
					requestHeader.Add("xoauth_requestor_id", Api.AdditionalParameters["xoauth_requestor_id"]);
				}
				// OAuth2 is used only when AuthLegged equals OAuth2Form; any other value selects
				// OAuth1.
				var observable = CoreApi.RawRequestAsObservable(
					Method,
					uri.Uri.ToString(),
					!isMethodPostPut ? Parameters.Select(x => new KeyValuePair<string, string>(x.Key, ToString(x.Value))) : null,
					jsonBody != null ? new Dictionary<string, string>() { { "Content-Type", ContentType } } : null,
					jsonBody,
					AuthLegged == (int)AuthLeggedType.OAuth2Form ? OAuthKind.OAuth2 : OAuthKind.OAuth1,
					oauthParams,
					requestHeader
				);

                // Timeout bounds the whole reply. An HttpException is turned back into its
                // RawResult, so a non-success status still produces a T whose IsSuccess is false.
                // A status of 405 also opens the guest upgrade dialog first. Other errors, such as
                // the timeout, are thrown out of Wait.
                return observable
                    .Timeout(TimeSpan.FromMilliseconds(Timeout))
                    .Catch((HttpException ex) =>
                    {
                        return Observable.Create<RawResult>(observer => {
							if( ex.result.statusCode == 405)
							{
								SdkPlugin.OpenUpgradeDialogForGuest();
							}
							observer.OnNext(ex.result);
							observer.OnCompleted();
							return Disposable.Empty;
						});
					})
                    .Select(x => GetTorvatraResponse(x))
                    .Wait();
            }
        }

        /// <summary>
        /// TorvatraRequestを非同期に実行します
        /// </summary>
        public void ExecuteAsync(Action<T> success)
        {
            ExecuteAsync(success, null, null);
        }

        /// <summary>
        /// TorvatraRequestを非同期に実行します
        /// </summary>
        public void ExecuteAsync(Action<T> success, Action<Exception> error)
        {
            ExecuteAsync(success, error, null);
        }
        
        /// <summary>
        /// TorvatraRequestを非同期に実行します
        /// </summary>
        public void ExecuteAsync(Action<T> success, Action<Exception> error, Action complete)
        {
            // success is required because the Do step below calls it without a null check, while
            // error and complete may be null.
            if (success == null)
            {
                throw new ArgumentNullException("success");
            }
			{
				var sdkSetitngs = SdkPlugin.settings;
				var access = SdkPlugin.loginInfo.accessToken;

				var oauthParams = new OAuthParams()
				{
					consumerKey = sdkSetitngs.consumerKey,
					consumerSecret = sdkSetitngs.consumerSecret,
					accessToken = access,
				};

				var uri = GetBaseUri();
				BuildEndpoint(uri);

				var isMethodPostPut = (Method == "POST" || Method == "PUT");
				var jsonBody = isMethodPostPut ? Encoding.UTF8.GetBytes(GetJson() ?? string.Empty) : null;
				Dictionary<string, string> requestHeader = null;
				if (Api.AdditionalParameters.ContainsKey("xoauth_requestor_id"))
				{
					requestHeader = new Dictionary<string, string>();
					requestHeader.Add("xoauth_requestor_id", Api.AdditionalParameters["xoauth_requestor_id"]);
				}

				var observable = CoreApi.RawRequestAsObservable(
					Method,
					uri.Uri.ToString(),
					!isMethodPostPut ? Parameters.Select(x => new KeyValuePair<string, string>(x.Key, ToString(x.Value))) : null,
				jsonBody != null ? new Dictionary<string, string>() { { "Content-Type", ContentType } } : null,
					jsonBody,
					AuthLegged == (int)AuthLeggedType.OAuth2Form ? OAuthKind.OAuth2 : OAuthKind.OAuth1,
					oauthParams,
					requestHeader
				);

                // ObserveOnMainThread makes GetTorvatraResponse and success run on the Unity main
                // thread. CatchIgnore catches a failed request, a timeout or an exception thrown
                // by success itself, hands it to error and ends the stream. Finally then runs
                // complete after either outcome. The subscription is not returned, so the call
                // cannot be cancelled.
                observable
                    .Timeout(TimeSpan.FromMilliseconds(Timeout))
                    .Catch((HttpException ex) =>
                    {
                        return Observable.Create<RawResult>(observer => {
							if( ex.result.statusCode == 405)
							{
								SdkPlugin.OpenUpgradeDialogForGuest();
							}
							observer.OnNext(ex.result);
							observer.OnCompleted();
							return Disposable.Empty;
						});
					})
                    .ObserveOnMainThread()
                    .Do(x => success(GetTorvatraResponse(x)))
                    .CatchIgnore((Exception ex) =>
                    {
                        if (error != null)
                        {
                            error(ex);
                        }
                    })
                    .Finally(() =>
                    {
                        if (complete != null)
                        {
                            complete();
                        }
                    })
                    .Subscribe();
            }
        }

        

        /// <summary>
        /// 文字列を取得します
        /// </summary>
        private static string ToString(object value)
        {
            // Flattens a parameter value into one query string. Strings pass through unchanged and
            // null stays null. Sequences are joined with commas, so List<string>{"a","b"} gives
            // "a,b". Any other value uses its own ToString, so an enum is sent by its name.
            if (value == null)
            {
                return null;
            }
            else if (value is string)
            {
                return value as string;
            }
            else if (value is IEnumerable<string>)
            {
                return JoinValues(value as IEnumerable<string>);
            }
            else if (value is IEnumerable<object>)
            {
                return JoinValues(value as IEnumerable<object>);
            }
            else
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// valueのコンマ区切りの文字列を取得します
        /// </summary>
        private static string JoinValues(IEnumerable<string> values)
        {
            return string.Join(",", values.ToArray());
        }

        /// <summary>
        /// valueのコンマ区切りの文字列を取得します
        /// </summary>
        private static string JoinValues(IEnumerable<object> values)
        {
            // Each item is flattened recursively. A null item becomes null, which string.Join
            // writes as empty, so {1, null, 2} gives "1,,2".
            return JoinValues(values.Select(x => ToString(x)));
        }
    }
}
