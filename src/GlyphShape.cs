/// <summary>
/// A glyph's shape, the server's "shape" number (a slot takes glyphs of its shape); None marks
/// an absent slot.
/// </summary>
public enum GlyphShape
{
    None = 0
}
