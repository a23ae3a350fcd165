namespace TORVATRA.Unity
{
    /// <summary>
    /// 要注意ユーザ判定APIを呼び出す際のクエリパラメータを構築するビルダークラスです。
    /// </summary>
    public class InspectionQueryParameterBuilder : QueryParameterBuilder
    {
    }
}
