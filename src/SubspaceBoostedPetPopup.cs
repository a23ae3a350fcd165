/*
 * Sets up a popup that lists the pets getting a bonus in the current event, together with tip
 * texts and a token icon. Start runs the base popup setup, fills the labels, shows the asset of
 * the first single-draw gacha cost, and then calls SetData. SetData creates one bar under the grid
 * for each entry of bonusPetSettings, hands it the entry key, and lays the grid out once at the
 * end.
 */
using UnityEngine;
using LitJson;

public class SubspaceBoostedPetPopup : PopupPageContainer
{
    public UIGrid boostedPetGrid;

    public UILabel tipsLabel;

    public UILabel attackTipsLabel;

    public AssetIconModule tokenIcon;

    public UILabel tokenTipsLabel;

    #region Call API Callbacks

    protected override void Start()
    {
        base.Start();

        this.TitleLabel.text = Localization.Get("SubspaceBoostedPetTitle");

        this.tipsLabel.text = Localization.Get("SubspaceBoosterTips");

        this.attackTipsLabel.text = Localization.Get("SubspaceBoosterAttackTips");

        // Only the first entry of drawOnceCost is shown.
        this.tokenIcon.SetAsset(SubspaceManager.Instance.gachaSetting.drawOnceCost.First().RewardType, SubspaceManager.Instance.gachaSetting.drawOnceCost.First().AssetId);

        this.tokenTipsLabel.text = Localization.Get("SubspaceBoosterTokenTips");

        this.SetData();
    }

    /// <summary>
    /// Sets the data.
    /// </summary>
    public void SetData()
    {
        var subspaceSetting = SubspaceManager.CurrentSubspaceSetting();
        foreach (var bonusPetSetting in subspaceSetting.bonusPetSettings)
        {
            var obj = Instantiate(Resources.Load("Prefabs/Pages UI/SubspaceEvent/SubspaceBoostedPetBar") as GameObject);
            obj.transform.parent = this.boostedPetGrid.transform;
            // Reset runs after reparenting so the new bar starts at the grid's local origin before
            // Reposition places it.
            obj.transform.Reset();
            obj.GetComponent<SubspaceBoostedPetBar>().SetData(bonusPetSetting.Key);
        }

        this.boostedPetGrid.Reposition();
    }
    #endregion
}
