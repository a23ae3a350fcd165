/*
 * Trial screen for death matches: it lists opponents and shows the remaining challenges, refresh
 * and refill purchases, and the total-win reward bar. Setup has to run first because it assigns
 * manager, which every other method reads. When the mode is unlocked and open, Setup requests
 * opponents, and they arrive in SetOpponentList, which feeds the scroll pool. Otherwise the
 * controls are hidden and a lock message explains why. Each purchase goes through a confirm
 * dialog, calls back into the manager, and then refreshes the labels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeathMatchTrialMatchPage : MonoBehaviour
{
	public DeathMatchManager manager;

	public UILabel m_LabelChallenge;

	public UILabel m_LabelChallengeRemain;

	public UIButton m_BtnRefresh;

	public UIButton m_BtnRefillChallengeLimit;

	public UIScrollModule scrollModule;

	public UILabel refreshOpponentCostLabel;

	public UILabel freeRefreshOpponentLabel;

	public DeathMatchWinExchangeBar exchangeBar;

	public UILabel hadNotUnlockMessageLabel;

	public GameObject hadNotUnlockBorad;

	public void Setup()
	{
		this.manager = DeathMatchManager.instance;
		// The scroll pool holds 5 reusable cells, and UpdateOpponentCell fills each one whenever
		// it is bound to an opponent.
		base.StartCoroutine(this.scrollModule.initPool(5, new UIScrollModule.OnCellUpdate(this.UpdateOpponentCell), 1, 2));
		this.m_LabelChallenge.text = Localization.Get("challengeRemain") + ":";
		this.AdjustChallengeRemain();
		// The else branch below turns the board on again whenever either flag is false, so it
		// shows in every locked or closed case.
		hadNotUnlockBorad.SetActive(!manager.IsUnLock && !manager.IsOpen);
		if (manager.IsUnLock && manager.IsOpen)
		{
			this.manager.GetOpponent(false, new Action<List<DeathMatchPlayer>>(this.SetOpponentList));
		}
		else
		{
			this.m_LabelChallenge.gameObject.SetActive(false);
			this.m_BtnRefresh.gameObject.SetActive(false);
			this.m_BtnRefillChallengeLimit.gameObject.SetActive(false);
			this.exchangeBar.gameObject.SetActive(false);
			this.hadNotUnlockBorad.SetActive(true);
			if (!this.manager.IsUnLock)
			{
				// Not unlocked takes precedence over not open. Both messages are formatted with
				// unlockRank.
				this.hadNotUnlockMessageLabel.text = Localization.Format("unlock_require_18", new object[] { this.manager.unlockRank });
			}
			else if (!this.manager.IsOpen)
			{
				this.hadNotUnlockMessageLabel.text = Localization.Format("DeathMatchIsNoStart", new object[] { this.manager.unlockRank });
			}
		}
		exchangeBar.SetRewardBoxData();
	}

	public void UpdateOpponentCell(GameObject go, object data)
	{
		DeathMatchPlayerCell component = go.GetComponent<DeathMatchPlayerCell>();
		DeathMatchPlayer opponent = data as DeathMatchPlayer;
		component.SetupPlayerData(opponent, false);
		// The click first asks the manager for the opponent's details, then shows the team detail
		// for the cell's opponent.
		component.onClickCell = delegate(object cellObj)
		{
			this.manager.GetOpponentDetail(opponent.uid, delegate(DeathMatchPlayer opponentDetail)
			{
				this.manager.ShowPlayerTeamDetail(opponent, false);
			});
		};
	}

	public void UpdateRefreshLabel()
	{
		// The cost label shows only when a refresh is allowed but not free, and the free label
		// whenever a refresh is free. With no refresh allowed, the button is hidden.
		this.refreshOpponentCostLabel.transform.parent.gameObject.SetActive(!this.manager.CanFreeRefreshOpponent && this.manager.CanRefreshOpponent);
		this.freeRefreshOpponentLabel.transform.gameObject.SetActive(this.manager.CanFreeRefreshOpponent);
		this.refreshOpponentCostLabel.text = this.manager.refreshCost.ToString();
		this.m_BtnRefresh.gameObject.SetActive(this.manager.CanRefreshOpponent);
	}

	public void AdjustChallengeRemain()
	{
		// Remaining is challengeMax minus challengeCount, wrapped in an NGUI colour tag. Example:
		// max 5, count 2 gives "[B1FF00]3[-]/5".
		this.m_LabelChallengeRemain.text = "[B1FF00]" + (this.manager.challengeMax - this.manager.challengeCount) + "[-]/" + this.manager.challengeMax;
		this.m_BtnRefillChallengeLimit.gameObject.SetActive(this.manager.CanRefillChallenge);
	}

	public void SetOpponentList(List<DeathMatchPlayer> opponentList)
	{
		this.UpdateRefreshLabel();
		this.AdjustChallengeRemain();
		// A null or empty result leaves the scroll list as it was; the labels are refreshed in
		// either case.
		if (opponentList != null && opponentList.Count > 0)
		{
			// Highest point first. The players are then copied into a List<object> because
			// SetDataList takes untyped data.
			opponentList.Sort((DeathMatchPlayer x, DeathMatchPlayer y) => y.point.CompareTo(x.point));
			List<object> list = new List<object>();
			for (int i = 0; i < opponentList.Count; i++)
			{
				list.Add(opponentList[i]);
			}
			this.scrollModule.SetDataList(list, false, 0);
		}
	}

	public void OnBtnRefreshClick()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		// The shown price drops to 0 when a free refresh is available. The refresh request is sent
		// only after the player confirms.
		Utility.ShowConfirmPurchaseDialog(Localization.Get("notice"), Localization.Get("refreshDeathMatchOpponentMessage"), RewardType.Gem, (!this.manager.CanFreeRefreshOpponent) ? this.manager.refreshCost : 0, string.Empty, delegate()
		{
			Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("refreshPVPOpponentContent"), "", null, NGUIText.Alignment.Center, 0);
			this.manager.GetOpponent(true, new Action<List<DeathMatchPlayer>>(this.SetOpponentList));
		}, null, true);
	}

	public void OnBtnRefillClick()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		// Gems buy refills while any remain; otherwise the player is pointed to the VIP screen for
		// more purchase chances.
		if (this.manager.CanRefillChallenge)
		{
			Utility.ShowConfirmPurchaseDialog(Localization.Get("DeathMatch_Popup_Buy_Challenge"), Localization.Get("DeathMatch_Popup_Buy_Challenge_Confirm"), RewardType.Gem, this.manager.refillCost, string.Empty, delegate()
			{
				this.OnConfirmRefillCLick();
			}, null, true);
		}
		else
		{
			Utility.ShowConfirmVIPDialog(Localization.Get("notice"), Localization.Get("outOfPurchaseChances"), delegate()
			{
				NavBar.Instance.navTopBar.OnVIPButtonClick();
			}, null, true);
		}
	}

	private void OnConfirmRefillCLick()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		this.manager.RefillChallengeCount(new Action(this.OnSuccessRefill));
	}

	private void OnSuccessRefill()
	{
		this.AdjustChallengeRemain();
		PopupAlert.ShowAlertMessage(Localization.Get("popup_refill_success"), 2f, "FFFFFFFF", 10002, false);
	}
}
