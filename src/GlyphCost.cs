/*
 * Holds one required glyph, as a grade and a star count read from JSON.
 */
using SimpleJSON;

public struct GlyphCost
{
    public GlyphGrade grade;
    public int star;
    public GlyphCost(JSONNode json)
    {
        grade = (GlyphGrade)json["grade"].AsInt;
        star = json["star"].AsInt;
    }
}
