using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of inactive copies of one prefab. Pop hands out a copy (making a new one when the pool
/// is empty) and activates it; Push deactivates it and keeps it for reuse.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    GameObject prefab;
    readonly Stack<GameObject> idle = new Stack<GameObject>();

    public void Prepare(GameObject prefab, int count)
    {
        this.prefab = prefab;
        for (int i = 0; i < count; i++)
        {
            GameObject go = Make();
            if (go == null)
                return;
            go.SetActive(false);
            idle.Push(go);
        }
    }

    GameObject Make()
    {
        if (prefab == null)
            return null;
        GameObject go = Instantiate(prefab) as GameObject;
        go.transform.SetParent(transform);
        return go;
    }

    public T Pop<T>() where T : Component
    {
        GameObject go = null;
        while (idle.Count > 0 && go == null)
            go = idle.Pop();
        if (go == null)
            go = Make();
        if (go == null)
            return null;
        go.SetActive(true);
        return go.GetComponent<T>();
    }

    public void Push(Component obj)
    {
        if (obj == null)
            return;
        obj.gameObject.SetActive(false);
        obj.transform.SetParent(transform);
        idle.Push(obj.gameObject);
    }
}
