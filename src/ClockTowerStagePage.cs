using UnityEngine;

/// <summary>
/// A clock tower stage that has an event shop: its battles (stageLayer) and its shop (shopPage),
/// one tab at a time. Both show the stage's event points.
/// </summary>
public class ClockTowerStagePage : PageControllerBase
{
    public StageSelectionLayer stageLayer;
    public EventShopNavPage shopPage;

    StageObject stage;

    public override void pageSignature()
    {
        signature = PageSignature.ClockTowerStagePage;
    }

    public void SetStage(StageObject stageObj)
    {
        stage = stageObj;
        title = stageObj.Name;
        stageLayer.StageObj = stageObj;
        stageLayer.Visible(true);
        stageLayer.Loading();
        stageLayer.SetEventPoint();
        shopPage.stagePage = this;
        OnClickBattleTab();
    }

    public void OnClickBattleTab()
    {
        stageLayer.gameObject.SetActive(true);
        shopPage.gameObject.SetActive(false);
        stageLayer.SetEventPoint();
    }

    /// <summary>The shop list is rebuilt each time, so limits follow the latest purchases.</summary>
    public void OnClickShopTab()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        stageLayer.gameObject.SetActive(false);
        shopPage.gameObject.SetActive(true);
        shopPage.SetupEventShop(stage.StageId);
    }
}
