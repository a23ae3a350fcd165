/*
 * Re-exposes the inherited count and startIndex through new properties that read and write the
 * base members directly, so both views share one stored value.
 */
namespace TORVATRA.Unity
{
    /// <summary>
    /// ignorelist情報取得APIを呼び出す際のクエリパラメータを構築するビルダークラスです。
    /// </summary>
    public class IgnorelistQueryParameterBuilder : QueryParameterBuilder
    {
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
    }
}
