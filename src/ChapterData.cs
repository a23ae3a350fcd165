using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// A story chapter map of one group and difficulty, as APIPath.MapGroup answers it: its id,
/// title and stages in map order.
/// </summary>
public class ChapterData
{
    public int groupId;
    public ChapterDifficulty difficulty;
    public string chapterId = "";
    public string title = "";
    public List<StageObject> StageList = new List<StageObject>();

    public ChapterData(JSONNode node, int groupId, ChapterDifficulty difficulty)
    {
        this.groupId = groupId;
        this.difficulty = difficulty;
        chapterId = node["chapter_id"] != null ? node["chapter_id"].Value : groupId.ToString();
        title = node["title"].Value;
        JSONNode stages = node["stage"] != null ? node["stage"] : node["stage_list"];
        if (stages == null)
            return;
        foreach (JSONNode each in stages.AsArray)
        {
            // A stage may come wrapped in a one-item array, as the subspace maps send it.
            JSONNode stageNode = each is JSONArray ? each[0] : each;
            if (stageNode == null)
                continue;
            var stage = new StageObject(stageNode);
            if (string.IsNullOrEmpty(stage.ChapterId))
                stage.ChapterId = chapterId;
            StageList.Add(stage);
        }
    }
}
