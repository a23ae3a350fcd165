/*
 * Answers the distribution channel and the product image paths from one JSON object fetched
 * through the given loader; the Setting property loads and caches it, and every getter reads
 * through it.
 */
using SimpleJSON;

namespace Selvotro
{
    /// <summary>
    /// Reads "setting.json" from the streaming assets once, on first use:
    /// { "channel": "...", "gemImg": { "&lt;item id&gt;": "path" }, "monthCardImg": { "&lt;item id&gt;": "path" } }.
    /// Without the file (or an entry) the answers are empty strings.
    /// </summary>
    public class RENVIBEXStreamingSettingProvider : RENVIBEXStreamingSettingProviderAbstract
    {
        public const string FileName = "setting.json";

        StreamingLoaderAbstract loader;
        JSONNode setting;

        public RENVIBEXStreamingSettingProvider(StreamingLoaderAbstract _loader)
        {
            loader = _loader;
        }

        JSONNode Setting
        {
            get
            {
                // setting stays null until the first read; when the file is missing or empty, or
                // parsing gives null, an empty object is cached instead, so the file is read at
                // most once and later lookups simply find no keys.
                if (setting == null)
                {
                    string text = loader != null ? loader.LoadText(FileName) : null;
                    setting = string.IsNullOrEmpty(text) ? null : JSON.Parse(text);
                    if (setting == null)
                    {
                        setting = JSON.Parse("{}");
                    }
                }
                return setting;
            }
        }

        public override string GetChannel()
        {
            var node = Setting["channel"];
            return node == null ? "" : node.Value;
        }

        public override string GetGemImgPath(string itemId)
        {
            return ImgPath("gemImg", itemId);
        }

        public override string GetMonthCardImgPath(string itemId)
        {
            return ImgPath("monthCardImg", itemId);
        }

        string ImgPath(string key, string itemId)
        {
            var node = Setting[key];
            // Both the section and the item id must be present; e.g. a gemImg object without the
            // asked id gives an empty string, not null.
            if (node == null || node[itemId] == null)
            {
                return "";
            }
            return node[itemId].Value;
        }
    }
}
