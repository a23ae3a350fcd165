using System.Collections.Generic;

/// <summary>
/// The battle's deterministic random source. Each key (crit, miss, drops...) has its own ring of
/// 2048 numbers drawn from the battle seed (base64) and the key, and a cursor into it (map), so
/// the same seed and the same moves give the same battle again (replays, PvP checks, co-op).
/// </summary>
public class RandomTable
{
    public const string RT_KEY_AFFECT = "affect";
    public const string RT_KEY_BLOCK = "block";
    public const string RT_KEY_CRIT = "crit";
    public const string RT_KEY_MISS = "miss";
    public const string RT_KEY_PUSHBLOCK = "pushblock";
    public const string RT_KEY_STORM = "storm";
    public const string RT_KEY_SWAPBLOCK = "swapblock";
    public const string RT_KEY_TARGET = "target";

    public const int TableSize = 2048;

    public readonly string base64;
    public readonly Dictionary<string, int[]> preRand = new Dictionary<string, int[]>();
    public readonly Dictionary<string, int> map = new Dictionary<string, int>();

    public RandomTable(string base64)
    {
        this.base64 = base64 ?? string.Empty;
    }

    /// <summary>
    /// Makes the key's table and puts its cursor at 0 the first time the key is used.
    /// </summary>
    public void CheckKey(string key)
    {
        if (preRand.ContainsKey(key))
            return;
        uint state = Hash(base64 + "/" + key);
        if (state == 0)
            state = 0x9E3779B9u;
        int[] table = new int[TableSize];
        for (int i = 0; i < TableSize; i++)
        {
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            table[i] = (int)(state & 0x7FFFFFFF);
        }
        preRand[key] = table;
        map[key] = 0;
    }

    /// <summary>
    /// The number n places after the key's cursor (a non-negative int); the cursor moves on by one.
    /// </summary>
    public int Next(string key, int n)
    {
        CheckKey(key);
        int cursor = map[key];
        int index = (int)(((long)cursor + n) % TableSize);
        if (index < 0)
            index += TableSize;
        map[key] = (cursor + 1) % TableSize;
        return preRand[key][index];
    }

    /// <summary>
    /// The key's next number below max (0 when max is not positive).
    /// </summary>
    public int Next(int max, string key)
    {
        int value = Next(key, 0);
        return max > 0 ? value % max : 0;
    }

    /// <summary>
    /// A roll below max that succeeds when it is under chance (e.g. max 100, chance 30 is 30%).
    /// </summary>
    public bool NextSuccess(string key, int max, float chance)
    {
        return Next(max, key) < chance;
    }

    private static uint Hash(string s)
    {
        uint h = 2166136261u;
        foreach (char c in s)
        {
            h ^= c;
            h *= 16777619u;
        }
        return h;
    }
}
