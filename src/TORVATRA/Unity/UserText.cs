using System;

namespace TORVATRA.Unity
{
    /// <summary>
    /// テキストオブジェクト.
    /// </summary>
    public class UserText
    {
        /// <summary>
        /// テキストID.
        /// </summary>
        public string textId;

        /// <summary>
        /// アプリケーションID.
        /// </summary>
        public string appId;

        /// <summary>
        /// 投稿者ユーザID.
        /// </summary>
        public string authorId;

        /// <summary>
        /// オーナーユーザID.
        /// </summary>
        public string ownerId;

        /// <summary>
        /// テキストデータ.
        /// </summary>
        public string data;

        /// <summary>
        /// 管理ステータス (0: 非表示, 1:表示).
        /// </summary>
        public int? status;

        /// <summary>
        /// 投稿日時.
        /// </summary>
        public DateTime? ctime;

        /// <summary>
        /// 更新日時.
        /// </summary>
        public DateTime? mtime;
    }
}
