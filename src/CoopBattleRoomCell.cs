/*
 * One row in the coop battle lobby. ImportBattleNode builds a BattleObject from the JSON node and
 * fills in stars, the chapter label, the name, up to four reward icons and the AP cost. In
 * CreateRoom mode it also sets the owner, message and member slots; otherwise it may set an
 * end-time label. PageMode must be set before the import because it chooses those branches.
 * Handlers forward a play click to OnPlay, show a room-full notice, and toggle the reward and
 * room-info panels in CreateRoom mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using SimpleJSON;
using ServerEvent;
using GameEngine_Battle;

public class CoopBattleRoomCell : MonoBehaviour
{
	public delegate void OnPlayDelegate(CoopBattleRoomCell sender);

	public OnPlayDelegate OnPlay;

	public JSONNode BattleNode;

	public BattleObject BattleObject;

	public UILabel lb_Chapter;

	public UILabel NameLabel;

	public UILabel RewardLabel;

	public UILabel roomOwner;

	public UILabel roomMessage;

	public UILabel CostLabel;

	public UILabel EndTimeLabel;

	public UILabel JoinLimitLabel;

	public UILabel JoinBtnLabel;

	public UIGrid DifficultGrid;

	public UI2DSprite iconSprite;

	public UIButton btnJoin;

	public UIButton btnFull;

	public string roomPass = string.Empty;

	public List<RewardIconController> rewardObjects = new List<RewardIconController>();

	public UIWidget reward;

	public UIGrid rewardGrid;

	public UIWidget roomInfo;

	private bool showInfo;

	[SerializeField]
	protected List<UISprite> memberSprite_list;

	private int numOfMember;

	private int memberLimit = 4;

	[SerializeField]
	private UISprite _starSprite;

	public CoopLobbyPageMode PageMode = CoopLobbyPageMode.CreateRoom;

	public void ImportBattleNode(JSONNode battleNode)
	{
		BattleNode = battleNode;
		BattleObject = new BattleObject(battleNode);
		if (BattleObject == null)
			return;

		// One star is cloned per difficulty level above 1; e.g. difficulty 3 adds two stars.
		for (int i = 1; i < BattleObject.Meta.Difficulty; i++)
		{
			GameObject star = UnityEngine.Object.Instantiate(_starSprite.gameObject);
			star.transform.parent = DifficultGrid.transform;
			star.transform.localPosition = Vector3.zero;
			star.transform.localScale = Vector3.one;
		}
		int Id = 0;
		// Chapter ids above 900 show a localized label from the battle's SType; others show
		// chapter-battle, e.g. "3-7". An id that fails to parse becomes 0 and takes the second
		// form.
		int.TryParse(BattleObject.ChapterId, out Id);
		if (Id > 900)
		{
			lb_Chapter.text = Localization.Get(BattleObject.SType.ToString().ToLower());
		}
		else
		{
			lb_Chapter.text = string.Format("{0}-{1}", BattleObject.ChapterId, BattleObject.BattleNumber);
		}

		Dictionary<string, string> dict = ServerSettingManager.Instance.battleName;
		if (dict.ContainsKey(BattleObject.BattleId))
			NameLabel.text = Localization.Get(dict[BattleObject.BattleId]);
		else
			NameLabel.text = BattleObject.BattleName;

		#region Rewards
		int index = 0;
		GameObject rewardIconObject = (GameObject)Resources.Load("Prefabs/Common/RewardIconPrefab");
		rewardObjects.Clear();
		rewardGrid.RemoveAllChild();
		// Only the first four pool entries get icons; index counts every entry, so the icons are
		// named RewardIcon_0 to RewardIcon_3.
		foreach (KeyValuePair<string, RewardData> pair in BattleObject.Meta.RewardsPool)
		{
			if (rewardObjects.Count < 4)
			{
				RewardIconController script = UnityEngine.Object.Instantiate(rewardIconObject).GetComponent<RewardIconController>();
				script.SetupRewardData(pair.Value);
				script.transform.parent = rewardGrid.transform;
				script.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
				script.name = "RewardIcon_" + index;
				script.setDepth(5);
				rewardObjects.Add(script);
			}
			index++;
		}
		rewardGrid.Reposition();
		#endregion

		if (PageMode == CoopLobbyPageMode.CreateRoom)
		{
			roomOwner.text = string.Format("{0}：{1}", Localization.Get("roomOwner"), battleNode["owner"].Value);
			roomMessage.text = battleNode["message"].Value;
		}
		else
		{
			// The end time is shown only when under 365 days remain.
			if (Utility.GetTimeRemain(BattleObject.EndTime).TotalDays.CompareTo(365) < 0)
			{
				EndTimeLabel.gameObject.SetActive(true);
				EndTimeLabel.text =
					Localization.Get("endTime") + ": " +
					Utility.TimeLeftStringByDateTime(
						BattleObject.EndTime
					);
			}
		}
		CostLabel.text = BattleObject.Meta.ApCost.ToString();

        if (PageMode == CoopLobbyPageMode.CreateRoom)
        {
            // The member count comes from "amount", or 0 if absent. Only the first four sprites
            // are shown: the first numOfMember are white and opaque, the rest black at 0.75 alpha,
            // and any extra sprites are hidden. With an amount of 2, two slots are lit and two are
            // dimmed.
            numOfMember = battleNode["amount"] != null ? battleNode["amount"].AsInt : 0;
            for (int i = 0; i < memberSprite_list.Count; i++)
            {
                UISprite sprite = memberSprite_list[i];
                if (i < memberLimit)
                {
                    sprite.gameObject.SetActive(true);
                    if (i < numOfMember)
                    {
                        sprite.color = Color.white;
                        sprite.alpha = 1f;
                    }
                    else
                    {
                        sprite.color = Color.black;
                        sprite.alpha = 0.75f;
                    }
                }
                else
                {
                    sprite.gameObject.SetActive(false);
                }
            }

			// At four or more members the join button is swapped for the full button.
			bool isFull = numOfMember >= memberLimit;
			btnJoin.gameObject.SetActive(!isFull);
			btnFull.gameObject.SetActive(isFull);
        }
	}

	/// <summary>
	/// Plays the button sound and raises OnPlay only if a handler is assigned.
	/// </summary>
	public void OnPlayButtonClicked()
	{
		if (OnPlay != null)
		{
			SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
			OnPlay(this);
		}
	}

	public void OnClick_RoomisFull()
	{
		Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("coop_full_notice"));
	}

	/// <summary>
	/// showInfo starts false, so the first call shows the room info. The visible panel fades out
	/// over 0.3 s, and the other fades in after a 0.15 s delay; other page modes do nothing.
	/// </summary>
	public void SwapInfo()
	{
		if (PageMode == CoopLobbyPageMode.CreateRoom)
		{
			if (showInfo)
			{
				TweenAlpha.Begin(roomInfo.gameObject, 0.3f, 0);
				TweenAlpha.Begin(reward.gameObject, 0.3f, 1).delay = 0.15f;
			}
			else
			{
				TweenAlpha.Begin(reward.gameObject, 0.3f, 0);
				TweenAlpha.Begin(roomInfo.gameObject, 0.3f, 1).delay = 0.15f;
			}
			showInfo = !showInfo;
		}
	}
}
