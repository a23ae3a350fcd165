/// <summary>
/// Family of a special block; a link may only join special blocks of one family.
/// </summary>
public enum BlockItemGroup
{
    SBG_UNKNOWN,
    SBG_COLORSWITCHER,
    SBG_LINE,
    SBG_BOMB,
    SBG_HEAL,
    SBG_THUNDER,
}
