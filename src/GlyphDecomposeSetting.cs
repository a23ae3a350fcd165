/*
 * Reads one decompose entry from JSON, with its grade, star, level and reward list, and keys it by
 * those three numbers through the static GenKey.
 */
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;

public struct GlyphDecomposeSetting : IStructWithKey
{
    public int grade;
    public int star;
    public int level;
    public List<RewardData> rewards;    

    public GlyphDecomposeSetting(JSONNode json)
    {
        grade = json["grade"].AsInt;
        level = json["current_level"].AsInt;
        star = json["star"].AsInt;
        rewards = json["reward_list"].AsArray.Childs
            .Select(r => new RewardData(r)).ToList();
    }
    public string GenKey()
    {
        return GenKey(grade, star, level);
    }

    /// <summary>
    /// The static form lets lookups build a key without an instance; grade 2, star 3, level 5 gives
    /// "g2s3l5".
    /// </summary>
    public static string GenKey(int grade,int star, int level)
    {
        return $"g{grade}s{star}l{level}";
    }
}
