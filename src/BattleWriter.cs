/*
 * Builds JSON objects for battle data. Subclasses fill the shared root through the indexer. Write
 * returns that root itself, not a copy. The static GetJSON helpers turn lists of writers, strings,
 * ints or floats into JSON arrays.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using SimpleJSON;

public abstract class BattleWriter
{
    protected JSONNode root;
    public JSONNode this[string index] {
        get {
            return root[index];
        }
        // Null values and empty arrays or objects are dropped, so assigning an empty JSONArray
        // leaves the key absent instead of writing an empty list.
        set {
            if (value != null)
            {
                if (value is JSONData || value.Count > 0)
                {
                    root[index] = value;
                }
            }
        }
    }

    public BattleWriter()
    {
        // Reset is virtual, so a subclass override runs here before the subclass constructor body.
        this.Reset();
    }

    // Clear previous settings
    public virtual void Reset()
    {
        this.root = JSONNode.Parse("{}");
    }

    public virtual JSONNode Write()
    {
        return this.root;
    }

    public static JSONArray GetJSON<T>(IEnumerable<T> list) where T : BattleWriter
    {
        var arr = new JSONArray();
        foreach (var e in list)
        {
            arr.Add(e.Write());
        }
        return arr;
    }

    public static JSONArray GetJSON(List<string> list)
    {
        var arr = new JSONArray();
        foreach (var e in list)
        {
            arr.Add(new JSONData(e));
        }
        return arr;
    }

    public static JSONArray GetJSON(List<int> list)
    {
        var arr = new JSONArray();
        foreach (var e in list)
        {
            arr.Add(new JSONData(e));
        }
        return arr;
    }

    public static JSONArray GetJSON(List<float> list)
    {
        var arr = new JSONArray();
        foreach (var e in list)
        {
            arr.Add(new JSONData(e));
        }
        return arr;
    }
}
