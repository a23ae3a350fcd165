namespace TORVATRA.Unity
{
    /// <summary>
    /// 決済取得APIを呼び出す際のクエリパラメータを構築するビルダークラスです。
    /// </summary>
    public class PaymentQueryParameterBuilder : QueryParameterBuilder
    {
    }
}
