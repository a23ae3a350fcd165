using System.Collections.Generic;

/// <summary>
/// Base of the buffs that react to destroyed blocks: the core hands every destroyed link (and
/// triggered special block chain) to LetsDestroyBlocks, and calls DestroyBlocksFinished when the
/// destroy phase of a move ends. Kept apart from the other buffs in the core's
/// blockDestroyPassive / blockDestroyActives lists.
/// </summary>
[System.Serializable]
public abstract class BlockDestroyTrigger : GameEngine_Pet.Skill.Status_Buff
{
    /// <summary>Blocks destroyed by this move so far.</summary>
    public int destroyedCount;

    public virtual void LetsDestroyBlocks(List<Block> stack, int combo = 0, bool isTrigger = false)
    {
        if (stack != null)
            destroyedCount += stack.Count;
    }

    public virtual void DestroyBlocksFinished()
    {
        destroyedCount = 0;
    }
}
