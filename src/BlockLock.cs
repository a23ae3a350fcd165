/// <summary>
/// A lock on one block. By default the block can't be linked and a destroy next to it (or of it)
/// only wears the lock down: times hits break it, the block stays. Subclasses change those rules.
/// </summary>
public abstract class BlockLock : AppendageObject
{
    public Block block;
    public SecretInt times = 1;

    public virtual void Attach(Block target, string name)
    {
        block = target;
        if (target != null)
        {
            target.blockLock = this;
            CreateVisual(target.transform, name);
        }
    }

    /// <summary>May the player link the block?</summary>
    public virtual bool AbleConnect()
    {
        return false;
    }

    /// <summary>Is the lock touched by a destroy of its block?</summary>
    public virtual bool AbleDestroy()
    {
        return true;
    }

    /// <summary>Does the block go together with the destroy (else the lock absorbs it)?</summary>
    public virtual bool DestroyWithBlock()
    {
        return false;
    }

    /// <summary>Linking onto this block ends the link at once.</summary>
    public virtual bool ShouldDestory()
    {
        return false;
    }

    /// <summary>The player linked the block.</summary>
    public virtual void Connect(CoreGameSystem core)
    {
    }

    /// <summary>A destroy hit the lock; true when the lock absorbed it (the block stays).</summary>
    public virtual bool Hit(CoreGameSystem core)
    {
        if (DestroyWithBlock())
        {
            SelfDestroy();
            return false;
        }
        times.Value = times - 1;
        if (times <= 0)
            SelfDestroy();
        return true;
    }

    public override void SelfDestroy()
    {
        if (block != null && block.blockLock == this)
            block.blockLock = null;
        base.SelfDestroy();
    }
}
