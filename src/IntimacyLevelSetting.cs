using System.Collections.Generic;

/// <summary>
/// One intimacy level of a pet event: the pose it unlocks, the exp and energy of a touch, the cost
/// of going on to the next level, and the texts of its finished conversation (the first one is
/// also the level's stat bonus in percent).
/// </summary>
public class IntimacyLevelSetting
{
    public int level;
    public int poseLevel;
    public int clickExp;
    public int energyCost;
    public RewardData upgradeCost = new RewardData();
    public List<string> finishConversation = new List<string>();

    /// <summary>
    /// "level", "pose_level", "click_exp", "energy_cost", "upgrade_cost" (a reward node) and
    /// "finish_conversation" (texts).
    /// </summary>
    public IntimacyLevelSetting(SimpleJSON.JSONNode node)
    {
        level = node["level"].AsInt;
        poseLevel = node["pose_level"].AsInt;
        clickExp = node["click_exp"].AsInt;
        energyCost = node["energy_cost"].AsInt;
        upgradeCost = new RewardData(node["upgrade_cost"]);
        foreach (SimpleJSON.JSONNode text in node["finish_conversation"].Childs)
        {
            finishConversation.Add(text.Value);
        }
    }
}
