/*
 * Holds the game's server-driven settings in one shared instance, reached through Instance, which
 * creates it on first read. Most fields are plain public values with built-in defaults; the
 * dictionaries for pets, gods, items and star data are created in the constructor, and the others
 * either at declaration or not at all (left null). hasAnnouncementUpdate compares three
 * announcement ids with values saved in PlayerPrefs. SaveGuildSetting keeps the raw guild JSON and
 * rebuilds the guild building table from it.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class ServerSettingManager
{
	/// <summary>
	/// Backing field for Instance; assigning null through the setter makes the next read create a
	/// new manager with defaults.
	/// </summary>
	private static ServerSettingManager _instance;

	public string paymentDomain = "";

	/// <summary>
	/// The shown code never sets this flag, so it stays false unless something assigns it.
	/// </summary>
	public bool Inited;

	public bool showAddonBanner;

	public bool showGiftCodeInput;

	public int APRegenTime = 180;

	public int APRegenUnit = 1;

	public int BPRegenTime = 900;

	public int BPRegenUnit = 1;

	/// <summary>
	/// These limits are set in the constructor (quality 9, star 5, level 90, god star 4, global
	/// stat limits 0), not in field initializers.
	/// </summary>
	public int pet_quality_limit;

	public int pet_star_limit;

	public int pet_level_limit;

	public int god_star_limit;

	public int Pet_Global_ATK__limit;

	public int Pet_Global_HP__limit;

	public int Pet_Global_RHP__limit;

	public int battleMission;

	public int maxRank = 1000;

	public int CreateGuildPrice = 50;

	public string guild_boss_start_hour;

	public string guild_boss_end_hour;

	public int pvp_challenge_cooldown;

	public int pvp_round_limit = 10;

	public int pvp_refresh_opponent_limit;

	public int pvp_refresh_cap;

	public int pvp_refresh_gem_cost;

	public int pvp_reset_cd_cost;

	/// <summary>
	/// Starts empty, so lookups in it must handle missing keys.
	/// </summary>
	public Dictionary<string, int> pvp_refill_cost_dict = new Dictionary<string, int>();

	/// <summary>
	/// No default array is created, so this is null until assigned.
	/// </summary>
	public int[] sweepPurchaseCost;

	/// <summary>
	/// Both ids use -1 as the default until assigned.
	/// </summary>
	public int finalChapterId = -1;

	public int finalGroupId = -1;

	public int exploreBoostTimeFactor = 10;

	public int exploreBoostCost = 10;

	public int exploreDailyLimit = 100;

	public int exploreRefreshCost = 10;

	public int portalUnlockChapterId = 2;

	public int portalUnlockBattleId = 70;

	public int exploreUnlockRank = 30;

	public int pvpUnlockChapterId = 2;

	public int pvpUnlockBattleId = 144;

	public int itemUseLimit = 10;

	public int apItemUseLimit = 3;

	public int friendLimit = 50;

	public int expeditionSpeedCostPerMin = 3;

	public float expeditionTimePerAP = 60f;

	public int sweepLimit = 10;

	public int sweepPurchaseValue = 10;

	public int maxGlyphSlot = 3;

	public int maxGlyphDecompose = 10;

	public int pvpTowerPetActionCost = 1;

	public int pvpTowerPetPoolMinCount = 8;

	public int pvpTowerBattleTeamPetMinCount = 4;

	/// <summary>
	/// Two-element defaults, 0 then 50; any index beyond 1 is out of range.
	/// </summary>
	public int[] pvpTowerResetCost = new int[2] { 0, 50 };

	public int pvpTowerNormalUnlockLevel = 30;

	public int pvpTowerHardUnlockLevel = 50;

	public int[] StageResetCost = new int[2] { 10, 20 };

	/// <summary>
	/// Six fixed defaults, rising in steps of 100 every two entries.
	/// </summary>
	public int[] battleReviveCost = new int[6] { 100, 100, 200, 200, 300, 300 };

	public bool usePVPVerify = true;

	public RewardData glyphDisarmCostItem;

	public RewardData glyphDisarmCostGem;

	/// <summary>
	/// Created in the constructor rather than here, along with the god, item and star-data
	/// dictionaries.
	/// </summary>
	public Dictionary<string, GameEngine_Pet.CharacterBaseInfo_v2> dict_AllPetBaseInfo;

	public Dictionary<string, GameEngine_Pet.GodBaseInfo> dict_AllGodBaseInfo;

	public Dictionary<string, ItemData> dict_AllItemBaseInfo;

	/// <summary>
	/// Also created in the constructor; the quest, gacha, mission, reward and exchange dictionaries
	/// below have no initializer and are null until assigned.
	/// </summary>
	public Dictionary<int, PetStarData> PetStarDataDict;

	public Dictionary<int, QuestSetting> dict_AllQuestSettings;

	public Dictionary<int, Dictionary<int, EventQuestSetting>> dict_EventQuestSettings;

	public Dictionary<int, DataDrawMachine> dict_GachaSettings;

	public Dictionary<int, LevelMissionData> dict_AllLevelMissionData;

	public Dictionary<int, LevelRewardSetting> dict_AllLevelRewardSettings;

	public Dictionary<int, ExchangeItemData> dict_AllExchangeItemData;

	public Dictionary<int, ExchangeItemSetting> dict_AllExchangeItemSettings;

	/// <summary>
	/// Raw JSON left null by default; only the guild setting backup is set by code in this class.
	/// </summary>
	public JSONNode guildRaidNode;

	public Dictionary<string, GuildRaidSkillSetting> dict_AllGuildRaidSkillSetting;

	public Dictionary<string, GuildBossRaidRewardSetting> dict_AllPersonalGuildBossRewardSetting;

	public Dictionary<string, GuildMissionSetting> dict_AllGuildMissionSetting;

	public Dictionary<int, Dictionary<int, List<RewardData>>> dict_AllGuildRaidFloorRewards;

	public Dictionary<string, ExploreQuestSetting> dict_AllExploreQuestSetting;

	public Dictionary<string, int> dict_ExploreQuestDuration;

	public Dictionary<int, ServerData> dict_AllAPIServer = new Dictionary<int, ServerData>();

	public Dictionary<int, ServerData> dict_AllSocketServer = new Dictionary<int, ServerData>();

	public Dictionary<int, ServerData> dict_AllChatSocketServer = new Dictionary<int, ServerData>();

	public Dictionary<string, GuildBuildingItem> dict_GuildBuildingsInfo = new Dictionary<string, GuildBuildingItem>();

	public Dictionary<string, SignInEventData> dict_AllSignInEventInfo = new Dictionary<string, SignInEventData>();

	public List<DailyQuestActivitySetting> dailyQuestActivitySettingList;

	public Dictionary<string, Dictionary<int, ChapterRewardDataSetting>> dict_AllChapterRewardSetting;

	public Dictionary<int, PetLevelExpData> dict_AllPetLevelExpinfo = new Dictionary<int, PetLevelExpData>();

	public Dictionary<GameEngine_Pet.Rarity, Dictionary<int, PetRaritySetting>> dict_AllPetRaritySettings = new Dictionary<GameEngine_Pet.Rarity, Dictionary<int, PetRaritySetting>>();

	public Dictionary<GameEngine_Pet.Rarity, int> dict_SummonPetSpiritRecycle = new Dictionary<GameEngine_Pet.Rarity, int>();

	public Dictionary<GameEngine_Pet.Rarity, int> dict_EventPetSpiritRecycle = new Dictionary<GameEngine_Pet.Rarity, int>();

	public Dictionary<string, UniversalSpiritData> dict_UniversalSpiritInfo = new Dictionary<string, UniversalSpiritData>();

	public Dictionary<int, List<int>> dict_QuestGroupSettings = new Dictionary<int, List<int>>();

	public Dictionary<string, string> battleName = new Dictionary<string, string>();

	public Dictionary<int, string> dict_MoveNextChapterBattle = new Dictionary<int, string>();

	public Dictionary<string, PvPPersonalRewardSetting> dict_PVPRewardPersonalRewardSetting = new Dictionary<string, PvPPersonalRewardSetting>();

	public Dictionary<string, List<EventShopItemSetting>> dict_EventShopContentSetting = new Dictionary<string, List<EventShopItemSetting>>();

	public Dictionary<int, ProgressionSetting> dict_ProgressionSetting = new Dictionary<int, ProgressionSetting>();

	public Dictionary<int, ProgressionRankSetting> dict_ProgressionRankSetting = new Dictionary<int, ProgressionRankSetting>();

	public Dictionary<int, MallItemSetting> dict_MallItemSetting = new Dictionary<int, MallItemSetting>();

	public Dictionary<int, MallPackageSetting> dict_MallPackageSetting = new Dictionary<int, MallPackageSetting>();

	public Dictionary<int, MallPeriodPackageSetting> dict_MallPeriodPackageSetting = new Dictionary<int, MallPeriodPackageSetting>();

	public Dictionary<int, MallSubscribeSetting> dict_MallSubscribeSetting = new Dictionary<int, MallSubscribeSetting>();

	public PetQualityMaterialGenerator qualityMaterialGenerator;

	public GoldPurchaseSetting[] purchaseGoldSetting;

	public List<string> firstPurchaseGemRecord = new List<string>();

	/// <summary>
	/// Captures InfoManagerOf&lt;UserGlyph&gt;.instance once, when the manager is built.
	/// </summary>
	public InfoManagerOf<UserGlyph> userGlyphManager = InfoManagerOf<UserGlyph>.instance;

	/// <summary>
	/// Three-element defaults, 10, 20 and 30; stageBattleResetCost follows with 30, 30 and 60.
	/// </summary>
	public int[] dailyBattleResetCost = new int[3] { 10, 20, 30 };

	public int[] stageBattleResetCost = new int[3] { 30, 30, 60 };

	public int dailyBattleEnterLimit = 999;

	public Dictionary<string, List<RewardData>> dict_SelectBoxSetting = new Dictionary<string, List<RewardData>>();

	public Dictionary<string, StoreSetting> dict_StoreSetting = new Dictionary<string, StoreSetting>();

	public Dictionary<string, StoreItemSetting> dict_StoreItemSetting = new Dictionary<string, StoreItemSetting>();

	public Dictionary<string, Dictionary<string, StoreItemDiscountSetting>> dict_StoreDiscountSetting = new Dictionary<string, Dictionary<string, StoreItemDiscountSetting>>();

	public Dictionary<string, GameCurrencySetting> dict_GameCurrencySetting = new Dictionary<string, GameCurrencySetting>();

	public Dictionary<string, ShopItemData> dict_PVPTowerShopSetting = new Dictionary<string, ShopItemData>();

	public Dictionary<string, ShopItemData> dict_DeathMatchShopSetting = new Dictionary<string, ShopItemData>();

	public int companionEnergyRestoreTime = 3;

	public int companionEnergyRestoreUnit = 1;

	/// <summary>
	/// Four-element defaults, starting at 20 for the first two.
	/// </summary>
	public int[] companionEnergyResetCost = new int[4] { 20, 20, 30, 40 };

	public int companionEnergyResetUnit = 10;

	public string fbShareContentLink = "https://app.adjust.com/LINK_TOKEN";

	public string csContentLink = "support@mail.example";

	public string announcementLink = "http://game.example/tmp/anc/";

	/// <summary>
	/// The three announcement ids start empty; hasAnnouncementUpdate ignores an empty id, so
	/// nothing counts as new until a non-empty id is set.
	/// </summary>
	public string announcementEventLatestId = string.Empty;

	public string announcementImportantLatestId = string.Empty;

	public string announcementStatusLatestId = string.Empty;

	public string discordLink = string.Empty;

	/// <summary>
	/// Set by SaveGuildSetting to the node it was last given.
	/// </summary>
	public JSONNode guildSettingBackup;

	public static ServerSettingManager Instance
	{
		// The getter builds the manager on first read, so field defaults and constructor values
		// are in place before any caller sees it.
		get
		{
			if (_instance == null)
			{
				_instance = new ServerSettingManager();
			}
			return _instance;
		}
		set
		{
			_instance = value;
		}
	}

	/// <summary>
	/// True when any non-empty announcement id differs from the PlayerPrefs value under the same
	/// key, or has no saved value. Example: event id "5" with no saved key gives true; once "5" is
	/// saved and the other two ids are empty, it gives false. It reads Instance, not this object.
	/// </summary>
	public bool hasAnnouncementUpdate
	{
		get
		{
			if ((!string.IsNullOrEmpty(Instance.announcementEventLatestId) && (!PlayerPrefs.HasKey("announcementEventLatestId") || PlayerPrefs.GetString("announcementEventLatestId") != Instance.announcementEventLatestId)) || (!string.IsNullOrEmpty(Instance.announcementImportantLatestId) && (!PlayerPrefs.HasKey("announcementImportantLatestId") || PlayerPrefs.GetString("announcementImportantLatestId") != Instance.announcementImportantLatestId)) || (!string.IsNullOrEmpty(Instance.announcementStatusLatestId) && (!PlayerPrefs.HasKey("announcementStatusLatestId") || PlayerPrefs.GetString("announcementStatusLatestId") != Instance.announcementStatusLatestId)))
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Protected, so outside code reaches the shared manager through Instance; field initializers
	/// run before these assignments.
	/// </summary>
	protected ServerSettingManager()
	{
		dict_AllPetBaseInfo = new Dictionary<string, GameEngine_Pet.CharacterBaseInfo_v2>();
		dict_AllGodBaseInfo = new Dictionary<string, GameEngine_Pet.GodBaseInfo>();
		pet_quality_limit = 9;
		pet_star_limit = 5;
		pet_level_limit = 90;
		god_star_limit = 4;
		Pet_Global_ATK__limit = 0;
		Pet_Global_HP__limit = 0;
		Pet_Global_RHP__limit = 0;
		dict_AllItemBaseInfo = new Dictionary<string, ItemData>();
		qualityMaterialGenerator = new PetQualityMaterialGenerator();
		PetStarDataDict = new Dictionary<int, PetStarData>();
	}

	/// <summary>
	/// Stores the node on this object, but writes the rebuilt building table to Instance.
	/// </summary>
	public void SaveGuildSetting(JSONNode guildSettingNode)
	{
		guildSettingBackup = guildSettingNode;
		// A new dictionary replaces the old one, so buildings missing from this node are dropped.
		Instance.dict_GuildBuildingsInfo = new Dictionary<string, GuildBuildingItem>();
		foreach (KeyValuePair<string, JSONNode> item in guildSettingNode.JSONDict)
		{
			GuildBuildingItem guildBuildingItem = new GuildBuildingItem(item.Value);
			// Entries are keyed by the parsed building ID, not the JSON key, so two buildings with
			// the same ID leave only the later one.
			Instance.dict_GuildBuildingsInfo[guildBuildingItem.ID] = guildBuildingItem;
		}
	}
}
