/*
 * Acts as a factory for the typed requests of the older social API. Each method only creates and
 * configures a request bound to this API instance and returns it without sending it; the caller
 * then runs Execute or ExecuteAsync on the result. The constructor stores the current user id
 * under xoauth_requestor_id in AdditionalParameters, and the request base sends that entry as a
 * header. Most requests address the current user as "@me" and the application as "@app", and the
 * writing calls set Method explicitly.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using TORVATRA.Unity.Json;


namespace TORVATRA.Unity.Api
{
    /// <summary>
    /// SNSApiは非推奨APIを含みます
    /// </summary>
    [Obsolete("use TORVATRA.Unity.RestApiHelper instead.")]
    public class TorvatraRequestApi : TorvatraApi
    {
        internal TorvatraRequestApi()
        {
            // The id is read once here, so a later change to Torvatra.Settings.UserId does not
            // reach requests built from this instance.
            AdditionalParameters["xoauth_requestor_id"] = Torvatra.Settings.UserId;
        }

        /// <summary>
        /// リクエストを送信します
        /// </summary>
        /// <param name="pid">ユーザID</param>
        public TorvatraPeopleRequest RequestPerson(string pid)
        {
            // Unlike RequestProfile, this uses the "@friends" selector narrowed by Pid, so it
            // addresses one given user on the friends path.
            return new TorvatraPeopleRequest(this) { Guid = "@me", Selector = "@friends", Pid = pid };
        }

        /// <summary>
        /// リクエストを送信します(プロフィール情報のみ)
        /// </summary>
        public TorvatraPeopleRequest RequestProfile()
        {
            return new TorvatraPeopleRequest(this) { Guid = "@me", Selector = "@self" };
        }

        /// <summary>
        /// リクエストを送信します(友人情報のみ)
        /// </summary>
        public TorvatraPeopleRequest RequestFriends()
        {
            return new TorvatraPeopleRequest(this) { Guid = "@me", Selector = "@friends" };
        }

        /// <summary>
        /// アクティビティ（つぶやき）を送信する
        /// </summary>
        public TorvatraActivityRequest PostActivity(string title, string url, string mobileUrl, string touchUrl)
        {
            // Copies the four strings into a new activity and defers to the overload, so both
            // paths set POST and AppId the same way.
            var activity = new TorvatraActivity();
            activity.Title = title;
            activity.Url = url;
            activity.MobileUrl = mobileUrl;
            activity.TouchUrl = touchUrl;

            return this.PostActivity(activity);
        }

        /// <summary>
        /// アクティビティ（つぶやき）を送信する
        /// </summary>
        public TorvatraActivityRequest PostActivity(TorvatraActivity activity)
        {
            // AppId here comes from Torvatra.Settings, whereas the other requests in this class
            // use the literal "@app".
            return new TorvatraActivityRequest(this)
            {
                Method = "POST",
                Activity = activity,
                AppId = Torvatra.Settings.AppId,
            };
        }

        /// <summary>
        /// メッセージ（お誘い）を送信する
        /// </summary>
        public TorvatraMessageRequest PostMessage(string title, string body, List<string> recipients, List<TorvatraUrl> urls)
        {
            var request = new TorvatraMessageRequest(this) { Method = "POST" };
            var message = new TorvatraMessage();
            message.Body = body;
            message.Title = title;
            message.Recipients = recipients;
            message.Urls = urls;

            
            request.Message = message;
            return request;
        }

        /// <summary>
        /// 決済を行う
        /// </summary>
        /// <param name="payment">決済情報</param>
        public TorvatraPaymentRequest PostPayment(TorvatraPayment payment)
        {
            // The user, selector and application are fixed, so only the payment content varies
            // between calls.
            return new TorvatraPaymentRequest(this)
            {
                Method = "POST",
                Guid = "@me",
                Selector = "@self",
                AppId = "@app",
                Payment = payment
            };
        }

        /// <summary>
        /// 指定したユーザが無視しているユーザのリクエストを送信します。
        /// </summary>
        public TorvatraIgnorelistRequest RequestIgnorelist(int startIndex, int count)
        {
            // This pages through the list using startIndex and count. CheckIgnoredUser below
            // follows the same path but sets Pid instead, to ask about one user.
            return new TorvatraIgnorelistRequest(this)
            {
                Guid = "@me",
                Selector = "@all",
                StartIndex = startIndex,
                Count = count,
                Method = "GET",
            };
        }

        /// <summary>
        /// 指定したユーザが無視しているユーザのリクエストを送信します。
        /// </summary>
        public TorvatraIgnorelistRequest CheckIgnoredUser(string target)
        {
            return new TorvatraIgnorelistRequest(this)
            {
                Guid = "@me",
                Selector = "@all",
                Pid = target,
                Method = "GET",
            };
        }

        /// <summary>
        /// 任意データ情報検索API
        /// </summary>
        public TorvatraInspectionRequest RequestUserText(string userTextId)
        {
            // The four user-text methods differ only in Method and fields. GET reads by TextId,
            // PUT replaces Text at TextId, POST creates from Text with no id, and DELETE removes
            // by TextId.
            return new TorvatraInspectionRequest(this)
            {
                Method = "GET",
                TextId = userTextId,
                AppId = "@app",
            };
        }

        /// <summary>
        /// 任意データ情報更新API
        /// </summary>
        public TorvatraInspectionRequest UpdateUserText(string userTextId, string data)
        {
            return new TorvatraInspectionRequest(this)
            {
                Method = "PUT",
                AppId = "@app",
                Text = data,
                TextId = userTextId,
            };
        }

        /// <summary>
        /// 任意データ情報登録API
        /// </summary>
        public TorvatraInspectionRequest PostUserText(string data)
        {
            return new TorvatraInspectionRequest(this)
            {
                Method = "POST",
                AppId = "@app",
                Text = data,
            };
        }

        /// <summary>
        /// 任意データ情報削除API
        /// </summary>
        public TorvatraInspectionRequest DeleteUserText(string userTextId)
        {
            return new TorvatraInspectionRequest(this)
            {
                Method = "DELETE",
                TextId = userTextId,
                AppId="@app",
            };
        }

        #region「非推奨」
        /// <summary>
        /// サムネイル情報のリクエストを送信します。
        /// </summary>
        /// <param name="pid">ユーザID</param>
        /// <param name="size">サイズ</param>
        /// <param name="isAdjustVga">PC版画像の回転調整の有無</param>
        public TorvatraThumbnailRequest RequestThumbnail(string pid, ThumbnailSize size, bool isAdjustVga)
        {
            // Pid starts as an empty list in the request constructor, so this adds exactly one id.
            // Setting AppId repeats the value the constructor already assigns.
            var request = new TorvatraThumbnailRequest(this) { AppId = "@app" };

            request.Pid.Add(pid);
            request.Size = size;
            request.IsAdjustVga = isAdjustVga;

            return request;
        }

        /// <summary>
        /// 指定したユーザが無視しているユーザのリクエストを送信します。
        /// </summary>
        public TorvatraIgnorelistRequest RequestIgnorelist(string pid, int startIndex, int count)
        {
            // This deprecated form takes the user as an explicit Guid instead of "@me".
            return new TorvatraIgnorelistRequest(this) { Method = "GET", Guid = pid, Selector = "@all", StartIndex = startIndex, Count = count };
        }
        #endregion

        ///<summary>
        /// 招待文を作成するウィンドウを表示する
        ///</summary>
        ///<param name="callBackUrl">postCallbackの内容が送られるURL。</param>
        public TorvatraMakeRequest PostMakeRequest(string callBackUrl, Dictionary<string, string> postData)
        {
            return new TorvatraMakeRequest(this)
            {
                Method = "POST",
                CallbackUrl = callBackUrl,
                PostData = postData,
            };
        }
    }
}
