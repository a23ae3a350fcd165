/// <summary>
/// A glyph's grade, the server's "grade" number; icon sprites are named by it ("item_rune_type{shape}_lv{grade}").
/// </summary>
public enum GlyphGrade
{
    Low = 1,
    Medium = 2,
    Grate = 3
}
