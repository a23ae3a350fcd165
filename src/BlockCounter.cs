using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts destroyed blocks by type over one span of a battle (a move, round, wave or the whole
/// battle). Next(false) closes the span and keeps it as the previous one; Next(true) resets both.
/// </summary>
public class BlockCounter : MonoBehaviour
{
    public class CountSet
    {
        public Dictionary<BlockType, int> counts = new Dictionary<BlockType, int>();
        public int total;

        public void Add(BlockType type, int n = 1)
        {
            int had;
            counts.TryGetValue(type, out had);
            counts[type] = had + n;
            total += n;
        }

        public void Add(CountSet other)
        {
            foreach (KeyValuePair<BlockType, int> kv in other.counts)
                Add(kv.Key, kv.Value);
        }

        public void Clear()
        {
            counts.Clear();
            total = 0;
        }
    }

    public CountSet current = new CountSet();
    public CountSet previous = new CountSet();

    public static BlockCounter Create(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<BlockCounter>();
    }

    public void Add(BlockCounter other)
    {
        current.Add(other.current);
    }

    public void Next(bool reset)
    {
        previous = reset ? new CountSet() : current;
        current = new CountSet();
    }
}
