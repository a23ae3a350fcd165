// Stand-in for NGUI's helpers (NGUITools, NGUIMath, RealTime) and localisation (Localization, UILocalize): hierarchy helpers and maths for real, strings from a CSV when one is loaded.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public static class NGUITools
{
    internal static Vector2 screenSize => new Vector2(Screen.width, Screen.height);

    public static GameObject AddChild(GameObject parent)
    {
        var go = new GameObject();
        if (parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = AddChild(parent);
        string name = typeof(T).Name;
        go.name = name.StartsWith("UI") ? name.Substring(2) : name;
        return go.AddComponent<T>();
    }

    public static T AddMissingComponent<T>(this GameObject go) where T : Component
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        return comp;
    }

    static int CalculateNextDepth(GameObject go)
    {
        int depth = -1;
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>()) depth = Mathf.Max(depth, w.depth);
        return depth + 1;
    }

    public static T AddWidget<T>(GameObject go, int depth = int.MaxValue) where T : UIWidget
    {
        if (depth == int.MaxValue) depth = CalculateNextDepth(go);
        T widget = AddChild<T>(go);
        widget.width = 100;
        widget.height = 100;
        widget.depth = depth;
        return widget;
    }

    public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName, int depth = int.MaxValue)
    {
        UISprite sprite = AddWidget<UISprite>(go, depth);
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        return sprite;
    }

    public static T FindInParents<T>(GameObject go) where T : Component => go == null ? null : FindInParents<T>(go.transform);

    // An ancestor's component is found before a placeholder's GetComponent makes one on trans; but a grid or table
    // (an optional layout its callers test for null) is not made, or it would lay out the children it never held.
    public static T FindInParents<T>(Transform trans) where T : Component
    {
        for (Transform t = trans; t != null; t = t.parent)
        {
            T[] comps = t.GetComponents<T>();
            if (comps.Length > 0) return comps[0];
        }
        return trans == null || typeof(T) == typeof(UIGrid) || typeof(T) == typeof(UITable) ? null : trans.GetComponent<T>();
    }

    internal static bool GetActive(Behaviour mb) => mb != null && mb.enabled && mb.gameObject.activeInHierarchy;

    // As NGUI: activating an object whose children are all inactive activates them too (the old nested scheme).
    public static void SetActive(GameObject go, bool state, bool compatibilityMode = true)
    {
        if (go == null) return;
        if (state) Activate(go.transform, compatibilityMode);
        else go.SetActive(false);
    }

    static void Activate(Transform t, bool compatibilityMode)
    {
        t.gameObject.SetActive(true);
        if (!compatibilityMode) return;
        for (int i = 0; i < t.childCount; ++i)
            if (t.GetChild(i).gameObject.activeSelf) return;
        for (int i = 0; i < t.childCount; ++i) Activate(t.GetChild(i), true);
    }

    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; ++i) SetLayer(t.GetChild(i).gameObject, layer);
    }

    // Widgets here cache no panel, so there is nothing to refresh.
    public static void MarkParentAsChanged(GameObject go) { }

    public static void SetDirty(Object obj) { }

    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        if (obj is Transform tr) obj = tr.gameObject;
        if (obj is GameObject go) go.transform.parent = null;
        Object.Destroy(obj);
    }
}

public class RealTime : MonoBehaviour
{
    public static float time => Time.unscaledTime;
}

internal static class NGUIMath
{
    public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
    {
        Vector2 v = Vector2.zero;
        if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
        else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
        if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
        else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
        return v;
    }

    public static float SpringLerp(float strength, float deltaTime)
    {
        if (deltaTime > 1f) deltaTime = 1f;
        int ms = Mathf.RoundToInt(deltaTime * 1000f);
        deltaTime = 0.001f * strength;
        float cumulative = 0f;
        for (int i = 0; i < ms; ++i) cumulative = Mathf.Lerp(cumulative, 1f, deltaTime);
        return cumulative;
    }

    public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime) =>
        Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));

    public static Bounds CalculateRelativeWidgetBounds(Transform trans) => CalculateRelativeWidgetBounds(trans, trans, false);

    // The box around every active widget under content (a clipped child panel counts as its clip
    // rectangle), in relativeTo's local space.
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive = false)
    {
        if (content != null && relativeTo != null)
        {
            bool isSet = false;
            Vector3 vMin = Vector3.zero, vMax = Vector3.zero;
            Collect(relativeTo, content, considerInactive, true, ref vMin, ref vMax, ref isSet);
            if (isSet)
            {
                var b = new Bounds(vMin, Vector3.zero);
                b.Encapsulate(vMax);
                return b;
            }
        }
        return new Bounds(Vector3.zero, Vector3.zero);
    }

    static void Collect(Transform relativeTo, Transform content, bool considerInactive, bool isRoot, ref Vector3 vMin, ref Vector3 vMax, ref bool isSet)
    {
        if (content == null) return;
        if (!considerInactive && !content.gameObject.activeInHierarchy) return;
        UIPanel p = isRoot ? null : content.GetComponent<UIPanel>();
        if (p != null && !p.enabled) return;
        if (p != null && p.clipping != UIDrawCall.Clipping.None)
        {
            Vector4 cr = p.finalClipRegion;
            Add(relativeTo, content, cr.x - cr.z * 0.5f, cr.y - cr.w * 0.5f, cr.x + cr.z * 0.5f, cr.y + cr.w * 0.5f, ref vMin, ref vMax, ref isSet);
            return;
        }
        UIWidget w = content.GetComponent<UIWidget>();
        if (w != null && w.enabled)
        {
            Vector2 po = w.pivotOffset;
            float x0 = -po.x * w.width, y0 = -po.y * w.height;
            Add(relativeTo, content, x0, y0, x0 + w.width, y0 + w.height, ref vMin, ref vMax, ref isSet);
        }
        for (int i = 0; i < content.childCount; ++i)
            Collect(relativeTo, content.GetChild(i), considerInactive, false, ref vMin, ref vMax, ref isSet);
    }

    static void Add(Transform relativeTo, Transform t, float x0, float y0, float x1, float y1, ref Vector3 vMin, ref Vector3 vMax, ref bool isSet)
    {
        Vector3[] corners = { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
        foreach (Vector3 c in corners)
        {
            Vector3 v = relativeTo.InverseTransformPoint(t.TransformPoint(c));
            if (isSet)
            {
                vMax = Vector3.Max(v, vMax);
                vMin = Vector3.Min(v, vMin);
            }
            else
            {
                isSet = true;
                vMax = v;
                vMin = v;
            }
        }
    }
}

