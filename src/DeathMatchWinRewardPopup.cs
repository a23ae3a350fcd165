/*
 * Popup that lists one win-reward tier's items and offers a claim button. SetupPageDetail builds
 * the icons, stores the tier id and sets the button from the claimed and available flags.
 * OnBtnClaimClicked sends the claim, and OnSuccessClaim disables the button, plays a level-up
 * effect and reports the id through OnDeathMatchWinRewardClaimed.
 */
using System;
using UnityEngine;

public class DeathMatchWinRewardPopup : PopupPageContainer
{
	public DeathMatchWinRewardPopup.DeathMatchWinRewardClaim OnDeathMatchWinRewardClaimed;

	public UIGrid rewardGird;

	public UISprite board;

	[SerializeField]
	protected UILabel _LabelClose;

	[SerializeField]
	protected UILabel _LabelClaim;

	[SerializeField]
	protected UIButton m_BtnClaim;

	private int _rewardID;

	protected override void Start()
	{
		base.Start();
		this.TitleLabel.text = Localization.Get("claim_reward");
	}

	public void SetupPageDetail(DeathMatchTotalWinReward rewardSetting)
	{
		if (rewardSetting != null)
		{
			this._rewardID = rewardSetting.id;
			for (int i = 0; i < rewardSetting.rewards.Count; i++)
			{
				// Each reward gets a fresh icon instance under the grid, scaled to 0.9.
				RewardIconController component = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Common/RewardIconPrefab")) as GameObject).GetComponent<RewardIconController>();
				component.SetupRewardData(rewardSetting.rewards[i]);
				component.transform.parent = this.rewardGird.transform;
				component.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
				component.name = "RewardIcon_" + i;
			}
			// Three icons per row. Height is 160 plus 100 per row, with a partial row rounded up.
			// Example: 7 rewards give 3 rows, so 160 + 300 = 460, at a fixed width of 984.
			this.board.SetDimensions(984, 160 + (rewardSetting.rewards.Count / 3 + ((rewardSetting.rewards.Count % 3 != 0) ? 1 : 0)) * 100);
			bool isClaimed = rewardSetting.isClaimed;
			bool isAvailable = rewardSetting.isAvailable;
			// Claimed wins over available. An unclaimed, unavailable tier keeps the "claim" text
			// but has the button disabled.
			if (isClaimed)
			{
				this.m_BtnClaim.isEnabled = false;
				this._LabelClaim.text = Localization.Get("claimedAlready");
			}
			else if (isAvailable)
			{
				this.m_BtnClaim.isEnabled = true;
				this._LabelClaim.text = Localization.Get("claim");
			}
			else if (!isClaimed && !isAvailable)
			{
				this.m_BtnClaim.isEnabled = false;
				this._LabelClaim.text = Localization.Get("claim");
			}
		}
	}

	public void OnBtnClaimClicked()
	{
		// _rewardID stays 0 until SetupPageDetail runs with a reward, and in that case no claim is
		// sent.
		if (this._rewardID != 0)
		{
			DeathMatchManager.instance.ClaimTrialWinReward(this._rewardID, new Action(this.OnSuccessClaim));
		}
	}

	public void OnSuccessClaim()
	{
		Utility.hideHalfLoadingIndicator();
		this.m_BtnClaim.isEnabled = false;
		this._LabelClaim.text = Localization.Get("claimedAlready");
		Lvup lvup = UnityEngine.Object.Instantiate<Lvup>(Resources.Load<Lvup>("Prefabs/Other/LvUp"));
		// Render order 1000 lifts the level-up effect above the popup.
		Utility.ResetRenderOrder(lvup.gameObject, 1000, true);
		lvup.Init(base.transform, 1f);
		lvup.Play();
		if (this.OnDeathMatchWinRewardClaimed != null)
		{
			this.OnDeathMatchWinRewardClaimed(this._rewardID);
		}
	}

	public override void OnClose()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_cancel);
		base.OnClose();
	}

	private enum RecordTab
	{
		Offence,
		Defence
	}

	public delegate void DeathMatchWinRewardClaim(int rewardID);
}
