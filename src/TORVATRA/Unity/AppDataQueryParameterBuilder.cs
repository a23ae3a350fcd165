using System.Collections.Generic;

namespace TORVATRA.Unity
{
	/// <summary>
	/// アプリ向けのAPIを呼び出す際のクエリパラメータを構築するビルダークラスです。
	/// Builderクラスは、本クラスのインスタンスを直接生成せず、
	/// HttpMethod クラスにある GET 等のメソッドで用いてください。
	/// 以下は象限取得APIの利用例です。
	/// <code>
	/// TorvatraRequest request = new TorvatraRequest();
	/// AppDataQueryParameterBuilder query = HttpMethod.GET;
	/// // 取得必須フィールドを Objective8MonastryId に設定します
	/// AppDataQueryParameterBuilder.fields = new List&lt;string&gt;();
	/// AppDataQueryParameterBuilder.fields.Add("Objective8MonastryId");
	/// // APIリクエストを構築し、OpenIDで認可された状態であれば、
	/// // OpenIDの認可状態を利用し[RegisteredObject]クエリ2つ目の象限取得APIを呼び出します
	/// ApiRequest request = ApiRequest.Build("/social/1.5/appdata/@me/[RegisteredObject]/2", query);
	/// </code>
	/// </summary>
	public class AppDataQueryParameterBuilder : QueryParameterBuilder
	{
		/// <summary>
		/// JSON形式で出力される項目
		/// </summary>
		public new List<string> fields
		{
			// This forwards to the base member. Only fields is surfaced here, while the people
			// builder also surfaces count and startIndex.
			get { return base.fields; }
			set { base.fields = value; }
		}
	}
}
