using UnityEngine;

/// <summary>
/// The main page: the root page shown after login, under the top and bottom bars, with no title
/// animation. Kept for reuse when another root page replaces it.
/// </summary>
public class MainPageController : PageControllerBase
{
    public static MainPageController instance;

    public override void pageSignature()
    {
        signature = PageSignature.MainPage;
    }

    public override void Awake()
    {
        instance = this;
        isRootPage = true;
        destroyWhenPop = false;
        startupUIMode = NavBar.NavBarMode._7HiddenTitleOnly;
        startupTitleUIMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
        base.Awake();
    }

    public override void didAppear()
    {
        base.didAppear();
        if (MainSceneController.Instance != null)
        {
            MainSceneController.Instance.currentPage = MenuPageEnum.Main;
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
