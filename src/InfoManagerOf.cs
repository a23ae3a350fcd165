/*
 * Keyed cache per record type: each closed type InfoManagerOf<T> has its own lazily created
 * instance storing records under the key from GenKey. Writes with an existing key replace the
 * record, and reads return default(T) for a missing, null or empty key instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InfoManagerOf<T> where T : IStructWithKey
{
    private static InfoManagerOf<T> _instance;
    public static InfoManagerOf<T> instance
    {
        get
        {
            // Created on first access and reused after that.
            return _instance = _instance ?? new InfoManagerOf<T>();
        }
    }
    public Dictionary<string, T> InfoMap = new Dictionary<string, T>();
    private InfoManagerOf() { }

    /// <summary>
    /// Returns whichever value the dictionary yields first, with no defined order; on an empty map
    /// it returns default(T).
    /// </summary>
    public T Any()
    {
        if (InfoMap.Values.Count > 0)
        {
            return InfoMap.Values.FirstOrDefault();
        }
        return default(T);
    }

    /// <summary>
    /// With duplicate keys the later record wins.
    /// </summary>
    public void AddOrUpdate(T info)
    {
        string key = info.GenKey();
        if (!InfoMap.ContainsKey(key))
        {
            InfoMap.Add(key, info);
        }
        else
        {
            InfoMap[key] = info;
        }
    }

    public void AddOrUpdate(IEnumerable<T> infoList)
    {
        foreach (var item in infoList)
        {
            AddOrUpdate(item);
        }
    }

    /// <summary>
    /// Absent keys are ignored, since Dictionary.Remove only returns false for them.
    /// </summary>
    public void Remove(string key)
    {
        InfoMap.Remove(key);
    }

    public void Remove(List<string> keys)
    {
        for (int i = 0; i < keys.Count; i++)
        {
            InfoMap.Remove(keys[i]);
        }
    }

    public void Remove(List<T> keys)
    {
        for (int i = 0; i < keys.Count; i++)
        {
            InfoMap.Remove(keys[i].GenKey());
        }
    }

    public T Get(string key)
    {
        T output_data;
        if (!String.IsNullOrEmpty(key) && InfoMap.TryGetValue(key, out output_data))
        {
            return output_data;
        }
        return default(T);
    }

    public void Clear()
    {
        // Swaps in a new dictionary instead of emptying the old one, so any held reference to the
        // previous InfoMap keeps its contents.
        InfoMap = new Dictionary<string, T>();
    }
}
