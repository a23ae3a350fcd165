/*
 * Shows total death-match wins on a progress bar with a row of claimable reward boxes.
 * SetRewardBoxData copies each reward tier from DeathMatchManager onto the box at the same index
 * and uses the last mapped tier's winCount as the bar's full value. Setting CurrentWinCount then
 * moves the bar and updates the label. Clicking a box opens a popup for that tier, and a
 * successful claim marks the box as opened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeathMatchWinExchangeBar : MonoBehaviour
{
	private const int MAX_DONATE_REWARD_STAGE = 4;

	[SerializeField]
	protected UIProgressBar m_ProgressBar;

	[SerializeField]
	protected UILabel m_WinCount;

	[SerializeField]
	protected List<RewardBoxModule> m_BoxList;

	[SerializeField]
	protected GameObject m_PopupPref;

	private int _winCount;

	/// <summary>
	/// Full-bar win count. It starts at 160 until SetRewardBoxData replaces it with a tier's
	/// winCount.
	/// </summary>
	private int maxTotalWin = 160;

	/// <summary>
	/// Received wins over available: a claimed tier shows as Opened even though it is also
	/// available.
	/// </summary>
	private RewardBoxModule.RewardBoxState getState(bool available, bool received)
	{
		RewardBoxModule.RewardBoxState result = RewardBoxModule.RewardBoxState.Closed;
		if (received)
		{
			result = RewardBoxModule.RewardBoxState.Opened;
		}
		else if (available)
		{
			result = RewardBoxModule.RewardBoxState.Reached;
		}
		return result;
	}

	private void Awake()
	{
	}

	/// <summary>
	/// Each call adds 2 to the box panel's sorting order and 1 to every particle's order, so
	/// repeated calls keep raising them.
	/// </summary>
	public void DidAppear()
	{
		this.m_BoxList[0].transform.parent.GetComponent<UIPanel>().sortingOrder += 2;
		for (int i = 0; i < this.m_BoxList.Count; i++)
		{
			ParticleSystemRenderer component = this.m_BoxList[i].m_Particle.GetComponent<ParticleSystemRenderer>();
			component.sortingOrder++;
		}
	}

	public int CurrentWinCount
	{
		get
		{
			return this._winCount;
		}
		set
		{
			this._winCount = value;
			this.SetProgressBar(this._winCount);
			this.m_WinCount.text = this._winCount.ToString();
		}
	}

	public void SetProgressBar(int value)
	{
		// Example: 40 wins with a max of 160 gives 0.25. Values above the max give a fraction
		// above 1.
		this.m_ProgressBar.value = 1f * (float)value / (float)this.maxTotalWin;
	}

	public void SetRewardBoxData()
	{
		// This also adds 2 to the panel's sorting order on every call, in addition to DidAppear.
		this.m_BoxList[0].transform.parent.GetComponent<UIPanel>().sortingOrder += 2;
		List<DeathMatchTotalWinReward> totalWinRewardList = DeathMatchManager.instance.totalWinRewardList;
		if (totalWinRewardList != null && totalWinRewardList.Count > 0)
		{
			for (int i = 0; i < totalWinRewardList.Count; i++)
			{
				DeathMatchTotalWinReward deathMatchTotalWinReward = totalWinRewardList[i];
				// Tiers beyond the number of boxes are skipped and do not affect maxTotalWin.
				if (this.m_BoxList.Count > i)
				{
					this.m_BoxList[i].m_Particle.GetComponent<ParticleSystemRenderer>().sortingOrder = 5;
					this.m_BoxList[i].ID = deathMatchTotalWinReward.id;
					this.m_BoxList[i].LabelString = deathMatchTotalWinReward.winCount.ToString();
					this.m_BoxList[i].onRewardBoxDelegateClicked = new RewardBoxModule.RewardBoxClickedDelegate(this.OnRewardBoxClicked);
					this.m_BoxList[i].isLast = (i + 1 == this.m_BoxList.Count);
					this.m_BoxList[i].BoxState = this.getState(deathMatchTotalWinReward.isAvailable, deathMatchTotalWinReward.isClaimed);
					// Tiers are processed in order, so the last tier that has a box sets the
					// full-bar value.
					this.maxTotalWin = deathMatchTotalWinReward.winCount;
				}
			}
		}
		else
		{
			for (int j = 0; j < this.m_BoxList.Count; j++)
			{
				this.m_BoxList[j].ID = 0;
				this.m_BoxList[j].LabelString = "";
				this.m_BoxList[j].BoxState = this.getState(false, false);
			}
		}
		// Set last so the bar is scaled by the maxTotalWin just computed.
		this.CurrentWinCount = DeathMatchManager.instance.ownPlayer.totalWin;
	}

	private void OnRewardBoxClicked(int boxID)
	{
		List<DeathMatchTotalWinReward> totalWinRewardList = DeathMatchManager.instance.totalWinRewardList;
		if (totalWinRewardList != null && totalWinRewardList.Count > 0)
		{
			// The box ID is the tier's id, used here as a 1-based position, so tier ids are
			// expected to run 1, 2, 3 in list order.
			DeathMatchTotalWinReward rewardSetting = totalWinRewardList[boxID - 1];
			GameObject gameObject = CommonMethod.ShowPopUpPage(this.m_PopupPref, false);
			DeathMatchWinRewardPopup component = gameObject.GetComponent<DeathMatchWinRewardPopup>();
			component.OnDeathMatchWinRewardClaimed = new DeathMatchWinRewardPopup.DeathMatchWinRewardClaim(this.OnRewardClaimed);
			component.SetupPageDetail(rewardSetting);
		}
	}

	private void OnRewardClaimed(int rewardID)
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.reward_getOnce);
		// Same 1-based mapping as OnRewardBoxClicked, now used to index the box.
		int num = rewardID - 1;
		this.m_BoxList[num].BoxState = this.getState(true, true);
	}
}
