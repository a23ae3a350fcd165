/// <summary>A veil: the block's colour is hidden until it is linked; it goes with the block.</summary>
public class LockHide : BlockLock
{
    public override bool AbleConnect()
    {
        return true;
    }

    public override bool DestroyWithBlock()
    {
        return true;
    }

    public override void Connect(CoreGameSystem core)
    {
        if (visual != null)
            visual.SetActive(false);
    }

    public override bool Hit(CoreGameSystem core)
    {
        SelfDestroy();
        return false;
    }
}
