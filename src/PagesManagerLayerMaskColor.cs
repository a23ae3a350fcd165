/// <summary>
/// Colour of the mask PagesManager fades in while it swaps root pages.
/// </summary>
public enum PagesManagerLayerMaskColor
{
    Black,
    White,
}
