using System.Collections.Generic;

/// <summary>
/// A keyed cache with a size limit. When a new key would exceed the limit, GetDeleteKey picks an
/// entry to evict (keys in SaveKeys are kept) and DestoryOBJ disposes of it.
/// </summary>
public abstract class CachePoolAbstract<T> where T : class
{
    protected Dictionary<string, T> pool = new Dictionary<string, T>();

    public int MaxCount = 20;
    public List<string> SaveKeys = new List<string>();

    protected CachePoolAbstract()
    {
    }

    protected abstract void DestoryOBJ(T _obj);

    protected abstract string GetDeleteKey(string _addkey, List<string> _saveKey);

    public int Count
    {
        get { return pool.Count; }
    }

    public bool Contains(string _key)
    {
        return pool.ContainsKey(_key);
    }

    public T Get(string _key)
    {
        T obj;
        return pool.TryGetValue(_key, out obj) ? obj : null;
    }

    public virtual void Cache(string _key, T _obj)
    {
        T old;
        if (pool.TryGetValue(_key, out old))
        {
            if (!ReferenceEquals(old, _obj))
                DestoryOBJ(old);
            pool[_key] = _obj;
            return;
        }
        while (pool.Count >= MaxCount)
        {
            string deleteKey = GetDeleteKey(_key, SaveKeys);
            if (string.IsNullOrEmpty(deleteKey) || !pool.ContainsKey(deleteKey))
                break;
            Remove(deleteKey);
        }
        pool[_key] = _obj;
    }

    public void Remove(string _key)
    {
        T obj;
        if (pool.TryGetValue(_key, out obj))
        {
            pool.Remove(_key);
            DestoryOBJ(obj);
        }
    }

    public void Clear()
    {
        foreach (T obj in new List<T>(pool.Values))
            DestoryOBJ(obj);
        pool.Clear();
    }
}
