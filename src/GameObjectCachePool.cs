/*
 * Keeps GameObjects in a keyed pool, parked under one inactive root that survives scene loads.
 * Cache makes the root on first use, hands the object to the base pool, then moves whatever the
 * pool holds for that key under the root and calls Reset on its transform. GetDeleteKey picks an
 * entry to evict, and DestoryOBJ removes it with DestroyImmediate, allowing asset destruction.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;


public class GameObjectCachePool : CachePoolAbstract<GameObject>
{
	private GameObject cacheRoot;

    public GameObjectCachePool() : base()
    {
    }

    protected override void DestoryOBJ(GameObject _obj)
    {
        if(_obj != null)
        {
            UnityEngine.Object.DestroyImmediate(_obj, true);
        }
    }

    protected override string GetDeleteKey(string _addkey, List<string> _saveKey)
    {
        string deleteKey = "";

        try
        {
            List<string> allKeys = pool.Keys.ToList();
            List<string> deleteKeys = new List<string>();

            List<string> listSaveKey = _saveKey;
            if(listSaveKey == null)
            {
                listSaveKey = new List<string>();
            }

            foreach(string key in allKeys)
            {
                if(!listSaveKey.Contains(key))
                {
                    deleteKeys.Add(key);
                }
            }

            // Takes the first key, in pool order, that is not in the keep list; if every key is
            // kept or the pool is empty, FirstOrDefault returns null rather than an empty string.
            deleteKey = deleteKeys.FirstOrDefault();
        }
        catch(Exception e)
        {
            Debug.LogError(e.Message);
        }

        return deleteKey;
    }


    public override void Cache(string _key, GameObject _obj)
    {
        try
        {
            if(cacheRoot == null)
            {
                cacheRoot = new GameObject("Cache Pool");
                cacheRoot.gameObject.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(cacheRoot);
            }

            base.Cache(_key, _obj);

            if(pool.ContainsKey(_key))
            {
                GameObject cacheItem = pool[_key];
                cacheItem.transform.SetParent(cacheRoot.transform);

                cacheItem.transform.Reset();
            }
        }
        catch(Exception e)
        {
            Debug.LogError(e.Message);
        }
    }
}
