/// <summary>
/// The reward of one chapter progress step.
/// </summary>
public class ChapterRewardDataSetting
{
    public string chapterId;
    public int step;
    public System.Collections.Generic.List<RewardData> RewardList = new System.Collections.Generic.List<RewardData>();

    /// <summary>A row of the reward settings' "chapter_reward" table: "chapter_id", "step" and "reward_list".</summary>
    public ChapterRewardDataSetting(SimpleJSON.JSONNode node)
    {
        chapterId = node["chapter_id"].Value;
        step = node["step"].AsInt;
        foreach (SimpleJSON.JSONNode reward in node["reward_list"].Childs)
        {
            RewardList.Add(new RewardData(reward));
        }
    }
}
