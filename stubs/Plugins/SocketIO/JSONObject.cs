// Stand-in for the JSONObject class that ships with the Socket.IO plug-in (global namespace): a real JSON tree.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public double n;
    public long i;
    public bool b;
    string numText;

    public JSONObject() { }
    public JSONObject(string json)
    {
        if (string.IsNullOrWhiteSpace(json)) return;
        var opts = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip, MaxDepth = 256 };
        using var doc = JsonDocument.Parse(json, opts);
        Fill(doc.RootElement);
    }
    public JSONObject(bool v) { type = Type.BOOL; b = v; }
    public JSONObject(long v) { SetNumber(v, v.ToString(Inv)); }
    public JSONObject(int v) : this((long)v) { }
    public JSONObject(float v) { SetNumber(v, v.ToString("R", Inv)); }

    public static JSONObject CreateStringObject(string s) => new JSONObject { type = Type.STRING, str = s };

    void SetNumber(double v, string text)
    {
        type = Type.NUMBER;
        n = v;
        i = (long)v;
        numText = text;
    }

    void Fill(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT; list = new List<JSONObject>(); keys = new List<string>();
                foreach (var p in e.EnumerateObject())
                {
                    var c = new JSONObject();
                    c.Fill(p.Value);
                    int at = keys.IndexOf(p.Name);
                    if (at >= 0) list[at] = c;
                    else { keys.Add(p.Name); list.Add(c); }
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY; list = new List<JSONObject>();
                foreach (var x in e.EnumerateArray()) { var c = new JSONObject(); c.Fill(x); list.Add(c); }
                break;
            case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
            case JsonValueKind.Number:
                string raw = e.GetRawText();
                double.TryParse(raw, NumberStyles.Float, Inv, out double d);
                SetNumber(d, raw);
                if (long.TryParse(raw, NumberStyles.Integer, Inv, out long l)) i = l;
                break;
            case JsonValueKind.True: type = Type.BOOL; b = true; break;
            case JsonValueKind.False: type = Type.BOOL; b = false; break;
            default: type = Type.NULL; break;
        }
    }

    public bool IsArray => type == Type.ARRAY;
    public bool IsString => type == Type.STRING;
    public bool IsBool => type == Type.BOOL;
    public int Count => list == null ? 0 : list.Count;

    public JSONObject this[int index] => list != null && index >= 0 && index < list.Count ? list[index] : null;
    // A missing field is null (not a placeholder).
    public JSONObject this[string key] => GetField(key);

    public bool HasField(string name) => type == Type.OBJECT && keys.Contains(name);
    public JSONObject GetField(string name)
    {
        if (type != Type.OBJECT || name == null) return null;
        int at = keys.IndexOf(name);
        return at < 0 ? null : list[at];
    }

    // Text of a field: a string's text, a number or bool as written; the fallback when absent or null.
    public string GetString(string name, string fallback = "")
    {
        var f = GetField(name);
        if (f == null || f.type == Type.NULL) return fallback;
        return f.type == Type.STRING ? f.str : f.ToString();
    }
    public int GetInt(string name, int fallback = 0)
    {
        var f = GetField(name);
        if (f == null) return fallback;
        if (f.type == Type.NUMBER) return (int)f.i;
        if (f.type == Type.STRING && int.TryParse(f.str, NumberStyles.Integer, Inv, out int v)) return v;
        if (f.type == Type.BOOL) return f.b ? 1 : 0;
        return fallback;
    }

    public void AddField(string name, JSONObject obj)
    {
        if (type == Type.NULL) { type = Type.OBJECT; list = new List<JSONObject>(); keys = new List<string>(); }
        // The plug-in's AddField first turns a node that is not an object into one, keeping an
        // array's items. This stub does that only for a NULL node. On an array, string, number or
        // bool it drops the field without any error.
        if (type != Type.OBJECT) return;
        keys.Add(name);
        list.Add(obj ?? new JSONObject());
    }
    public void AddField(string name, string val) => AddField(name, CreateStringObject(val));
    public void AddField(string name, bool val) => AddField(name, new JSONObject(val));
    public void AddField(string name, int val) => AddField(name, new JSONObject(val));
    public void AddField(string name, long val) => AddField(name, new JSONObject(val));
    public void AddField(string name, float val) => AddField(name, new JSONObject(val));

    public override string ToString()
    {
        var sb = new StringBuilder();
        Write(sb);
        return sb.ToString();
    }

    void Write(StringBuilder sb)
    {
        switch (type)
        {
            case Type.STRING: WriteString(sb, str); break;
            case Type.NUMBER: sb.Append(numText ?? n.ToString("R", Inv)); break;
            case Type.BOOL: sb.Append(b ? "true" : "false"); break;
            case Type.OBJECT:
                sb.Append('{');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0) sb.Append(',');
                    WriteString(sb, keys[k]);
                    sb.Append(':');
                    list[k].Write(sb);
                }
                sb.Append('}');
                break;
            case Type.ARRAY:
                sb.Append('[');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0) sb.Append(',');
                    list[k].Write(sb);
                }
                sb.Append(']');
                break;
            default: sb.Append("null"); break;
        }
    }

    static void WriteString(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s ?? "")
        {
            if (c == '"') sb.Append("\\\"");
            else if (c == '\\') sb.Append("\\\\");
            else if (c == '\n') sb.Append("\\n");
            else if (c == '\r') sb.Append("\\r");
            else if (c == '\t') sb.Append("\\t");
            else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
            else sb.Append(c);
        }
        sb.Append('"');
    }
}
