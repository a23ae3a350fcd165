/// <summary>
/// The world map page, from which the chapters are chosen. PagesManager pushes it without fading
/// the freeze layer over the root page.
/// </summary>
public class WorldMap : PageControllerBase
{
    public override void pageSignature()
    {
        signature = PageSignature.ChapterMap;
    }
}
