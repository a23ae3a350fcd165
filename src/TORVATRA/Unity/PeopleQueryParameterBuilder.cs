using System.Collections.Generic;
using TORVATRA.Unity.Api;

namespace TORVATRA.Unity
{
	/// <summary>
	/// 人向けのAPIを呼び出す際のクエリパラメータを構築するビルダークラスです。
	/// Builderクラスは、本クラスのインスタンスを直接生成せず、
	/// HttpMethod クラスにある GET 等のメソッドで用いてください。
	/// 以下はユーザー情報取得APIの利用例です。
	/// <code>
	/// TorvatraRequest request = new TorvatraRequest();
	/// PeopleQueryParameterBuilder query = HttpMethod.GET;
	/// // 取得必須フィールドを absThumbnailUrl に設定します
	/// PeopleQueryParameterBuilder.fields = new List&lt;string&gt;();
	/// PeopleQueryParameterBuilder.fields.Add("absThumbnailUrl");
	/// // APIリクエストを構築し、OpenIDで認可された状態であれば、
	/// // OpenIDの認可状態を利用しユーザー情報取得APIを呼び出します
	/// ApiRequest request = ApiRequest.Build("/social/1.5/people/@me/@self", query);
	/// </code>
	/// </summary>
	public class PeopleQueryParameterBuilder : QueryParameterBuilder
	{
		/// <summary>
		/// JSON形式で出力される項目
		/// </summary>
		public new List<string> fields
		{
			// This forwards to the base member and keeps no storage of its own.
			get { return base.fields; }
			set { base.fields = value; }
		}
		/// <summary>
		/// 取得件数
		/// </summary>
		public new int? count
		{
			get { return base.count; }
			set { base.count = value; }
		}
		/// <summary>
		/// 取得開始インデックス    
		/// </summary>
		public new int? startIndex
		{
			get { return base.startIndex; }
			set { base.startIndex = value; }
		}
		/// <summary>
		/// アプリ所持フラグ (<strong>主にグローバル対応社会API用</strong>) 
		/// </summary>
		public bool? hasApp
		{
			get
			{
				// This reads null unless filterBy is "hasApp". Example: setting false stores
				// filterBy "hasApp", filterOp "equals" and filterValue "false", which reads back
				// as false.
				return filterBy == "hasApp" ? (bool?)(filterValue == "true") : null;
			}
			set
			{
				if (value.HasValue)
				{
					filterBy = "hasApp";
					filterOp = "equals";
					filterValue = value.Value ? "true" : "false";
				}
				else
				{
					// Clearing resets all three filter fields, even if they were set for a
					// different filter.
					filterBy = null;
					filterOp = null;
					filterValue = null;
				}
			}
		}
	}
}
