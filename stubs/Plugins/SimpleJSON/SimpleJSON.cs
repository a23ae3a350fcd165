// Stand-in for the SimpleJSON plug-in (old JSONClass/JSONData style): a real JSON tree, parser and writer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => JSONNode.Parse(aJSON);
    }

    public abstract class JSONNode : IEnumerable
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public virtual JSONNode this[int aIndex] { get => null; set { } }
        public virtual JSONNode this[string aKey] { get => new JSONLazyCreator(this, aKey); set { } }
        public virtual string Value { get => ""; set { } }
        public virtual int Count => 0;

        public virtual void Add(string aKey, JSONNode aItem) { }
        public virtual void Add(JSONNode aItem) => Add("", aItem);
        public virtual JSONNode Remove(string aKey) => null;
        public virtual JSONNode Remove(int aIndex) => null;
        public virtual JSONNode Remove(JSONNode aNode) => aNode;

        public virtual IEnumerable<JSONNode> Childs { get { yield break; } }
        public virtual IEnumerable<string> Keys { get { yield break; } }
        public virtual bool HasKey(string aKey) => false;
        public IEnumerable<JSONNode> GetNodes() => Childs;

        // Key/child pairs of an object (empty for anything else).
        public virtual Dictionary<string, JSONNode> JSONDict => new Dictionary<string, JSONNode>();

        public virtual JSONArray AsArray => this as JSONArray;
        public virtual JSONClass AsObject => this as JSONClass;

        public virtual int AsInt
        {
            get
            {
                // When the text is not a whole number, this stub parses it as a double and
                // truncates, so "2.7" gives 2, whereas the plug-in's AsInt tries only int.TryParse
                // and gives 0 for such text.
                if (int.TryParse(Value, NumberStyles.Integer, Inv, out int v)) return v;
                return double.TryParse(Value, NumberStyles.Float, Inv, out double d) ? (int)d : 0;
            }
            set => Value = value.ToString(Inv);
        }
        public virtual long AsLong
        {
            get
            {
                if (long.TryParse(Value, NumberStyles.Integer, Inv, out long v)) return v;
                return double.TryParse(Value, NumberStyles.Float, Inv, out double d) ? (long)d : 0;
            }
            set => Value = value.ToString(Inv);
        }
        public virtual float AsFloat
        {
            get => float.TryParse(Value, NumberStyles.Float, Inv, out float v) ? v : 0f;
            set => Value = value.ToString(Inv);
        }
        public virtual double AsDouble
        {
            get => double.TryParse(Value, NumberStyles.Float, Inv, out double v) ? v : 0.0;
            set => Value = value.ToString(Inv);
        }
        // "true"/"false" in any case; a number is true when not 0; other text is true when not empty.
        public virtual bool AsBool
        {
            get
            {
                string s = Value;
                if (bool.TryParse(s, out bool v)) return v;
                // The plug-in's AsBool treats any non-empty text that is not "true" or "false" as
                // true; this stub reads a number by its value instead, so "0" gives false here but
                // true in the plug-in, and the text "null" also gives false here.
                if (double.TryParse(s, NumberStyles.Float, Inv, out double d)) return d != 0;
                return !string.IsNullOrEmpty(s) && s != "null";
            }
            set => Value = value ? "true" : "false";
        }

        public IEnumerator GetEnumerator() => Childs.GetEnumerator();

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }
        internal abstract void Write(StringBuilder sb);

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s ?? "")
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        public static implicit operator JSONNode(string s) => s == null ? null : new JSONData(s);
        public static implicit operator string(JSONNode d) => d == null ? null : d.Value;

        // A missing key (lazy node) and a JSON null compare equal to null, as the plug-in does.
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = a is null || a is JSONLazyCreator || (a is JSONData da && da.IsNull);
            bool bNull = b is null || b is JSONLazyCreator || (b is JSONData db && db.IsNull);
            return aNull && bNull;
        }
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => base.GetHashCode();

        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            var opts = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip, MaxDepth = 256 };
            using var doc = JsonDocument.Parse(aJSON, opts);
            return From(doc.RootElement);
        }

        static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var o = new JSONClass();
                    foreach (var p in e.EnumerateObject()) o[p.Name] = From(p.Value);
                    return o;
                case JsonValueKind.Array:
                    var a = new JSONArray();
                    foreach (var x in e.EnumerateArray()) a.Add(From(x));
                    return a;
                case JsonValueKind.String: return new JSONData(e.GetString());
                case JsonValueKind.Number: return new JSONData(e.GetRawText(), JSONData.Kind.Number);
                case JsonValueKind.True: return new JSONData(true);
                case JsonValueKind.False: return new JSONData(false);
                default: return new JSONData("null", JSONData.Kind.Null);
            }
        }

        /// <summary>
        /// This stub writes the tree as JSON text in UTF-8 without a byte order mark and creates
        /// the folder first, whereas the plug-in's SaveToFile writes its own binary format, so
        /// files written here cannot be read by the plug-in's loader.
        /// </summary>
        public void SaveToFile(string aFileName)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(aFileName));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(aFileName, ToString(), new UTF8Encoding(false));
        }

        /// <summary>
        /// This reads the file as JSON text, matching SaveToFile here; the plug-in's LoadFromFile
        /// expects its binary format instead.
        /// </summary>
        public static JSONNode LoadFromFile(string aFileName) => Parse(File.ReadAllText(aFileName, Encoding.UTF8));
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get => aIndex < 0 || aIndex >= list.Count ? new JSONLazyCreator(this) : list[aIndex];
            set
            {
                if (value is null) value = new JSONData("null", JSONData.Kind.Null);
                if (aIndex < 0 || aIndex >= list.Count) list.Add(value);
                else list[aIndex] = value;
            }
        }
        public override JSONNode this[string aKey]
        {
            get => new JSONLazyCreator(this);
            set => Add(value);
        }
        public override int Count => list.Count;
        public override void Add(string aKey, JSONNode aItem) => list.Add(aItem ?? new JSONData("null", JSONData.Kind.Null));
        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= list.Count) return null;
            var n = list[aIndex];
            list.RemoveAt(aIndex);
            return n;
        }
        public override JSONNode Remove(JSONNode aNode)
        {
            list.Remove(aNode);
            return aNode;
        }
        public override IEnumerable<JSONNode> Childs => list.ToList();
        public new IEnumerator<JSONNode> GetEnumerator() => Childs.GetEnumerator();
        IEnumerator<JSONNode> IEnumerable<JSONNode>.GetEnumerator() => GetEnumerator();
        public List<int> AsInt() => list.Select(n => n.AsInt).ToList();

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0) sb.Append(',');
                list[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        readonly OrderedDictionary<string, JSONNode> dict = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get => aKey != null && dict.TryGetValue(aKey, out var n) ? n : new JSONLazyCreator(this, aKey);
            set => Add(aKey, value);
        }
        public override JSONNode this[int aIndex]
        {
            get => aIndex < 0 || aIndex >= dict.Count ? null : dict.GetAt(aIndex).Value;
            set
            {
                if (aIndex < 0 || aIndex >= dict.Count) return;
                dict.SetAt(aIndex, value);
            }
        }
        public override int Count => dict.Count;
        public override void Add(string aKey, JSONNode aItem)
        {
            if (aItem is null) aItem = new JSONData("null", JSONData.Kind.Null);
            if (string.IsNullOrEmpty(aKey)) aKey = Guid.NewGuid().ToString();
            dict[aKey] = aItem;
        }
        public override JSONNode Remove(string aKey)
        {
            if (aKey == null || !dict.TryGetValue(aKey, out var n)) return null;
            dict.Remove(aKey);
            return n;
        }
        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= dict.Count) return null;
            var n = dict.GetAt(aIndex).Value;
            dict.RemoveAt(aIndex);
            return n;
        }
        public override JSONNode Remove(JSONNode aNode)
        {
            foreach (var kv in dict)
                if (ReferenceEquals(kv.Value, aNode)) { dict.Remove(kv.Key); break; }
            return aNode;
        }
        public override bool HasKey(string aKey) => aKey != null && dict.ContainsKey(aKey);
        public override IEnumerable<JSONNode> Childs => dict.Values.ToList();
        public override IEnumerable<string> Keys => dict.Keys.ToList();
        public override Dictionary<string, JSONNode> JSONDict => new Dictionary<string, JSONNode>(dict);
        public new IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() => dict.ToList().GetEnumerator();
        IEnumerator<KeyValuePair<string, JSONNode>> IEnumerable<KeyValuePair<string, JSONNode>>.GetEnumerator() => GetEnumerator();

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (var kv in dict)
            {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, kv.Key);
                sb.Append(':');
                kv.Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    // A leaf: text, number, bool or null. Keeps its kind so that it is written back as it was read.
    public class JSONData : JSONNode
    {
        internal enum Kind { String, Number, Bool, Null }
        string data;
        Kind kind;

        public JSONData(string aData) { data = aData; kind = Kind.String; }
        public JSONData(float aData) { AsFloat = aData; }
        public JSONData(double aData) { AsDouble = aData; }
        public JSONData(bool aData) { AsBool = aData; }
        public JSONData(int aData) { AsInt = aData; }
        public JSONData(long aData) { AsLong = aData; }
        internal JSONData(string aData, Kind k) { data = aData; kind = k; }

        internal bool IsNull => kind == Kind.Null;

        public override string Value { get => data; set { data = value; kind = Kind.String; } }
        public override int AsInt { set { data = value.ToString(CultureInfo.InvariantCulture); kind = Kind.Number; } }
        public override long AsLong { set { data = value.ToString(CultureInfo.InvariantCulture); kind = Kind.Number; } }
        public override float AsFloat { set { data = value.ToString("R", CultureInfo.InvariantCulture); kind = Kind.Number; } }
        public override double AsDouble { set { data = value.ToString("R", CultureInfo.InvariantCulture); kind = Kind.Number; } }
        public override bool AsBool { set { data = value ? "true" : "false"; kind = Kind.Bool; } }

        /// <summary>
        /// This stub writes numbers, bools and null bare, as they were read or set. The old
        /// plug-in's JSONData writes every value as a quoted string, so a number 5 comes out as "5"
        /// there but as 5 here.
        /// </summary>
        internal override void Write(StringBuilder sb)
        {
            if (kind == Kind.String) WriteString(sb, data);
            else sb.Append(data);
        }
    }

    // What indexing a missing key gives: equals null, reads as "" / 0, and becomes real once written to.
    internal class JSONLazyCreator : JSONNode
    {
        JSONNode node;
        readonly string key;

        public JSONLazyCreator(JSONNode aNode) { node = aNode; key = null; }
        public JSONLazyCreator(JSONNode aNode, string aKey) { node = aNode; key = aKey; }

        T Set<T>(T aVal) where T : JSONNode
        {
            if (node != null)
            {
                if (key == null) node.Add(aVal);
                else node[key] = aVal;
                node = null;
            }
            return aVal;
        }

        public override JSONNode this[int aIndex]
        {
            get => new JSONLazyCreator(this);
            set { var a = Set(new JSONArray()); a.Add(value); }
        }
        public override JSONNode this[string aKey]
        {
            get => new JSONLazyCreator(this, aKey);
            set { var o = Set(new JSONClass()); o.Add(aKey, value); }
        }
        public override void Add(JSONNode aItem) { var a = Set(new JSONArray()); a.Add(aItem); }
        public override void Add(string aKey, JSONNode aItem) { var o = Set(new JSONClass()); o.Add(aKey, aItem); }
        public override string Value { get => ""; set => Set(new JSONData(value)); }
        public override JSONArray AsArray => Set(new JSONArray());
        public override JSONClass AsObject => Set(new JSONClass());
        public override int AsInt { get => 0; set => Set(new JSONData(value)); }
        public override long AsLong { get => 0; set => Set(new JSONData(value)); }
        public override float AsFloat { get => 0f; set => Set(new JSONData(value)); }
        public override double AsDouble { get => 0.0; set => Set(new JSONData(value)); }
        public override bool AsBool { get => false; set => Set(new JSONData(value)); }

        internal override void Write(StringBuilder sb) => sb.Append("null");
        public override string ToString() => "";
    }
}
