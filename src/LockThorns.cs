/// <summary>Thorns: the block can be linked, but each link onto it hurts the team by percent of its max HP; times links wear it off.</summary>
public class LockThorns : BlockLock
{
    public SecretFloat percent = 0.1f;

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
        if (core != null && core.Mode != null)
            core.damageOnPlayer(UnityEngine.Mathf.Floor(core.Mode.GetPlayerHPMax() * percent));
        times.Value = times - 1;
        if (times <= 0)
            SelfDestroy();
    }
}
