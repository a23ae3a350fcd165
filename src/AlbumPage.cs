using UnityEngine;

/// <summary>
/// Base of the collection album pages: a pooled scroll list of album cells, a counter panel drawn
/// above the list and the page background. Subclasses fill the list (SkinAlbumPage).
/// </summary>
public class AlbumPage : PageControllerBase
{
    [SerializeField]
    protected UIScrollModule scrollModule;

    [SerializeField]
    protected UIScrollView scrollView;

    [SerializeField]
    protected UIPanel countPanel;

    [SerializeField]
    protected UILabel numLabel;

    [SerializeField]
    protected ImageFromFile bg_loader;

    public override void pageSignature()
    {
        signature = PageSignature.AlbumPage;
    }

    public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
    {
        base.willDisappear(isPageIn, nextPage);
        // Only the page being closed frees its big background.
        if (!isPageIn && bg_loader != null)
        {
            bg_loader.Unload();
        }
    }
}
