using SimpleJSON;

/// <summary>
/// Reads back a buff record that a BattleBuffWriter wrote (Status_Buff.Read).
/// </summary>
public class BattleBuffReader
{
    private readonly JSONNode root;

    public BattleBuffReader(JSONNode root)
    {
        this.root = root ?? JSONNode.Parse("{}");
    }

    public JSONNode this[string key]
    {
        get { return root[key]; }
    }
}
