/*
 * Forms the base of every typed reply. The constructor records the request, the API and the status
 * code. When the status is not a success it keeps the body text as ErrorMessage, and it then calls
 * LoadJson so the subclass can parse the body. LoadEntry is the shared parser for the "entry"
 * field, whether that field holds a list or a single object.
 */
using System;
using System.Text;
using System.Net;
using UnityEngine;
using TORVATRA.Unity.Json;

namespace TORVATRA.Unity.Api
{
    /// <summary>
    /// TorvatraResponseの抽象クラス
    /// </summary>
    [Obsolete("use TORVATRA.Unity.RestApiHelper instead.")]
    public abstract class TorvatraResponse
    {
        /// <summary>
        /// Jsonをレスポンス識別クラスに展開します
        /// </summary>
        protected abstract void LoadJson(RawResult response);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TorvatraResponse(ITorvatraRequest sourceRequest, RawResult response)
        {
            Api = sourceRequest.Api;
            SourceRequest = sourceRequest;
            ResponseCode = (HttpStatusCode)response.statusCode;

            // LoadJson runs inside this base constructor, before any subclass constructor body, so
            // it must not rely on state set there.
            if (!IsSuccess)
            {
                ErrorMessage = Encoding.UTF8.GetString(response.body);
            }

            LoadJson(response);
        }

        /// <summary>
        /// Jsonを展開したエンティティを取得します
        /// </summary>
        protected static RestApiResult<T> LoadEntry<T>(RawResult response)
        {
            var responseString = Encoding.UTF8.GetString(response.body);
            var json = JsonMapper.ToObject(responseString);
            // An "entry" array parses as RestApiResult<T>, and a single "entry" object parses as
            // RestApiSimplexResult<T>. A missing, null or scalar entry gives an empty
            // RestApiResult<T>, so callers always get a non-null result.
            var result = json.Keys.Contains("entry") 
                ? json["entry"].IsArray 
                    ? JsonMapper.ToObject<RestApiResult<T>>(responseString)
                    : json["entry"].IsObject 
                        ? JsonMapper.ToObject<RestApiSimplexResult<T>>(responseString) as RestApiResult<T>
                        : new RestApiResult<T>()
                : new RestApiResult<T>();
            
            result.statusCode = response.statusCode;

            return result;
        }

        /// <summary>
        /// TorvatraApiを取得・設定します
        /// </summary>
        public TorvatraApi Api { get; set; }

        /// <summary>
        /// 送信元のITorvatraRequestを取得します
        /// </summary>
        public ITorvatraRequest SourceRequest { get; private set; }

        /// <summary>
        /// レスポンスコードを取得します
        /// </summary>
        public HttpStatusCode ResponseCode { get; private set; }

        /// <summary>
        /// アクセスに成功したかを取得します
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                // Only 200, 201, 202, 203 and 204 count as success. Any other code, including 206
                // or any redirect, leaves IsSuccess false.
                switch (ResponseCode)
                {
                    case HttpStatusCode.OK:
                    case HttpStatusCode.Created:
                    case HttpStatusCode.Accepted:
                    case HttpStatusCode.NonAuthoritativeInformation:
                    case HttpStatusCode.NoContent:
                        return true;
                    default:
                        return false;
                }
            }
        }


        /// <summary>
        /// エラーが存在する場合のメッセージを取得します
        /// </summary>
        public string ErrorMessage { get; private set; }
    }
}
