/*
 * Shows one boss difficulty in detail and takes the player into its battle. SetData must run
 * before any button is used, because it stores the difficulty, the stage, the first battle and,
 * for a locked battle, the unlock cost. It also starts loading the boss model and fills in the
 * level, health bar, difficulty colour, cost or enter label, and rewards. The add-ticket button
 * opens the event shop and updates the ticket count and cost colour when the shop closes. The
 * enter button either asks the player to pay to unlock, calls the unlock API and then EnterBattle,
 * or goes straight to EnterBattle. EnterBattle prepares the battle, pushes the friend-selection
 * page and closes this popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Spine.Unity;
using LitJson;
using System;
using LansaviaCommon;

public class SubspaceBossPopup : PopupPageContainer
{
    SubspaceDifficulty difficulty;

    /// <summary>
    /// This is set only when the battle needs unlocking and is still locked. Otherwise it stays
    /// null, and OnClickEnterBtn treats null as nothing to pay.
    /// </summary>
    RewardData cost;

    StageObject stageObj;

    GameEngine_Battle.BattleObject battleObj;

    #region UI Widget

    public AssetIconModule ticketIcon;

    public UILabel ticketQtyLabel;

    public UIPanel bossPanel;

    public UILabel bossLevelLabel;

    public UISprite difficultyBar;

    public UILabel difficultyLabel;

    public UISprite hpBar;

    public UIGrid rewardGrid;

    public UILabel cancelBtnLabel;

    public AssetIconModule costIcon;

    public UILabel costQtyLabel;

    public UILabel enterLabel;

    #endregion

    #region Call API Callbacks

    protected override void Start()
    {
        base.Start();
        this.TitleLabel.text = Localization.Get("SubspaceBossPopupTitle");
        this.ticketQtyLabel.text = SubspaceManager.UserBossTicketQty().ToString();

        this.cancelBtnLabel.text = Localization.Get("cancel");

        this.enterLabel.text = Localization.Get("challenge");
    }

    /// <summary>
    /// Sets the data.
    /// </summary>
    /// <param name="difficulty">Difficulty.</param>
    public void SetData(SubspaceDifficulty difficulty)
    {
        this.difficulty = difficulty;
        // The stage and the first battle are stored for EnterBattle and the unlock call, which run
        // later from button clicks.
        this.stageObj = SubspaceManager.GetBossStage(difficulty);
        this.battleObj = SubspaceManager.GetBossBattleList(difficulty).First();
        var bossData = SubspaceManager.GetBossData(difficulty);
        // The model loads in a coroutine, so it can appear after the rest of the popup has been
        // filled in.
        StartCoroutine(LoadBoss(bossData.pet_id));
        this.ticketIcon.SetAsset(RewardType.Item, SubspaceManager.CurrentSubspaceSetting().bossTicketId);

        this.bossLevelLabel.text = Localization.Format("SubspaceBossLevel", bossData.currentLv);
        if (SubspaceManager.Instance.UserSubspaceBossRecords.ContainsKey(difficulty) && SubspaceManager.Instance.UserSubspaceBossRecords[difficulty].isFinish == false)
        {
            this.hpBar.fillAmount = (float)SubspaceManager.Instance.UserSubspaceBossRecords[difficulty].bossRemainHp / (int)bossData.FullHP;
        } else {
            this.hpBar.fillAmount = 1;
        }

        // Colours are given as 0–255 RGB values divided by 255, because Unity's Color takes values
        // from 0 to 1. Any other difficulty keeps the colour the bar already has.
        if (difficulty == SubspaceDifficulty.Easy)
        {
            this.difficultyBar.color = new Color(95f / 255f, 164f / 255f, 233f / 255f);
        } else if (difficulty == SubspaceDifficulty.Hard) {
            this.difficultyBar.color = new Color(232f / 255f, 95f / 255f, 113f / 255f);
        } else if (difficulty == SubspaceDifficulty.Inferno) {
            this.difficultyBar.color = new Color(152f / 255f, 82f / 255f, 198f / 255f);
        }

        // The label is the enum name in upper case, for example Inferno gives "INFERNO".
        this.difficultyLabel.text = difficulty.ToString().ToUpper();

        // NOTE: Locked logic
        if (battleObj.Meta.NeedUnlock)
        {
            // A battle that is already unlocked shows the challenge text instead of a price.
            if (MainGameController.RunningGame.playerInfo.DataEventBattleList.ContainsKey(battleObj.BattleId) && MainGameController.RunningGame.playerInfo.DataEventBattleList[battleObj.BattleId].IsLocked == false)
            {
                this.costIcon.gameObject.SetActive(false);
                this.costQtyLabel.gameObject.SetActive(false);
                this.enterLabel.gameObject.SetActive(true);
            }
            else
            {
                // The price is stageObj.ticketCostQty of the event's boss ticket item, shown as,
                // for example, "x3".
                this.cost = new RewardData(RewardType.Item, SubspaceManager.CurrentSubspaceSetting().bossTicketId, stageObj.ticketCostQty);
                this.costIcon.SetAsset(this.cost.RewardType, this.cost.AssetId);
                this.costQtyLabel.text = "x" + this.cost.Value;
                // Here the label is only turned red when the player cannot pay. The affordable
                // style is set only by the shop's close handler.
                if (MainGameController.RunningGame.playerInfo.HasEnoughAsset(this.cost) == false)
                {
                    this.costQtyLabel.color = Color.red;
                    this.costQtyLabel.effectStyle = UILabel.Effect.None;
                }
                this.costIcon.gameObject.SetActive(true);
                this.costQtyLabel.gameObject.SetActive(true);
                this.enterLabel.gameObject.SetActive(false);
            }
        }
        else
        {
            this.costIcon.gameObject.SetActive(false);
            this.costQtyLabel.gameObject.SetActive(false);
            this.enterLabel.gameObject.SetActive(true);
        }

        // Each entry in the reward pool becomes an icon at 0.85 scale with its amount label
        // hidden.
        foreach (var reward in battleObj.Meta.RewardsPool)
        {
            var obj = Instantiate(Resources.Load("Prefabs/Common/RewardIconPrefab") as GameObject);
            obj.transform.parent = this.rewardGrid.transform;
            obj.transform.Reset();
            obj.transform.localScale = new Vector3(0.85f, 0.85f, 1);
            var rewardIcon = obj.GetComponent<RewardIconController>();
            rewardIcon.SetupRewardData(reward.Value);
            rewardIcon.CommonAmountLabel.gameObject.SetActive(false);
        }

        this.rewardGrid.Reposition();
    }

    /// <summary>
    /// Loads the boss's asset bundle and places the model in bossPanel. If the bundle comes back
    /// null, nothing is added. The asset name is "pet" plus the lower-cased id plus ".prefab", so
    /// an id of "Boss01" gives "petboss01.prefab".
    /// </summary>
    public IEnumerator LoadBoss(string petID)
    {
        var bossCharaId = petID;
        AssetBundle petsBundle = AssetsManager.LoadPet(bossCharaId);
        if (petsBundle != null)
        {
            string assetsPath = "pet" + bossCharaId.ToLower() + ".prefab";
            Utility.Log("Assets path: " + assetsPath);

            AssetBundleRequest request = petsBundle.LoadAssetAsync(assetsPath, typeof(GameObject));
            yield return request;
            GameObject petObj = (GameObject)Instantiate(request.asset);
            if (petObj != null)
            {
                petObj.transform.parent = this.bossPanel.transform;
                petObj.transform.Reset();
                petObj.SetActive(true);
                // Every MeshRenderer under the model gets the Spine/Skeleton shader on its shared
                // materials.
                var shader = Shader.Find("Spine/Skeleton");
                foreach (var meshR in petObj.GetComponentsInChildren<MeshRenderer>())
                {
                    for (int i = 0; i < meshR.sharedMaterials.Length; i++)
                    {
                        meshR.sharedMaterials[i].shader = shader;
                    }
                }

                SkeletonAnimation petSkeleton = petObj.GetComponentInChildren<SkeletonAnimation>();
                // Queues a looping "Idle" animation on track 0.
                petSkeleton.state.AddAnimation(0, "Idle", true, 0);

                var mesh = petSkeleton.gameObject.GetComponent<MeshRenderer>();
                // The mesh takes the panel's sorting order so the Spine model draws in the same
                // layer as the popup's NGUI widgets.
                mesh.sortingOrder = this.bossPanel.sortingOrder;
            }
        }
    }
    #endregion

    #region Actions

    /// <summary>
    /// Raises the click add ticket button event.
    /// </summary>
    public void OnClickAddTicketBtn()
    {
        // An id of -1 is handled as the event being over: a notice is shown and the popup closes
        // when it is dismissed.
        if (SubspaceManager.CurrentSubspaceId() == -1)
        {
            Utility.ShowAlertMessageBox(Localization.Get("Notice"), Localization.Format("EventIsEnd"),"", OnClose);
            return;
        }

        var popup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/SubspaceEvent/SubspaceShopPopup") as GameObject, false).GetComponent<SubspaceShopPopup>();
        popup.eventId = SubspaceManager.CurrentSubspaceId();
        popup.eventItemType = RewardType.Item;
        popup.eventItemId = SubspaceManager.CurrentSubspaceSetting().bossTicketId;
        popup.gemPackages = SubspaceManager.GetGemPackage();
        popup.goldPackages = SubspaceManager.GetNutakuGoldPackage();
        // When the shop closes, the ticket count and the cost colour are worked out again from the
        // player's current assets: red with no effect when short, white with an outline when
        // enough.
        popup.onCloseDelegate = delegate
        {
            this.ticketQtyLabel.text = SubspaceManager.UserBossTicketQty().ToString();
            // Update Cost Qty
            if (MainGameController.RunningGame.playerInfo.HasEnoughAsset(this.cost) == false)
            {
                this.costQtyLabel.color = Color.red;
                this.costQtyLabel.effectStyle = UILabel.Effect.None;
            }
            else
            {
                this.costQtyLabel.color = Color.white;
                this.costQtyLabel.effectStyle = UILabel.Effect.Outline;
            }
        };
    }

    /// <summary>
    /// Raises the click enter button event.
    /// </summary>
	public void OnClickEnterBtn()
    {
        if (SubspaceManager.CurrentSubspaceId() == -1)
        {
            Utility.ShowAlertMessageBox(Localization.Get("Notice"), Localization.Format("EventIsEnd"), "", OnClose);
            return;
        }

        // The cost is checked only when the battle needs unlocking and a cost was stored in
        // SetData. In every other case the player goes straight to battle.
        if (battleObj.Meta.NeedUnlock == true)
        {
            if (this.cost != null)
            {
                if (!MainGameController.RunningGame.playerInfo.HasEnoughAsset(cost))
                {
                    PopupAlert.ShowAlertMessage(Localization.Get("BossTicketNoEnough"), 2.0f, "ff0000", 10002, false);
                    // After the shortage alert, the shop opens one second later. AddTo(this) ties
                    // the timer to this component, so it is disposed if the popup is destroyed
                    // first.
                    Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(x =>
                    {
                        OnClickAddTicketBtn();
                    }).AddTo(this);
                    return;
                }

                // Confirming the dialog, which shows the cost, starts the unlock request.
                Utility.ShowConfirmUnlockDialog(Localization.Get("unlockMsg"), Localization.Get("unlock"), cost, () => OnConfirmUnlockClicked());
            } else {
                this.EnterBattle();
            }
        } else {
            this.EnterBattle();
        }
    }

    /// <summary>
    /// Raises the confirm unlock clicked event.
    /// </summary>
    private void OnConfirmUnlockClicked()
    {
        // Posts the battle id to the unlock endpoint. On success it hides the loading indicator,
        // logs the unlock with the event id and difficulty, and enters the battle. On failure it
        // only hides the indicator, and the popup stays open.
        var param = new Hashtable();
        param.Add("battle_id", battleObj.BattleId);

        Utility.showLoadingIndicator(false, 0.5f);
        APIRequest.APICall(APIPath.UnlockBattle, NetworkHandler.HTTP_METHOD_POST, param,
            (node) =>
            {
                Utility.hideHalfLoadingIndicator();
                UserActivityStream.Instance.UnlockSubspaceBoss(SubspaceManager.CurrentSubspaceId().ToString(), difficulty.ToString());
                this.EnterBattle();
            },
            () => { Utility.hideHalfLoadingIndicator(); }
        );
    }

    /// <summary>
    /// Enters the battle.
    /// </summary>
    public void EnterBattle()
    {
        var playerData = MainGameController.RunningGame.playerInfo;

        Hashtable param = new Hashtable();
        // "complete" tells whether the player has already cleared this battle. "stage" passes
        // along the stage object stored by SetData.
        param.Add("complete", playerData.IsCompleteBattle(battleObj.BattleId));
        param.Add("stage", this.stageObj);
        ToolTip.hiddenToolTip();
        GameEngine_Battle.BattleManager.PrepareBattle(battleObj, param);

        FriendSelectionPage.PushPage(battleObj);

        // The popup closes last, after the battle has been prepared and the friend-selection page
        // pushed.
        this.OnClose();
    }
    #endregion
}
