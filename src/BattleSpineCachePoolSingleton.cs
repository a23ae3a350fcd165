/*
 * Creates one shared GameObjectCachePool on the first read of Instance and returns that same pool
 * on every later read.
 */
using UnityEngine;
using UniRx;
public class BattleSpineCachePoolSingleton
{
    private static CachePoolAbstract<GameObject> instance;
    public static CachePoolAbstract<GameObject> Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new GameObjectCachePool();
            }
            return instance;
        }
    }
}
