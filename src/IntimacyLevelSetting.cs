using System.Collections.Generic;

/// <summary>
/// One intimacy level of a pet event: the pose it unlocks, the album artwork of the event's pet it
/// unlocks (if any), the exp and energy of a touch, the cost of going on to the next level, and the
/// texts of its finished conversation (the first one is also the level's stat bonus in percent).
/// </summary>
public class IntimacyLevelSetting
{
    public int level;
    public int poseLevel;
    /// <summary>The artwork's id; empty when the level unlocks none.</summary>
    public string cgId = "";
    /// <summary>1 a picture (CG), 2 a Spine scene, as EventAlbumBox.AlbumItemType numbers them.</summary>
    public int cgType;
    public int clickExp;
    public int energyCost;
    public RewardData upgradeCost = new RewardData();
    public List<string> finishConversation = new List<string>();

    /// <summary>
    /// "level", "pose_level", "cg_id", "cg_type", "click_exp", "energy_cost", "upgrade_cost" (a reward node) and
    /// "finish_conversation" (texts).
    /// </summary>
    public IntimacyLevelSetting(SimpleJSON.JSONNode node)
    {
        level = node["level"].AsInt;
        poseLevel = node["pose_level"].AsInt;
        cgId = node["cg_id"].Value;
        cgType = node["cg_type"].AsInt;
        clickExp = node["click_exp"].AsInt;
        energyCost = node["energy_cost"].AsInt;
        upgradeCost = new RewardData(node["upgrade_cost"]);
        foreach (SimpleJSON.JSONNode text in node["finish_conversation"].Childs)
        {
            finishConversation.Add(text.Value);
        }
    }
}
