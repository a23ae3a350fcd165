/*
 * Turns guild raid server JSON into setting and data objects and drives the raid screens built
 * from them: floor cells, ranking rows, reward grids, the skill list and the popup that refreshes
 * or activates a skill. Skill settings sit in the shared `ServerSettingManager` dictionary keyed
 * by buff id; skill data, cells, popups and `RaidBuff.Create` all look settings up there by that
 * id. The refresh popup re-runs `SetupPopup` with the data the server returns. Activation replies
 * through a socket callback and then closes the popup, which passes the new data out through
 * `onCloseUpdate`. Raid buffs carry a unix end time, and the icon classes turn that into countdown
 * text on each `Refresh`.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

/// <summary>
/// Mission entry read from a JSON node; a key that is absent leaves its field at the default (null,
/// 0 or false).
/// </summary>
public class GuildMissionSetting
{
	public string id;
	public string description;
	public int targetScore;
	public bool active;

	public GuildMissionSetting(SimpleJSON.JSONNode node)
	{
		if(node["id"] != null)
		{
			id = node["id"].Value;
		}
		if(node["description"] != null)
		{
			// The node holds a localization key, so `description` stores the translated text, not
			// the raw key.
			description = Localization.Get(node["description"].Value);
		}
		if(node["target_score"] != null)
		{
			targetScore = node["target_score"].AsInt;
		}
		if(node["active"] != null)
		{
			active = node["active"].AsBool;
		}
	}
}

public class GuildRaidFloorCell : MonoBehaviour
{
	public UIButton bgButton;
	public UISprite frameSprite;
	public GameObject bossFrame;
	public GameObject selectFrame;
	public GameObject chainLayer;
	public GameObject clearLayer;
	public UISprite bossMark;
	public UILabel floorIndexLabel;
	public RewardIconController rewardIcon;
	
	bool _isSelect;
	public bool isSelectFloor
	{
		get
		{
			return _isSelect;
		}
	}
	
	public bool isClear;
	
	public GameEngine_Battle.BattleWave wave;
	public int index;
	
	public Action<GuildRaidFloorCell> selectCallBack;
	
	/// <summary>
	/// Resets the cell for one floor. Difficulty 1 and 2 share the hard background but use
	/// different frames, and any other value falls back to the normal art. `isClear` starts true
	/// and is turned off by the first enemy with HP above zero, so a wave with no enemies counts as
	/// cleared.
	/// </summary>
	public void SetUp(int index, GameEngine_Battle.BattleWave wave, bool isUnLock, int difficulty = 0)
	{
		this.index = index;
		this.wave = wave;
		this._isSelect = false;
		this.isClear = true;
		
		switch(difficulty) {
		case 1:
			bgButton.normalSprite = "Boss_Tower_BG_Hard";
			frameSprite.spriteName = "Boss_Tower_Hard";
			break;
		case 2:
			bgButton.normalSprite = "Boss_Tower_BG_Hard";
			frameSprite.spriteName = "Boss_Tower_Abyss";
			break;
		default:
			bgButton.normalSprite = "Boss_Tower_BG";
			frameSprite.spriteName = "Boss_Tower";
		break;
		}
			
		foreach(var wave_item in wave.Enemies)
		{
			if(wave_item.CurrentHP > 0)
			{
				isClear = false;
				break;
			}
		}
		// The floor number is one-based: index 0 shows as "1". On a boss wave the number label is
		// hidden and the boss frame and mark are shown.
		floorIndexLabel.text = Localization.Get("floorLabel").Replace("@num", (index +1).ToString());
		floorIndexLabel.gameObject.SetActive(!wave.isBossWave);
		bossFrame.SetActive(wave.isBossWave);
		bossMark.gameObject.SetActive(wave.isBossWave);
		clearLayer.SetActive(isClear);
		chainLayer.SetActive(!isUnLock);
		selectFrame.SetActive(false);
		
		// The reward icon is built only on the first `SetUp` and then reused. It is parented at
		// half scale, 40 units to the left, with a raised render order so it draws above the cell.
		if(rewardIcon == null)
		{
			rewardIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Common/RewardIconPrefab"))).GetComponent<RewardIconController>();
			rewardIcon.transform.parent = transform;
			rewardIcon.transform.localPosition = new Vector3(-40f, 0, 0);
			rewardIcon.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			rewardIcon.CommonAmountLabel.depth = 14;
			
			Utility.AddRenderOrder(rewardIcon.gameObject, 2, true);
		}
		
		// The reward icon shows only when this difficulty has a reward table and this floor's
		// entry in it is non-empty. The table is indexed by floor index, so it needs an entry for
		// every floor index passed in.
		if(ServerSettingManager.Instance.dict_AllGuildRaidFloorRewards.ContainsKey(difficulty))
		{
			rewardIcon.gameObject.SetActive(true);
			rewardIcon.gameObject.SetActive(ServerSettingManager.Instance.dict_AllGuildRaidFloorRewards[difficulty][index].Count > 0);
		}
		else
		{
			rewardIcon.gameObject.SetActive(false);
		}
		
		if(ServerSettingManager.Instance.dict_AllGuildRaidFloorRewards.ContainsKey(difficulty) && ServerSettingManager.Instance.dict_AllGuildRaidFloorRewards[difficulty][index].Count > 0)
		{
			// Only the first reward of the floor's list is displayed.
			rewardIcon.SetupRewardData(ServerSettingManager.Instance.dict_AllGuildRaidFloorRewards[difficulty][index][0]);
		}
	}
	
	/// <summary>
	/// Selecting a cell that is already selected returns early, so `selectCallBack` fires only on
	/// the change to selected. Deselecting hides the frame and never fires the callback.
	/// </summary>
	public void Select(bool isSelect)
	{
		if(_isSelect && isSelect)
			return;
		
		_isSelect = isSelect;
		selectFrame.SetActive(_isSelect);
		if(_isSelect && selectCallBack != null)
			selectCallBack(this);
	}
	
	public void OnSelect()
	{
		Select(true);
	}
}

public class GuildRaidRankingCell : MonoBehaviour
{
	public UILabel guildLevelLabel;
	public UILabel guildNameLabel;
	public UILabel joinCountLabel;
	public UILabel scoreLabel;
	public UILabel floorLabel;
	
	public UILabel PVPRaningLabel;
	public UISprite PVPRankingIcon;
	public UISprite PositionBGSprite;
	
	/// <summary>
	/// Ranks 1 to 3 get a medal sprite on the "Flag" background and leave the rank label untouched.
	/// Higher ranks show the number with N0 grouping (1234 becomes "1,234") on "Flag2". The floor
	/// group is hidden when `floor` is 0 or less, and the score uses "#,##0" (1234567 becomes
	/// "1,234,567").
	/// </summary>
	public void Setup(int ranking, string name, string level, string joinCount, int score, int floor)
	{
		guildNameLabel.text = name;
		guildLevelLabel.text = level;
		joinCountLabel.text = joinCount;
		scoreLabel.text =  score.ToString("#,##0");
		floorLabel.transform.parent.gameObject.SetActive(floor > 0);
		floorLabel.text = floor.ToString();
		
		if(ranking > 3) {
			PVPRaningLabel.text = ranking.ToString("N0");
			PVPRankingIcon.gameObject.SetActive(false);
			PositionBGSprite.spriteName = "Flag2";
		}
		else {
			PositionBGSprite.spriteName = "Flag";
			PVPRankingIcon.gameObject.SetActive(true);
			switch(ranking) {
			case 1:
				PVPRankingIcon.spriteName = "UI_LeaderBoard_1st";
				break;
			case 2:
				PVPRankingIcon.spriteName = "UI_LeaderBoard_2nd";
				break;
			case 3:
				PVPRankingIcon.spriteName = "UI_LeaderBoard_3rd";
				break;
			}
		}
	}
}

public class GuildRaidRewardPopUpPage:PopupPageContainer
{
	public UISprite[] missionCrowns;
	public UILabel[] missionLabels;
	public UIGrid[] rewardGrids;

	[Header(" - Prefabs - ")]
	public GameObject rewardIconPrefab;
	/// <summary>
	/// Fills one grid per personal reward setting, in the dictionary's value order. The running
	/// index pairs the n-th setting with `rewardGrids[n]`, so there have to be at least as many
	/// grids as settings. `Reposition` runs after each grid's icons are parented so the grid lays
	/// them out.
	/// </summary>
	public void SetRewardData()
	{
		if(ServerSettingManager.Instance.dict_AllPersonalGuildBossRewardSetting != null)
		{
			var index = 0;
			foreach(var item in ServerSettingManager.Instance.dict_AllPersonalGuildBossRewardSetting.Values.ToList())
			{
				var parent = rewardGrids[index];
				for(int i = 0; i < item.RewardList.Count; i++)
				{
					var regorreward = Instantiate(rewardIconPrefab).GetComponent<RewardIconController>();
					regorreward.SetupRewardData(item.RewardList[i]);
					regorreward.transform.parent = parent.transform;
					regorreward.transform.localScale = Vector3.one;

					Utility.AddRenderOrder(regorreward.gameObject, 50, true);
				}
				parent.Reposition();
				index++;
			}
		}
	}
}

public class GuildRaidSkillCell : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel desriptionLabel;
	public UILabel  timeLabel;
	public ImageFromFile skillSprite;
	
	GuildRaidSkillSetting _setting;
	
	/// <summary>
	/// The icon path is built from the buff id, and the time text shows whole minutes by integer
	/// division: a duration of 150 seconds shows "2" followed by the localized minute word.
	/// </summary>
	public void SetData(GuildRaidSkillSetting setting) 
	{
		_setting = setting;
		
		skillSprite.LoadTex("/guildskill/" + GuildRaidSkillSetting.GetIconFile(setting.buff_ID));
		nameLabel.text = _setting.name;
		desriptionLabel.text = _setting.GetDescription();
		timeLabel.text = _setting.duration / 60 + Localization.Get("minuteLong");
	}
}

/// <summary>
/// The player's current raid buff as sent by the server, with the raw node kept in `skillNode`.
/// `restCount` is read from "reset_count" and sets the gem cost of the next refresh.
/// </summary>
public class GuildRaidSkillData
{
	public string userID;
	public string guildID;
	public string buffID;
	public long buffEndTime;
	public int restCount;
	public int lastResetTime;
	public int difficulty;
	
	public JSONNode skillNode;
	
	/// <summary>
	/// Looks the setting up in the shared dictionary on every access, by the current `buffID`.
	/// </summary>
	public GuildRaidSkillSetting setting
	{
		get
		{
			return ServerSettingManager.Instance.dict_AllGuildRaidSkillSetting[buffID];
		}
	}
	
	public GuildRaidSkillData(JSONNode node)
	{
		skillNode = node;
		if(node["user_id"] != null) {userID = node["user_id"].Value;}
		if(node["guild_id"] != null) {guildID = node["guild_id"].Value;}
		if(node["buff_id"] != null) {buffID = node["buff_id"].Value;}
		if(node["buff_end_time"] != null) {buffEndTime = node["buff_end_time"].AsLong;}
		if(node["reset_count"] != null) {restCount = node["reset_count"].AsInt;}
		if(node["last_reset_time"] != null) {lastResetTime = node["last_reset_time"].AsInt;}
		if(node["difficulty"] != null) {difficulty = node["difficulty"].AsInt;}
	}
}

public class GuildRaidSkillIcon : MonoBehaviour
{
	public string id;
	public ImageFromFile icon;
	public UILabel layerLabel;
	public UILabel timeLabel;
	
	/// <summary>
	/// This overload hides the layer label. The three-argument overload sets the layer text but
	/// leaves the label's active state as it is.
	/// </summary>
	public void SetData(string id, string timeStr)
	{
		this.id = id;
		
		layerLabel.gameObject.SetActive(false);
		timeLabel.text = timeStr;
		
		icon.LoadTex("/guildskill/" + GuildRaidSkillSetting.GetIconFile(id));
	}
	
	public void SetData(string id, int layer, string timeStr)
	{
		this.id = id;
		layerLabel.text = layer.ToString();
		timeLabel.text = timeStr;
		
		icon.LoadTex("/guildskill/" + GuildRaidSkillSetting.GetIconFile(id));
	}
}

/// <summary>
/// Static definition of a raid skill. `buffType` selects the `RaidBuff` subclass in
/// `RaidBuff.Create`, and `param` is read as a block type or a clan depending on that type.
/// </summary>
public class GuildRaidSkillSetting
{
	public string buff_ID;
	public string name;
	public int buffType;
	public bool isGroupBuff;
	public int duration;
	public float value;
	public int param;
	
	public string description;
	
	public static string GetIconFile(string id)
	{
		return id + ".png";
	}
	
	public GuildRaidSkillSetting(JSONNode node)
	{
		if(node["buff_id"] != null){buff_ID = node["buff_id"].Value;}
		if(node["name"] != null){name = Localization.Get(node["name"].Value);}
		if(node["buffType"] != null){buffType = node["buffType"].AsInt;}
		if(node["isGroupBuff"] != null){isGroupBuff = node["isGroupBuff"].AsBool;}
		if(node["duration"] != null){duration = node["duration"].AsInt;}
		// The server sends a percentage, stored here as a fraction: 25 becomes 0.25.
		if(node["value"] != null){value = node["value"].AsFloat / 100f;}
		if(node["param"] != null){param = node["param"].AsInt;}
		if(node["description"] != null){description = Localization.Get(node["description"].Value);}
	}
	
	/// <summary>
	/// Fills placeholders in the localized description. "#d" becomes the duration in minutes. "#v"
	/// turns the fraction back into a percent (0.25 gives "25"), and "#x" gives its integer part (a
	/// server value of 250 gives 2.5, so "2"). "#p" becomes the block name of `param` and "$c" the
	/// clan name of `param`. A placeholder whose source value is zero or less is left in the text
	/// unchanged.
	/// </summary>
	public string GetDescription()
	{
		string res = description;
		if(duration > 0) {
			res = res.Replace("#d", (duration/60).ToString());
		}
		
		if(value.CompareTo(0f) > 0) {
			res = res.Replace("#v", (value*100).ToString("F0"));
			res = res.Replace("#x", ((int)value).ToString());
		}

		if(param > 0) {
			int pm = param;
			res = res.Replace("#p", Block.GetBlockName((BlockType)pm));
			res = res.Replace("$c", Pet.GetClanName(pm));
		}

		return res;
	}
}

/// <summary>
/// Read-only list of every guild raid skill setting, one cell per entry in the shared dictionary.
/// </summary>
public class GuildRaidSkillsPopup : PopupPageContainer
{
	public GameObject skillCellPrefab;
	
	[SerializeField]
	private UIScrollView scrollView;
	[SerializeField]
	private UIGrid grid;
	
	[SerializeField]
	private SymeniaDragScrollView dragView; 
	
	protected void Awake()
	{
		base.Awake();
	}
	
	protected void Start()
	{
		base.Start();
		dragView.resizeCollisionBox();
	}
	
	protected void Update()
	{
		base.Update();
	}
	
	/// <summary>
	/// Orders settings by localized description using culture-sensitive `string.CompareTo`.
	/// </summary>
	public int Srot(GuildRaidSkillSetting a, GuildRaidSkillSetting b)
	{
		return a.description.CompareTo(b.description);
	}
	
	/// <summary>
	/// Adds one cell per setting, in the dictionary's value order. The grid is repositioned before
	/// the scroll view is reset so the scroll bounds match the laid-out cells. The scroll bar value
	/// of 0 puts the view at the top.
	/// </summary>
	public void SetupPopup(int _currentDifficulty)
	{
		var skills = ServerSettingManager.Instance.dict_AllGuildRaidSkillSetting.Values.ToList();
		
		foreach(var item in skills)
		{
			AddCell(item);
		}
		
		grid.Reposition();
		scrollView.ResetPosition();
		scrollView.verticalScrollBar.value = 0;
	}
	
	/// <summary>
	/// The buff id is appended to the clone's name so each cell can be told apart in the hierarchy.
	/// The local position set here is replaced when the grid repositions.
	/// </summary>
	public void AddCell(GuildRaidSkillSetting skillsetting)
	{
		var skillCell = Instantiate(skillCellPrefab) as GameObject;
		if(skillCell != null)
		{
			skillCell.name += skillsetting.buff_ID;
			skillCell.transform.parent = grid.transform;
			skillCell.transform.localPosition = new Vector3(0, 105, 0);
			skillCell.transform.localScale = Vector3.one;
			skillCell.GetComponent<GuildRaidSkillCell> ().SetData (skillsetting);
		}
	}
}

/// <summary>
/// Shows the player's current raid skill and offers either a paid refresh (a new random draw from
/// the server) or activation through the coop boss socket.
/// </summary>
public class GuildRaidSkillUpdatePopup : PopupPageContainer
{
	public GuildBossStagePage page;
	public UILabel nameLabel;
	public UILabel desriptionLabel;
	public UILabel  timeLabel;
	public UILabel refreshLabel;
	public ImageFromFile skillSprite;
	public UILabel costLabel;
	public UIButton activeSkillBtn;
	public UIButton refreshSkillBtn;
	public GameObject refreshMeesageGroup;
	public GameObject activeMeesageGroup;
	
	public Action<GuildRaidSkillData> onCloseUpdate;
	
	GuildRaidSkillData _skillData;
	GuildCoopBattleObject _battleObject;
	
	int cost;
	
	[SerializeField]
	private SymeniaDragScrollView dragView;
	
	/// <summary>
	/// Static, so the refresh cooldown is shared by all instances and survives closing and
	/// reopening the popup. `refreshTime` holds the `Time.time` of the last refresh and stays above
	/// zero until `Update` clears it. `refreshNext` is when the cooldown ends.
	/// </summary>
	static float refreshTime;
	static float refreshNext;
	
	int _difficulty;
	
	protected override void Start()
	{
		base.Start();
		dragView.resizeCollisionBox();
	}
	
	/// <summary>
	/// While a cooldown runs, the label shows the remaining seconds rounded up: 1.2 seconds left
	/// shows "(2)". At zero the plain text comes back and `refreshTime` is reset, which also
	/// unblocks `RefreshSkill`.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		
		if(refreshTime.CompareTo(0f) > 0) 
		{
			int remain = Mathf.CeilToInt(refreshNext - Time.time);
			if(remain > 0) 
			{
				refreshLabel.text = string.Format("{0} ({1})", Localization.Get("refresh"), remain);
			}
			else
			{
				refreshLabel.text = Localization.Get("refresh");
				refreshTime = 0;
			}
		}
	}
	
	/// <summary>
	/// Activation-only mode: hides the refresh button and its message and moves the activate button
	/// into the refresh button's place.
	/// </summary>
	public void SetupForActive()
	{
		activeSkillBtn.gameObject.SetActive(true);
		refreshSkillBtn.gameObject.SetActive(false);
		activeSkillBtn.transform.localPosition = refreshSkillBtn.transform.localPosition;
		refreshMeesageGroup.SetActive(false);
		activeMeesageGroup.SetActive(true);
		TitleLabel.text = Localization.Get("myGuildRaidSkill");
	}
	
	/// <summary>
	/// Also re-run after every successful refresh, so the labels and cost follow the new data. The
	/// cost doubles with each reset: `restCount` 0 costs 10, 1 costs 20 and 3 costs 80.
	/// </summary>
	public void SetupPopup(GuildRaidSkillData skillData, GuildCoopBattleObject battleObject, int difficulty)
	{
		_difficulty = difficulty;
		TitleLabel.text = Localization.Get("refreshGuildRaidSkill");
		// English text needs the refresh message group shifted to x = -40; the other axes keep
		// their values.
		if(Config.Language == "en")
		{
			refreshMeesageGroup.transform.localPosition = new Vector3(-40,refreshMeesageGroup.transform.localPosition.y , refreshMeesageGroup.transform.localPosition.z);
		}
		_skillData = skillData;
		_battleObject = battleObject;
		var setting = ServerSettingManager.Instance.dict_AllGuildRaidSkillSetting[skillData.buffID];
		
		skillSprite.LoadTex("/guildskill/" + GuildRaidSkillSetting.GetIconFile(setting.buff_ID));
		
		nameLabel.text = setting.name;
		desriptionLabel.text = setting.GetDescription();
		timeLabel.text = setting.duration / 60 + Localization.Get("minuteLong");
		
		cost = 10 * (int)Mathf.Pow(2, _skillData.restCount);
		costLabel.text = cost.ToString();

		// Both buttons are disabled when there is no coop socket, or when a global socket exists
		// but is not registered. Nothing in this method enables them again.
		if(CoopBossSocket.Instance == null || (GlobalSocket.Instance != null && !GlobalSocket.Instance.isRegistered))
		{
			activeSkillBtn.isEnabled = false;
			refreshSkillBtn.isEnabled = false;
		}
	}
	
	/// <summary>
	/// Ignored while the cooldown runs or when the player lacks `cost` gems.
	/// </summary>
	public void RefreshSkill()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		if(refreshTime > 1f) return;
		
		if(!MainGameController.RunningGame.playerInfo.HasEnoughAsset(RewardType.Gem, "", cost)) return;
		
		var request = new APIRequest(APIPath.DrawGuildRaidCurrentUserBuff, NetworkHandler.HTTP_METHOD_GET);

		Utility.showLoadingIndicator(false, 0.5f);
		
		// On success with "user_buff_data", the popup is rebuilt from the new data, which also
		// recomputes the cost, and a 3-second cooldown starts. Gem usage is logged even when that
		// key is missing. On error only the loading indicator is hidden.
		APIRequester.Instance.SendAPIRequestWithResponse(request,  
		                                                 delegate(SimpleJSON.JSONNode responseJSONNode)
		                                                 {
			if(responseJSONNode["user_buff_data"] != null) 
			{
				var skillData = new GuildRaidSkillData(responseJSONNode["user_buff_data"]);
				SetupPopup(skillData, _battleObject, _difficulty);
				refreshTime = Time.time;
				refreshNext = refreshTime + 3f;
				activeSkillBtn.gameObject.SetActive(true);
			}
			
			UserActivityStream.Instance.UseGemOnFeature("GuildBossBuff_Refresh", cost);
			Utility.hideHalfLoadingIndicator();
			
		}, delegate(WWW www, APIError apiError) {
			
			Utility.hideHalfLoadingIndicator();
		}, null, 10.0f, false);
	}
	
	/// <summary>
	/// Does nothing unless the global socket is registered.
	/// </summary>
	public void ActiveSkill()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		
		if(!GlobalSocket.Instance.isRegistered) return;
		
		Utility.showLoadingIndicator(false, 0.5f);
		// A null reply only hides the indicator. Otherwise the data is rebuilt from the reply but
		// keeps the earlier `restCount`, and the end time is parsed again from the string value,
		// giving 0 if that parse fails. It then starts the page's mission coroutine and closes.
		// Any exception is swallowed and the popup stays open.
		CoopBossSocket.ActiveGuildRaidSKill(_skillData, _battleObject.Meta.BattleLogId,  (node) => 
		                                    {
			Utility.hideHalfLoadingIndicator();
			
			if(node != null) {
				try
				{
					var rest = _skillData.restCount;
					_skillData = new GuildRaidSkillData(node);
					_skillData.restCount = rest;
					long.TryParse(node["buff_end_time"].Value, out _skillData.buffEndTime);
					
					page.StartCoroutine(page.GuildCastMission(true));
					OnClose();
				}
				catch
				{
				}
			}
			
		});
	}

	/// <summary>
	/// Passes the current `_skillData` to the listener, which after activation is the object built
	/// from the socket reply.
	/// </summary>
	public override void OnClose()
	{
		base.OnClose();
		
		if(onCloseUpdate != null)
		{
			onCloseUpdate(_skillData);
		}
	}
}

public class LastGuildRaidRankingPage : MonoBehaviour
{
	
	public UIGrid grid;
	public UILabel guildScoreLabel;
	public UILabel guildRankingLabel;
	public UILabel floorLabel;
	
	[Header(" - Prefabs - ")]
	public GameObject rankingCellPrefab;

	List<GuildRaidRankingCell> rankCellList = new List<GuildRaidRankingCell>();

	public SimpleJSON.JSONNode rankingNode;
	public List<GuildRaidRankData> rankData;

	/// <summary>
	/// Rebuilds the ranking from a node, reusing pooled cells and hiding any left over from a
	/// longer earlier list. The player's rank is the one-based position of the row whose guild id
	/// matches "my_guild_contribution"; with no match it stays -1 and the localized "not in
	/// ranking" text is shown.
	/// </summary>
	public void Setup(SimpleJSON.JSONNode node)
	{
		rankingNode = node;
		
		rankData = new List<GuildRaidRankData>();

		foreach( SimpleJSON.JSONNode k in rankingNode["guild_boss_guild_rank_list"].AsArray)
		{
			rankData.Add(new GuildRaidRankData(k));
		}

		// Only the first element of "my_guild_contribution" is read.
		GuildRaidRankData myData = new GuildRaidRankData(rankingNode["my_guild_contribution"][0]);

		int myRank = -1;

		// Sorted by contribution, highest first. `List<T>.Sort` is not stable, so guilds with
		// equal scores can appear in any order.
		rankData.Sort ((x, y) => y.totalContribution.CompareTo(x.totalContribution));

		for(int i=0;i<rankData.Count;i++)
		{
			GuildRaidRankingCell cell = null;
			// When `i` reaches the pool size, the pool is exhausted and the list grows by one new
			// cell.
			if(i == rankCellList.Count)
			{
				cell = Instantiate(rankingCellPrefab).GetComponent<GuildRaidRankingCell>();
				rankCellList.Add(cell);
			}
			else
			{
				cell = rankCellList[i];
			}

			if(myData.guildId == rankData[i].guildId)				
			{
				myRank = i+1;
			}
			cell.gameObject.SetActive(true);
			// Floor is passed as 0, so every row hides its floor group.
			cell.Setup(i + 1, rankData[i].guildName, rankData[i].guildRankStr.ToString(), rankData[i].currentMembers + "/" + rankData[i].memberLimit, rankData[i].totalContribution, 0);
			cell.transform.parent = grid.transform;
			cell.transform.localScale = grid.transform.localScale;
			cell.transform.localPosition = Vector3.zero;
		}

		for(int i=rankData.Count;i<rankCellList.Count;i++)
		{
			rankCellList[i].gameObject.SetActive(false);
		}

		guildScoreLabel.text = myData.totalContribution.ToString("#,##0");
		int totalWave = 0;
		// Each completed-wave entry counts as that value plus one: [2, 4] gives 3 + 5 = 8.
		for(int i=0;i<MainGameController.RunningGame.playerGuildData.RaidCompletedWave.Count;i++)
		{
			totalWave += MainGameController.RunningGame.playerGuildData.RaidCompletedWave[i]+1;
		}
		floorLabel.text = GuildBossStagePage.instance != null ? totalWave.ToString() : "0";
		guildRankingLabel.text = (myRank != -1 ? myRank.ToString() : Localization.Get("notInGuildRanking"));

		grid.Reposition();
	}

	
}

/// <summary>
/// One guild's row in the ranking response. Names and rank are taken as strings, and the counts
/// through `AsInt`.
/// </summary>
public class GuildRaidRankData
{
	public string guildId;
	public string guildName;
	public string guildRankStr;
	public int totalContribution;
	
	public int currentMembers;
	public int memberLimit;
	
	public GuildRaidRankData(SimpleJSON.JSONNode guildNode)
	{
		this.guildId = (string)guildNode["guild_id"];
		this.guildName = (string)guildNode["guild_name"];
		this.guildRankStr = (string)guildNode["guild_rank"];
		this.totalContribution = guildNode["total_contribution"].AsInt;
		
		this.currentMembers = guildNode["current_members"].AsInt;
		this.memberLimit = guildNode["member_limit"].AsInt;
	}
}

public class PetHpBar : MonoBehaviour
{
	public UISprite elementSprite;
	public UISprite hpBar;
	public UILabel hpLabel;
	
	public void Setup(Pet pet)
	{
		// The ratio is clamped to 0..1. The label rounds up and caps at 100, so 1 HP of 300 fills
		// 0.0033 of the bar but shows "1%".
		float hpperc = Mathf.Clamp01((float)pet.PetData.CurrentHP/(float)pet.PetData.FullHP);
		hpBar.fillAmount = hpperc;
		hpLabel.text = Mathf.Min(100, Mathf.CeilToInt(hpperc * 100)).ToString () + "%";
		
		elementSprite.spriteName = Pet.GetPropertySpriteName(pet.displayRune);
	}
	
}

#region RaidBuff
/// <summary>
/// Base for timed raid boosts. `endTime` is a unix time compared with the server countdown clock,
/// so `Remain` goes negative once `InTime` is false.
/// </summary>
public abstract class RaidBuff
{
	public bool toEnemy = false;
	public string id = string.Empty;
	public string belong = string.Empty;
	public bool toPlayer = true;
	public bool allMembers = true;
	
	public TimeSpan Remain
	{ get { return TimeSpan.FromSeconds(endTime - GameTime.Instance.ServerUnixForCountDown); } }

	public bool InTime
	{ get { return GameTime.Instance.ServerUnixForCountDown < endTime; } }

	public long endTime = 0;
	
	public abstract int type { get; }

	//extra
	public int limitProperty;
	public int limitClan;

	/// <summary>
	/// Maps a boost to a buff object by its setting's `buffType`. Types 1 to 6 are attack boosts
	/// with `multiple` = value + 1 (0.25 gives 1.25). Odd types apply to all members and even types
	/// do not; 3 and 4 limit the boost to a property and 5 and 6 to a clan. Type 7 is damage down
	/// for the rune in `param`, 8 adds heart blocks, and 9 and 10 are freezes. An unknown id or
	/// type gives null, and `endTime` is left at 0.
	/// </summary>
	internal static RaidBuff Create(CoopBossSocket.RaidBoost boost)
	{
		if (ServerSettingManager.Instance.dict_AllGuildRaidSkillSetting.ContainsKey(boost.id))
		{
			GuildRaidSkillSetting setting = ServerSettingManager.Instance.dict_AllGuildRaidSkillSetting[boost.id];
			switch (setting.buffType)
			{
			case 1:
				return new RaidAbility.Attack() { id = boost.id, allMembers = true, multiple = setting.value + 1f };
			case 2:
				return new RaidAbility.Attack() { id = boost.id, allMembers = false, multiple = setting.value + 1f };
			case 3:
				return new RaidAbility.Attack() { id = boost.id, allMembers = true, multiple = setting.value + 1f, limitProperty = setting.param };
			case 4:
				return new RaidAbility.Attack() { id = boost.id, allMembers = false, multiple = setting.value + 1f, limitProperty = setting.param };
			case 5:
				return new RaidAbility.Attack() { id = boost.id, allMembers = true, multiple = setting.value + 1f, limitClan = setting.param };
			case 6:
				return new RaidAbility.Attack() { id = boost.id, allMembers = false, multiple = setting.value + 1f, limitClan = setting.param };
			case 7:
				return new RaidDamage.Down() { id = boost.id, allMembers = true, percent = setting.value, rune = (BlockType)setting.param };
			case 8:
				return new RaidBlock.Heart() { id = boost.id, allMembers = true, extra = setting.value };
			case 9:
				return new RaidFreeze.Skill() { id = boost.id, allMembers = true };
			case 10:
				return new RaidFreeze.Attack() { id = boost.id, allMembers = true };
			default:
				return null;
			}
		}
		return null;
	}
}

#region abstract RaidAbility
public abstract class RaidAbility : RaidBuff
{
	/// <summary>
	/// A limit of zero or less means no limit.
	/// </summary>
	protected bool IsPassProperty(int p)
	{
		return limitProperty <= 0 || p == limitProperty;
	}
	
	protected bool IsPassClan(int c)
	{
		return limitClan <= 0 || c == limitClan;
	}
	
	public float multiple = 1f;
	
	/// <summary>
	/// Returns the value unchanged when both clan and property pass their limits, otherwise 0.
	/// </summary>
	public virtual float GetAddon(float v, int clan, int property)
	{
		if (IsPassClan(clan) && IsPassProperty(property))
		{
			return v;
		}
		return 0;
	}

	public class Attack : RaidAbility
	{
		public override int type
		{ get { return ((int)RaidBuffType.ATTACK_UP); } }
		
		/// <summary>
		/// Returns only the bonus: attack 1000 with a multiple of 1.25 gives 250, and a
		/// filtered-out attacker gives 0.
		/// </summary>
		public override float GetAddon(float atk, int clan, int property)
		{
			atk = base.GetAddon(atk, clan, property);
			return atk * (multiple - 1);
		}
	}
	
	public class RHP : RaidAbility
	{
		public override int type
		{ get { return ((int)RaidBuffType.RHP_UP); } }
		
		public override float GetAddon(float rhp, int clan, int property)
		{
			rhp = base.GetAddon(rhp, clan, property);
			return rhp * (multiple - 1);
		}
	}
}
#endregion

#region abstract RaidDamage
public abstract class RaidDamage : RaidBuff
{
	public float percent;
	public BlockType rune = BlockType.ANY_COLOR;

	/// <summary>
	/// `ANY_COLOR` matches every attack type. A hit of 1000 with `percent` 0.2 gives a delta of
	/// 200; any other rune gives 0.
	/// </summary>
	public virtual float GetDelta(float dmg, BlockType atkType)
	{
		if (rune == BlockType.ANY_COLOR || rune == atkType)
		{
			return dmg * percent;
		}
		return 0;
	}

	public class Up : RaidDamage
	{
		public override int type
		{
			get
			{
				return ((int)RaidBuffType.DAMAGE_UP);
			}
		}
	}
	
	public class Down : RaidDamage
	{
		public override int type
		{
			get
			{
				return ((int)RaidBuffType.DAMAGE_DOWN);
			}
		}
	}
}
#endregion

#region abstract RaidBlock
/// <summary>
/// Block buff; `Create` sets only `extra` for the heart type, so `rune` stays NONE.
/// </summary>
public abstract class RaidBlock : RaidBuff
{
	public float extra = 0f;
	public BlockType rune = BlockType.NONE;

	public class Heart : RaidBlock
	{
		public override int type
		{ get { return ((int)RaidBuffType.ADD_HEART_BLOCK); } }
	}
}
#endregion

#region abstract RaidFreeze
public abstract class RaidFreeze : RaidBuff
{
	public class Attack : RaidFreeze
	{
		public override int type
		{ get { return ((int)RaidBuffType.PERFORM_ON_ATK); } }
	}
	
	public class Skill : RaidFreeze
	{
		public override int type
		{ get { return ((int)RaidBuffType.PERFORM_ON_SKILL); } }
	}
}
#endregion
#endregion

/// <summary>
/// One icon for several buffs, keyed by id. `nextEnd` caches the earliest end time, so expired
/// buffs are looked for only once that time has passed, not on every refresh.
/// </summary>
public class RaidBuffGroup : RaidUIIcon
{
	public int groupId;
	public string groupName = string.Empty;
	public Dictionary<string, RaidBuff> buffs = new Dictionary<string, RaidBuff>();
	/// <summary>
	/// Starting at 0 forces a full scan on the first refresh.
	/// </summary>
	public long nextEnd = 0;

	public int Count
	{
		get { return buffs.Count; }
	}

	public override bool Refresh()
	{
		if (base.Refresh() && Count > 0)
		{
			tex.LoadTex("/guildskill/" + GuildRaidSkillSetting.GetIconFile(groupId.ToString()));
			
			// Keys are collected and removed after the loop because changing a `Dictionary` while
			// enumerating it throws.
			List<string> deleteKeys = new List<string>();
			long now = GameTime.Instance.ServerUnixForCountDown;
			if (nextEnd <= now)
			{
				nextEnd = long.MaxValue;
				foreach (var i in buffs)
				{
					long end = i.Value.endTime;
					if (end <= now)
					{
						deleteKeys.Add(i.Key);
					}
					else if (end < nextEnd)
					{
						nextEnd = i.Value.endTime;
					}
				}
				
				foreach (var k in deleteKeys)
				{
					buffs.Remove(k);
				}
			}

			//delete buff group icon
			if (buffs.Count == 0)
			{
				gameObject.SetActive(false);
				ui.RefreshBuffs();
			}
			else if (nextEnd > now)
			{
				TimeSpan remain = TimeSpan.FromSeconds(nextEnd - now);
				// Minutes are total minutes, so 3725 seconds shows "62:05".
				timer.text = string.Format("{0:00}:{1:00}", (int)remain.TotalMinutes, remain.Seconds);
			}
			return true;
		}
		return false;
	}

	public void OnClick_Detail()
	{
		ui.uiBuffs.ShowBoostDetail(buffs);
	}
}

public class RaidBuffIcon : RaidUIIcon
{
	public RaidBuff buff;

	public void Set(RaidBuff buff)
	{
		this.buff = buff;
		tex.LoadTex("/guildskill/" + GuildRaidSkillSetting.GetIconFile(buff.id));
	}

	/// <summary>
	/// An expired buff is clamped to show "00:00"; this method does not hide the icon.
	/// </summary>
	public override bool Refresh()
	{
		if (base.Refresh())
		{
			TimeSpan remain = TimeSpan.FromSeconds(buff.endTime - GameTime.Instance.ServerUnixForCountDown);
			if (remain.CompareTo(TimeSpan.Zero) <= 0)
			{
				remain = TimeSpan.Zero;
			}
			
			timer.text = string.Format("{0:00}:{1:00}", (int)remain.TotalMinutes, remain.Seconds);
			return true;
		}
		return false;
	}
}
