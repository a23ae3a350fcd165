using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The appendages of the rune board: locks on blocks (dict, by block) and holes on cells (hole).
/// Skills and buffs add them (LockBy*, Fire); the core asks for a block's lock, for the holes of a
/// cell, and calls RoundEnd once a round so timed ones count down. Entries whose SelfDestroy ran
/// are dropped at the next query, so the lists may be walked while appendages destroy themselves.
/// </summary>
public class BlockAppendage
{
    public CoreGameSystem core;
    public Dictionary<Block, BlockLock> dict = new Dictionary<Block, BlockLock>();
    public List<HoleAppend> hole = new List<HoleAppend>();
    /// <summary>Most appendages on the board at once (7x5 cells).</summary>
    public int maxCount = 35;

    public BlockAppendage(CoreGameSystem core)
    {
        this.core = core;
    }

    private void Purge()
    {
        List<Block> gone = null;
        foreach (var kv in dict)
        {
            if (kv.Value == null || kv.Value.destroyed || kv.Key == null || kv.Key.blockLock != kv.Value)
            {
                if (gone == null)
                    gone = new List<Block>();
                gone.Add(kv.Key);
            }
        }
        if (gone != null)
            foreach (Block b in gone)
                dict.Remove(b);
        hole.RemoveAll(h => h == null || h.destroyed);
    }

    public bool CouldAppend()
    {
        Purge();
        return dict.Count + hole.Count < maxCount;
    }

    public bool AnyHoldAppend()
    {
        Purge();
        return hole.Count > 0;
    }

    /// <summary>Is there a hole on cell (x, y)?</summary>
    public bool AnyHoldAppend(int x, int y)
    {
        foreach (HoleAppend h in ForEach<HoleAppend>(x, y))
            return true;
        return false;
    }

    public IEnumerable<T> ForEach<T>(int x, int y) where T : HoleAppend
    {
        Purge();
        foreach (HoleAppend h in hole.ToArray())
        {
            T t = h as T;
            if (t != null && !t.destroyed && t.x == x && t.y == y)
                yield return t;
        }
    }

    public BlockLock GetLocker(Block b)
    {
        if (b == null)
            return null;
        BlockLock l;
        if (dict.TryGetValue(b, out l) && l != null && !l.destroyed && b.blockLock == l)
            return l;
        return null;
    }

    public bool HasBlock(Block b)
    {
        return GetLocker(b) != null;
    }

    public bool HasBlockHide(Block b)
    {
        return GetLocker(b) is LockHide;
    }

    private T Lock<T>(Block b, int times, string name) where T : BlockLock, new()
    {
        if (b == null)
            return null;
        BlockLock old = GetLocker(b);
        if (old != null)
            old.SelfDestroy();
        var l = new T();
        l.owner = this;
        l.times.Value = Mathf.Max(1, times);
        l.Attach(b, name);
        dict[b] = l;
        return l;
    }

    public LockChain LockByChain(Block b, int times = 1)
    {
        return Lock<LockChain>(b, times, "LockChain");
    }

    public LockRock LockByRock(Block b, int rounds = 1)
    {
        var l = Lock<LockRock>(b, 1, "LockRock");
        if (l != null)
            l.round.Value = rounds;
        return l;
    }

    public LockThorns LockByThorns(Block b, int times = 1)
    {
        return Lock<LockThorns>(b, times, "LockThorns");
    }

    public LockTrap LockByTrap(Block b)
    {
        return Lock<LockTrap>(b, 1, "LockTrap");
    }

    public LockBomb LockByBomb(Block b, int rounds)
    {
        return Lock<LockBomb>(b, rounds, "LockBomb");
    }

    public LockHide LockByHide(Block b)
    {
        return Lock<LockHide>(b, 1, "LockHide");
    }

    /// <summary>Sets cell (x, y) on fire for the given rounds; null when the board is full.</summary>
    public HoleFlame Fire(int x, int y, int rounds)
    {
        if (!CouldAppend())
            return null;
        var flame = new HoleFlame();
        flame.owner = this;
        flame.round.Value = rounds;
        Transform parent = core != null && core._tiles != null && x >= 0 && y >= 0 && x < core._tiles.GetLength(0) && y < core._tiles.GetLength(1) && core._tiles[x, y] != null
            ? core._tiles[x, y].transform.parent : null;
        Vector3 pos = core != null && core.blocks != null ? core.blocks.GetPosition(x, y) : Vector3.zero;
        flame.Place(x, y, parent, pos, "HoleFlame");
        hole.Add(flame);
        return flame;
    }

    /// <summary>Round end: every timed appendage counts down.</summary>
    public void RoundEnd()
    {
        Purge();
        foreach (BlockLock l in new List<BlockLock>(dict.Values))
            l.RoundEnd(core);
        foreach (HoleAppend h in hole.ToArray())
            h.RoundEnd(core);
        Purge();
    }
}
