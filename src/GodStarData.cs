using SimpleJSON;

/// <summary>
/// Data of one god star step: its id (-1 before the first star) and the stat addition it gives.
/// </summary>
public class GodStarData
{
    public int Id = -1;
    public float AbilityAddition;

    public GodStarData(int id, float abilityAddition)
    {
        Id = id;
        AbilityAddition = abilityAddition;
    }

    public GodStarData(JSONNode node)
    {
        Id = node["id"].AsInt;
        AbilityAddition = node["ability_addition"].AsFloat;
    }
}