public static class Localization
{
    static Dictionary<string, string[]> mDictionary;
    static string[] mLanguages = new string[0];
    static int mLanguageIndex;
    static bool mTriedLoad;

    // key -> one value per language; filled from a "Localization" CSV text asset when one exists.
    static Dictionary<string, string[]> dictionary
    {
        get { if (!mTriedLoad) LoadDefault(); return mDictionary; }
    }

    static void LoadDefault()
    {
        mTriedLoad = true;
        TextAsset asset = Resources.Load<TextAsset>("Localization");
        if (asset != null && !string.IsNullOrEmpty(asset.text)) LoadCSV(asset.text);
    }

    // First row: "KEY,Language1,Language2..."; each later row: key then one value per language. The
    // language is PlayerPrefs' "Language" when it names a column, else the first.
    static void LoadCSV(string csv)
    {
        mTriedLoad = true;
        List<List<string>> rows = ParseCSV(csv);
        if (rows.Count == 0 || rows[0].Count < 2) return;
        mLanguages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
        mDictionary = new Dictionary<string, string[]>();
        for (int r = 1; r < rows.Count; ++r)
        {
            List<string> row = rows[r];
            if (row.Count < 2 || string.IsNullOrEmpty(row[0])) continue;
            var values = new string[mLanguages.Length];
            for (int i = 0; i < values.Length; ++i) values[i] = i + 1 < row.Count ? row[i + 1] : "";
            mDictionary[row[0]] = values;
        }
        int saved = Array.IndexOf(mLanguages, PlayerPrefs.GetString("Language", ""));
        // The language is chosen once, at load, in this stub; NGUI's Localization.language setter
        // can switch it later and tell the scene to re-localize.
        mLanguageIndex = saved >= 0 ? saved : 0;
    }

    static List<List<string>> ParseCSV(string text)
    {
        var rows = new List<List<string>>();
        var row = new List<string>();
        var cell = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; ++i)
        {
            char c = text[i];
            if (quoted)
            {
                if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); ++i; }
                else if (c == '"') quoted = false;
                else cell.Append(c);
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
            else if (c == '\n' || c == '\r')
            {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') ++i;
                row.Add(cell.ToString()); cell.Clear();
                rows.Add(row); row = new List<string>();
            }
            else cell.Append(c);
        }
        if (cell.Length > 0 || row.Count > 0) { row.Add(cell.ToString()); rows.Add(row); }
        return rows;
    }

    public static bool Exists(string key)
    {
        Dictionary<string, string[]> dict = dictionary;
        return key != null && dict != null && dict.ContainsKey(key);
    }

    public static string Get(string key)
    {
        if (string.IsNullOrEmpty(key)) return null;
        Dictionary<string, string[]> dict = dictionary;
        if (dict != null && dict.TryGetValue(key, out string[] vals) && mLanguageIndex < vals.Length && !string.IsNullOrEmpty(vals[mLanguageIndex]))
            return vals[mLanguageIndex];
        return key;
    }

    public static string Format(string key, params object[] parameters)
    {
        string fmt = Get(key);
        try { return string.Format(fmt, parameters); }
        catch (FormatException) { Debug.LogError("string.Format(1): " + fmt); return fmt; }
    }
}

// NGUI's UILocalize as this game has it: the key, plus format arguments set through UILocalize.Set.
public class UILocalize : MonoBehaviour
{
    public string key;
    object[] args;

    bool mStarted;

    string value
    {
        set
        {
            if (string.IsNullOrEmpty(value)) return;
            // Only a UILabel gets the text in this stub; NGUI's UILocalize also sets a UISprite's
            // spriteName from the value.
            UILabel lbl = GetComponent<UILabel>();
            if (lbl != null) lbl.text = value;
        }
    }

    void OnEnable() { if (mStarted) OnLocalize(); }

    void Start()
    {
        mStarted = true;
        OnLocalize();
    }

    void OnLocalize()
    {
        string text = GetLocalize();
        if (!string.IsNullOrEmpty(text)) value = text;
    }

    // With no key set, the label's own text is the key (as NGUI does); no key at all gives "".
    public string GetLocalize()
    {
        if (string.IsNullOrEmpty(key))
        {
            UILabel lbl = GetComponent<UILabel>();
            if (lbl != null) key = lbl.text;
        }
        if (string.IsNullOrEmpty(key)) return "";
        return args != null && args.Length > 0 ? Localization.Format(key, args) : Localization.Get(key);
    }

    public static void Set(UILabel label, string key, params object[] args)
    {
        if (label == null) return;
        UILocalize loc = label.GetComponent<UILocalize>();
        if (loc != null) { loc.key = key; loc.args = args; }
        label.text = args != null && args.Length > 0 ? Localization.Format(key, args) : Localization.Get(key);
    }
}
