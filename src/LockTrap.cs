/// <summary>A trap: linking onto the block springs it and ends the link at once; the block then goes with the trap.</summary>
public class LockTrap : BlockLock
{
    public override bool AbleConnect()
    {
        return true;
    }

    public override bool ShouldDestory()
    {
        return true;
    }

    public override bool DestroyWithBlock()
    {
        return true;
    }
}
