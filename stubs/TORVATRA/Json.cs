// Stand-in for the TORVATRA platform SDK's bundled JSON mapper (TORVATRA.Unity.Json), handed on to Newtonsoft.Json.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TORVATRA.Unity.Json
{
    public static class JsonMapper
    {
        public static JsonData ToObject(string json) => JsonData.Wrap(JToken.Parse(json));
        public static T ToObject<T>(string json) => JsonConvert.DeserializeObject<T>(json);
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
    }

    // A parsed JSON value; a missing key or a JSON null reads as null (as the SDK's callers test).
    public class JsonData : IEnumerable
    {
        readonly JToken token;
        JsonData(JToken token) { this.token = token; }

        internal static JsonData Wrap(JToken t) => t == null || t.Type == JTokenType.Null ? null : new JsonData(t);

        public JsonData this[string key] => token is JObject o && o.TryGetValue(key, out var v) ? Wrap(v) : null;
        public JsonData this[int index] => Wrap(token[index]);
        public ICollection<string> Keys => token is JObject o ? o.Properties().Select(p => p.Name).ToList() : new List<string>();
        public int Count => token is JContainer c ? c.Count : 0;

        public bool IsString => token.Type == JTokenType.String;
        public bool IsInt => token.Type == JTokenType.Integer;
        public bool IsDouble => token.Type == JTokenType.Float;
        public bool IsBoolean => token.Type == JTokenType.Boolean;
        public bool IsObject => token.Type == JTokenType.Object;
        public bool IsArray => token.Type == JTokenType.Array;

        public static explicit operator string(JsonData d) => d == null ? null : (string)d.token;
        public static explicit operator int(JsonData d) => (int)d.token;
        public static explicit operator long(JsonData d) => (long)d.token;
        public static explicit operator double(JsonData d) => (double)d.token;
        public static explicit operator bool(JsonData d) => (bool)d.token;

        public IEnumerator GetEnumerator()
        {
            var items = token is JObject o ? o.Properties().Select(p => p.Value) : token.Children();
            return items.Select(Wrap).GetEnumerator();
        }

        public string ToJson() => token.ToString(Formatting.None);
        public override string ToString() => IsString ? (string)token : ToJson();
    }
}
