/// <summary>A rock wall: the block can't be linked or destroyed until the rock's rounds run out.</summary>
public class LockRock : BlockLock
{
    public override bool AbleDestroy()
    {
        return false;
    }

    public override bool Hit(CoreGameSystem core)
    {
        return true;
    }
}
