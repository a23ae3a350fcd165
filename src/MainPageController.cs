using System.Collections.Generic;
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

    #region Companion pages
    /// <summary>
    /// Pushes the training room of companion (CompanionTrainingPage, prefab
    /// Prefabs/Pages/CompanionPage); a companion the player does not own opens nothing.
    /// </summary>
    public void OpenCompanionTrain(CompanionSetting companion)
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/Pages/CompanionPage") as GameObject);
        go.name = "CompanionPage";
        CompanionTrainingPage page = go.GetComponent<CompanionTrainingPage>();
        if (page == null || !page.Setup(companion))
        {
            Destroy(go);
            return;
        }
        PagesManager.Instance.PushNewNavPageLayer(page);
    }

    /// <summary>Gifts are the items fed to a companion in its training room, so this opens that room.</summary>
    public void OpenGiveGiftPage(CompanionSetting companion)
    {
        OpenCompanionTrain(companion);
    }

    /// <summary>
    /// Shows the skill popup of companion (CompanionUpgradeSkillPopup); one without skill settings
    /// shows nothing.
    /// </summary>
    public void OpenCompanionSkillPage(CompanionSetting companion)
    {
        GameObject go = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/Companion/CompanionUpgradeSkillPopup") as GameObject, false);
        CompanionUpgradeSkillPopup popup = go != null ? go.GetComponent<CompanionUpgradeSkillPopup>() : null;
        if (popup != null && !popup.Setup(companion))
        {
            Destroy(go);
        }
    }

    /// <summary>
    /// Pushes the episode list of companion (EpisodeMainPage); a companion with three or more
    /// episodes gets the three-episode layout.
    /// </summary>
    public void SwitchEpisodeGalleryViewPage(CompanionSetting companion)
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/Pages/EpisodeMainPage") as GameObject);
        go.name = "EpisodeMainPage";
        EpisodeMainPage page = go.GetComponent<EpisodeMainPage>();
        Dictionary<int, List<CompanionAnimationSetting>> episodes;
        bool threeEpisodes = CompanionManager.Instance.CompanionAnimationSetting.TryGetValue(companion.id, out episodes) && episodes.Count >= 3;
        page.Init(companion, threeEpisodes);
        PagesManager.Instance.PushNewNavPageLayer(page);
    }
    #endregion
}
