/*
 * Reads the star-up cost for one grade and current star from JSON: the item costs and the glyphs
 * to be consumed. It is keyed by grade and star, which are only visible through that key.
 */
using SimpleJSON;
using System.Linq;
using UnityEngine;

public struct GlyphStarUpSetting : IStructWithKey
{
    public GlyphUpgradeCost[] costList;
    public GlyphCost[] glyphCostList;
    GlyphGrade grade;
    int star;
    public GlyphStarUpSetting(GlyphGrade grade,int star,GlyphUpgradeCost[] costList,GlyphCost[] glyphCostList)
    {
        this.grade = grade;
        this.star = star;
        this.costList = costList;
        this.glyphCostList = glyphCostList;
    }

    public GlyphStarUpSetting(JSONNode json)
    {
        grade = (GlyphGrade)json["grade"].AsInt;
        star = json["current_star"].AsInt;
        costList = json["asset_cost"].AsArray.Childs
            .Select(x => new GlyphUpgradeCost(x)).ToArray();
        glyphCostList = json["glyph_cost"].AsArray.Childs
            .Select(x => new GlyphCost(x)).ToArray();
    }


    public string GenKey()
    {
        return GenKey(grade, star);
    }

    public static string GenKey(GlyphGrade grade, int star)
    {
        // Grade 2 at star 3 gives "g[2]-s[3]"; the grade is written as its integer value.
        return $"g[{(int)grade}]-s[{star}]";
    }
   
}
