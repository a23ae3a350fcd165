/*
 * Drives one training-item slot on a companion training page. SetupItem binds the slot to a
 * training setting and a companion, loads the icon, and subscribes the quantity and free-use
 * labels to player data. Holding the slot (OnPress) starts a half-second repeating timer. Each
 * tick deducts one item and one training energy locally, applies the loyalty, level and
 * skill-point gain, and sends the train request, undoing the local changes if that request errors.
 * OnRelease disposes the timer; when the item or energy is missing, a press instead opens a
 * purchase, redirect or top-up path.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UniRx;
using ServerEvent;
using SimpleJSON;
using ServerConstant;

public class CompanionTrainItem : MonoBehaviour
{
	/// <summary>
	/// Emits the training setting on every timer tick that passes the item and energy check,
	/// including ticks where the companion is already at max level and nothing is trained.
	/// </summary>
	public Subject<CompanionTrainingSetting> OnTrainSuccess = new Subject<CompanionTrainingSetting>();

	public ImageFromFile itemIcon;

	public UILabel quantityLabel;

	public UILabel freeUseLabel;

    public Vector2 mousePosition = Vector2.zero;

	CompanionItemSetting itemSetting;

	CompanionTrainingSetting trainInfo;

	CompanionTrainingPage trainPage;

    string companionId;

	/// <summary>
	/// Record fetched once in SetupItem; the press timer checks max level against it, while
	/// ApplyItemEffect looks the record up again by companionId.
	/// </summary>
	UserCompanionRecord userRecrod;

	//ToolTip
	UICamera.MouseOrTouch touch;

	//Item effect cost
	public int itemused;

	/// <summary>
	/// Remaining free uses for slot 1: the progression's free-train allowance minus the count
	/// already used. It stays 0 for other slots and is recomputed at press start and again after
	/// each tick's local changes.
	/// </summary>
	public int freeCharge;

    /// <summary>
    /// Subscription to the repeating press timer; it is non-null only while a hold is in progress.
    /// </summary>
    IDisposable pressStream;

    /// <summary>
    /// A press within pressDuration (0.5 s) of the last accepted press is ignored; e.g. a press at
    /// 10.2 s after one at 10.0 s returns without starting a timer.
    /// </summary>
    float lastPressTime;

    float lastReleaseTime;

    float pressDuration = 0.5f;

    /// <summary>
    /// Handle kept so onReleased can stop a tooltip that is still pending.
    /// </summary>
    Coroutine showToolTips = null;

    /// <summary>
    /// True only during the two companion tutorial steps; during them, a missing or empty item
    /// makes a press do nothing instead of opening dialogs.
    /// </summary>
    bool IsDoingTutorial()
    {
        TutorialStepID tutorialStepId = TutorialManager.CurrentTutorial.CurrentTutorialStep();

        return tutorialStepId == TutorialStepID.CompanionAnimationCriteriaView || tutorialStepId == TutorialStepID.CompanionTrainItemUsed;
    }

    /// <summary>
    /// Must run before any press or tooltip, since those read trainInfo, companionId and
    /// userRecrod. Item data comes from the player's inventory, falling back to the server's base
    /// item catalogue for the icon. If neither has it, setup stops after storing the fields, with
    /// no labels set and no subscriptions made.
    /// </summary>
    public void SetupItem(CompanionTrainingSetting trainInfo, string companionId, CompanionTrainingPage trainpage)
    {
        this.companionId = companionId;
        userRecrod = CompanionManager.Instance.UserCompanions[companionId];
        itemSetting = InfoManagerOf<CompanionItemSetting>.instance.Get(trainInfo.itemId);
		this.trainInfo = trainInfo;
        trainPage = trainpage;

        PlayerData playerData = MainGameController.RunningGame.playerInfo;

        ItemData itemData = null;
        if (!MainGameController.RunningGame.playerInfo.itemDict.TryGetValue(trainInfo.itemId, out itemData))
        {
            if (!ServerSettingManager.Instance.dict_AllItemBaseInfo.TryGetValue(trainInfo.itemId, out itemData))
            {
                return;
            }
        }
        itemIcon.filePath = itemData.ItemIconPath;
        itemIcon.LoadTex();
        UpdateQuantity();

        // Only slot 1 has free uses; e.g. an allowance of 3 with 1 used shows 2 remaining, and the
        // label is hidden once the remainder is 0 or below.
        if (trainInfo.slot == 1)
        {
            playerData.companionFreeTrainCount.Subscribe(freeCount =>
            {
                int freeRemain = playerData.GetCurrentProgressionSetting().companionFreeTrain - freeCount;
                freeUseLabel.text = Localization.Format("freeTrainRemain", freeRemain);
                freeUseLabel.gameObject.SetActive(freeRemain > 0);
            }).AddTo(this);
        }
        else
        {
            freeUseLabel.gameObject.SetActive(false);
        }

        // AddTo ties each subscription to this component's lifetime; the quantity refreshes on
        // every item-modified event.
        playerData.PlayerItemModified.Subscribe(x => UpdateQuantity()).AddTo(this);
    }

    /// <summary>
    /// Shows the inventory count, red when it is zero or less and white otherwise; an item absent
    /// from the inventory shows "0" in red.
    /// </summary>
    private void UpdateQuantity()
    {
        ItemData itemData = null;
        if (MainGameController.RunningGame.playerInfo.itemDict.TryGetValue(trainInfo.itemId, out itemData))
        {
            if (itemData.ItemQTY <= 0)
            {
                quantityLabel.color = Color.red;
            }
            else
            {
                quantityLabel.color = Color.white;
            }
            quantityLabel.text = itemData.ItemQTY.ToString();
        }
        else
        {
            quantityLabel.color = Color.red;
            quantityLabel.text = "0";
        }
    }

	public void OnPress()
	{
		// Disposing any running timer first keeps a new press from leaving two timers running.
		if (pressStream != null) {
			pressStream.Dispose ();
			pressStream = null;
		}

		if (Time.time - lastPressTime < pressDuration) {
			return;
		}
		lastPressTime = Time.time;

        // The gem price defaults to 100, and a localized "companion_item_price" that parses as an
        // integer replaces it. That parse also picks the no-item path: the purchase dialog when it
        // parses, an alert plus asset redirect when it does not.
        int gemPrice = 100;
        string s_priceFromlanguage = Localization.Get("companion_item_price");
        int iceamt=0;
        bool isInt = int.TryParse(s_priceFromlanguage,out iceamt);
        if (isInt) gemPrice = iceamt;


        ItemData itemData;
        if(!MainGameController.RunningGame.playerInfo.itemDict.TryGetValue(trainInfo.itemId, out itemData))
        {
            if (IsDoingTutorial())
            {
                return;
            }
            else
            {
                if (!isInt)
                {
                    PopupAlert.ShowAlertMessage(Localization.Get("NoTrainItem"), 2f, "ff0000", 10002, false);
                    Utility.ShowAssetRedirect(RewardType.Item, trainInfo.itemId, null);
                    return;
                }
                else
                {
                    Utility.ShowConfirmPurchaseDialog(Localization.Get("notice"),
                        Localization.Get("companion_item_confirm"), RewardType.Gem, gemPrice, "",
                        PurchaseTrainItem, null);
                    return;
                }


            }
        }

        // An item that is missing from the inventory and one with a quantity below 1 are handled
        // the same way.
        if (itemData.ItemQTY < 1)
        {
            if (IsDoingTutorial())
            {
                return;
            }
            else
            {
                if (!isInt)
                {
                    PopupAlert.ShowAlertMessage(Localization.Get("NoTrainItem"), 2f, "ff0000", 10002, false);
                    Utility.ShowAssetRedirect(RewardType.Item, trainInfo.itemId, null);
                    return;
                }
                else
                {
                    Utility.ShowConfirmPurchaseDialog(Localization.Get("notice"),
                        Localization.Get("companion_item_confirm"), RewardType.Gem, gemPrice, "",
                        PurchaseTrainItem, null);
                    return;
                }
            }
        }
        //監測體力
        if (MainGameController.RunningGame.playerInfo.GetTrainEnergy() < 1)
		{
			PopupAlert.ShowAlertMessage(Localization.Get("NoTrainEnergy"), 2f, "ff0000", 10002, false);
            // With no training energy, the alert shows first and the top-up page opens one second
            // later through the coroutine.
            StartCoroutine(showTheTopupTrainPoint());
			return;
		}

		itemused = 0;
		freeCharge = 0;
		if (trainInfo.slot == 1)
		{
			PlayerData playerData = MainGameController.RunningGame.playerInfo;
			freeCharge = playerData.GetCurrentProgressionSetting().companionFreeTrain - playerData.companionFreeTrainCount.Value;
		}

        // The timer fires immediately and then every 0.5 s. With 3 items and ample energy, ticks
        // at 0, 0.5 and 1.0 s train, and the 1.5 s tick finds no items and ends the hold through
        // OnRelease.
        pressStream = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(0.5)).Subscribe(x =>
        {
            if(itemData.ItemQTY<1 || MainGameController.RunningGame.playerInfo.GetTrainEnergy() < 1)
            {
                OnRelease();
                return;
            }
            // Items and energy are spent only below max level; at max level a tick consumes
            // nothing, but OnTrainSuccess still fires.
            if (!CompanionSettingHelper.ReachMaxLevel(userRecrod))
            {
                //扣除道具     
                itemData.ItemQTY -= 1;

                //应用道具效果
                UserCompanionRecord companion = CompanionManager.Instance.UserCompanions[companionId];
                // Values are snapshotted before ApplyItemEffect so that the gains can be
                // subtracted on error; e.g. loyalty going from 40 to 55 records a gain of 15.
                int levelBefore = companion.level.Value;
                int loyaltyBefore = companion.loyalty.Value;
                int skillPointBefore = companion.skillPoint.Value;
                ApplyItemEffect();
                int levelGain = companion.level.Value - levelBefore;
                int loyaltyGain = companion.loyalty.Value - loyaltyBefore;
                int skillPointGain = companion.skillPoint.Value - skillPointBefore;
                UpdateQuantity();

                //体力消耗
                bool flag_energyConsume = true;

                //特殊道具需要无视训练体力消耗
                string s_npc_add_emotion_energy = "2005003";
                // Energy is not deducted for this one item id, and that exemption applies only
                // when the localized price parsed.
                if (isInt && itemData.Item_id.Equals(s_npc_add_emotion_energy))
                {
                    flag_energyConsume = false;
                }
                if (flag_energyConsume)
                {
                    MainGameController.RunningGame.playerInfo.companionTrainEnergy.SetValueAndForceNotify(MainGameController.RunningGame.playerInfo.companionTrainEnergy.Value - 1);
                }

                //计算免费次数
                if (trainInfo.slot == 1)
                {
                    PlayerData playerData = MainGameController.RunningGame.playerInfo;
                    freeCharge = playerData.GetCurrentProgressionSetting().companionFreeTrain - playerData.companionFreeTrainCount.Value;
                }

                itemused = 1;
                // The fourth argument is itemused minus remaining free uses, floored at 0. With 2
                // free uses it is 0; with none it is 1. On a request error the local changes of
                // this tick are undone.
                CompanionManager.Instance.TrainCompanion(companionId, trainInfo.slot, trainInfo.itemId,
                    Mathf.Max(itemused - freeCharge, 0), itemused).DoOnError(ex => {
                        itemData.ItemQTY += 1;
                        if (flag_energyConsume)
                        {
                            MainGameController.RunningGame.playerInfo.companionTrainEnergy.SetValueAndForceNotify(MainGameController.RunningGame.playerInfo.companionTrainEnergy.Value + 1);
                        }
                        companion.level.Value -= levelGain;
                        companion.loyalty.Value -= loyaltyGain;
                        companion.skillPoint.Value -= skillPointGain;
                        UpdateQuantity();
                    }).
                        CatchIgnore().
                        Subscribe(result => {
        					UpdateQuantity();
            });
            }
			OnTrainSuccess.OnNext(trainInfo);
        });
    }

    /// <summary>
    /// Waits one second so the energy alert shows before the page opens its top-up flow.
    /// </summary>
    IEnumerator showTheTopupTrainPoint()
    {
        yield return new WaitForSeconds(1.0f);
        trainPage.OnTopupTrainPoint();
    }

    /// <summary>
    /// Stops the hold timer and returns at once if none is running. The release time is recorded
    /// only when at least pressDuration has passed since the previous recorded release.
    /// </summary>
    public void OnRelease()
    {
        if (pressStream != null)
        {
            pressStream.Dispose();
            pressStream = null;
        }
        else
        {
             return;
        }

        if (Time.time - lastReleaseTime < pressDuration)
        {
            return;
        }
        lastReleaseTime = Time.time;
    }

	public void OnClick()
	{
    }

    /// <summary>
    /// The loyalty gain is the progression's extra training loyalty plus the setting's loyalty
    /// reward. Below max level, reaching the next level's total requirement raises the level by
    /// exactly one; e.g. loyalty 90 plus a gain of 15 against a requirement of 100 gives the next
    /// level and loyalty 105. Skill points are added whatever the level.
    /// </summary>
    void ApplyItemEffect()
    {
        UserCompanionRecord userCompanion = CompanionManager.Instance.UserCompanions[companionId];
        int loyalty = MainGameController.RunningGame.playerInfo.GetCurrentProgressionSetting().companionTrainingExtraLoyalty + trainInfo.loyaltyReward;


        if (!CompanionSettingHelper.ReachMaxLevel(userCompanion))
        {
            if (userCompanion.loyalty.Value + loyalty >= CompanionSettingHelper.NextLevelTotalExpRequired(userCompanion))
            {
                userCompanion.level.Value += 1;
            }
            userCompanion.loyalty.Value += loyalty;
        }
        userCompanion.skillPoint.Value += trainInfo.skillPointReward;
    }

    /// <summary>
    /// Posts the purchase with a fixed gem_cost of 100. On success it shows the alert and refreshes
    /// the quantity; on failure it only hides the loading indicator.
    /// </summary>
    void PurchaseTrainItem()
    {
        string requestUrl = "user/purchase_companion_item";

        Hashtable data = new Hashtable();
        data.Add("gem_cost", 100);

        APIRequest request = new APIRequest(requestUrl, NetworkHandler.HTTP_METHOD_POST, data);

        Utility.showLoadingIndicator(false, 0.5f);
            APIRequester.Instance.SendAPIRequestWithResponse(request, (responseNode) =>
            {
                Utility.hideHalfLoadingIndicator();
                PopupAlert.ShowAlertMessage(Localization.Get("purchaseSuccess"), 2f, "ff0000", 10002, false);
                UpdateQuantity();
            }, (www, error) =>
            {
                Utility.hideHalfLoadingIndicator();
            });
    }

    #region Tooltip
    /// <summary>
    /// Captures the mouse position and the current touch, which the coroutine later uses to anchor
    /// the tooltip.
    /// </summary>
    public void ShowToolTips()
    {
        mousePosition = Input.mousePosition;
        touch = UICamera.currentTouch;
        showToolTips = StartCoroutine(showToolTip());
    }

    IEnumerator showToolTip()
    {
        yield return new WaitForSeconds(0);
        ItemData itemData;
        ServerSettingManager.Instance.dict_AllItemBaseInfo.TryGetValue(trainInfo.itemId, out itemData);
        if (itemData != null)
        {
            string content = "";
            // Each reward line is added only when its reward is positive; e.g. loyalty 10 with 0
            // skill points gives the loyalty line alone. The shown loyalty excludes the
            // progression's extra loyalty.
            if (trainInfo.loyaltyReward > 0)
            {
                content += Localization.Get("loyaltyReward") + trainInfo.loyaltyReward;
            }

            if (trainInfo.skillPointReward > 0)
            {
                content += "\n" + Localization.Get("skillPointReward") + trainInfo.skillPointReward;
            }

            ToolTip.showToolTip(touch.current.GetComponent<UIWidget>(), touch, itemData.ItemName, -1,
            content, 410, NGUIText.Alignment.Left, 0);
        }
        else
        {
            // Items missing from the base catalogue get a placeholder tooltip.
            ToolTip.showToolTip(touch.current.GetComponent<UIWidget>(), touch, "null", 999,
           "Item Not Found", 410, NGUIText.Alignment.Left, 0);
        }
    }

    /// <summary>
    /// Stops the pending tooltip coroutine and hides the shared tooltip if one exists.
    /// </summary>
    public void onReleased()
    {
        if (showToolTips != null)
            StopCoroutine(showToolTips);
        StopCoroutine(showToolTip());
        if (ToolTip.sharedToolTip != null)
            ToolTip.hiddenToolTip();
    }
    #endregion
}
