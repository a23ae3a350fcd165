public class APIPath {
  /// <summary>
  /// Every member is static, so an instance carries no state and gives access to nothing the type
  /// name alone does not.
  /// </summary>
  public APIPath() { }
  /// <summary>
  /// Holds the same host as MAIN_DOMAIN. Neither base URL below is built from this field, so
  /// changing it leaves API_SYS_PROPERTY and API_MAIN_DOMAIN unchanged.
  /// </summary>
  public static readonly string VERSION_DOMAIN = "game-api.example";
  /// <summary>
  /// Host that both HTTP base URLs in this class are built from; being readonly, it is fixed once
  /// the type is initialized.
  /// </summary>
  public static readonly string MAIN_DOMAIN = "game-api.example";
  /// <summary>
  /// Writable, but this class reads it only while static initializers run. Assigning a new scheme
  /// later does not alter API_SYS_PROPERTY or API_MAIN_DOMAIN, which already hold their
  /// concatenated strings.
  /// </summary>
  public static string API_PROTO = "https://";
  /// <summary>
  /// Ends with a slash like the bases below, so it can go ahead of a slash-free path, e.g. "api/" +
  /// "init" gives "api/init". Neither base URL here includes it.
  /// </summary>
  public static string API_VERSION = "api/";

  public static string API_SYS_PROPERTY = API_PROTO + MAIN_DOMAIN + "/";
  public static readonly string API_MAIN_DOMAIN = API_PROTO + MAIN_DOMAIN + "/";
  /// <summary>
  /// The sub-server, coop and chat hosts start as empty strings and are plain writable statics, so
  /// any URL built from them before they are assigned has no host.
  /// </summary>
  public static string API_SUBSERVER_DOMAIN = string.Empty;
  public static string COOP_SERVER_DOMAIN = string.Empty;
  public static string CHAT_SERVER_DOMAIN = string.Empty;
  public static string CHAT_SERVER_PROTO = "wss://";

  /// <summary>
  /// Each endpoint below is relative to a base URL and must be kept exactly as written. Separators
  /// and case vary between groups, e.g. "auth/register/game-account" against "user/add_fd_limit".
  /// </summary>
  public static readonly string SystemProperty = "system/property";
  public static readonly string AssetsDownload = "system/assets";
  public static readonly string RegisterGameAccount = "auth/register/game-account";
  public static readonly string LoginGameAccount = "auth/login/game-account";
  public static readonly string RegisterUser = "auth/register/user";
  public static readonly string LoginUser = "auth/login/user";
  /// <summary>
  /// Both checks sit under auth/ and differ only in the last segment: check_exists versus
  /// check_user_exists.
  /// </summary>
  public static readonly string CheckAccountCreate = "auth/check_exists";
  public static readonly string CheckUesrCreate = "auth/check_user_exists";
  public static readonly string AccountBinding = "user/bind_account";
  public static readonly string DeleteAccount = "user/unbind";
  public static readonly string UserDeleteAccount = "user/user_delete";

  public static readonly string GetAccountAnalyticDataList = "game_account_analytic/get_account_analytic_data_list";
  public static readonly string ClientNotify = "game_account_analytic/client_notify";
  
  /// <summary>
  /// Lives under auth/, while SetLeader further down uses pet/, so the prefix does not follow the
  /// field name.
  /// </summary>
  public static readonly string GetAccountLeaderPets = "auth/get_all_global_leader_pet";

  public static readonly string UpdateNotifySetting = "user/update_user_notify_meta";

  public static readonly string ChangeNickname = "user/change_name";
  public static readonly string UpdateUserMeta = "user/update_user_meta";

  public static readonly string GetPurchaseGoldSetting = "user/get_purchase_gold_setting";
  public static readonly string PurchaseGold = "user/purchase_gold";

  public static readonly string UpdatePushNotification = "push_notification/update_record";   
  public static readonly string InitGame = "init";
  /// <summary>
  /// All four log paths share log/; SocketConnect (log/socket) belongs to this group despite its
  /// name.
  /// </summary>
  public static readonly string ClientLog = "log/client";
  public static readonly string GuideLog = "log/custom_log";
  public static readonly string SocketConnect = "log/socket";
  public static readonly string FileLog = "log/file";
  public static readonly string SiginGetReward = "sign_in/get_sign_in_reward";
  /// <summary>
  /// %CHAPTER_ID% is literal text inside the string. Replacing it with 3, for instance, yields
  /// "chapter/3/stage". No member of this class performs the substitution.
  /// </summary>
  public static readonly string Chapter = "chapter/%CHAPTER_ID%/stage";
  /// <summary>
  /// Both tokens must be replaced, e.g. group 5 and difficulty 2 give "chapter/5/2".
  /// </summary>
  public static readonly string MapGroup = "chapter/%GROUP_ID%/%DIFFICULTY%";
  public static readonly string Stage = "stage/%STAGE_ID%";
  /// <summary>
  /// Start and end share the %BATTLE_ID% token, so one id fills both, e.g. "battle/12/start" and
  /// "battle/12/end".
  /// </summary>
  public static readonly string BattleStart = "battle/%BATTLE_ID%/start";
  public static readonly string BattleEnd = "battle/%BATTLE_ID%/end";
  /// <summary>
  /// The coop paths use three different tokens: %BATTLE_ID%, %BATTLE_LOG_ID% and %BATTLE_COOP_ID%.
  /// Each is replaced separately, so filling only %BATTLE_ID% leaves the other tokens as literal
  /// text in the URL.
  /// </summary>
  public static readonly string CoopBattleCreate = "coop/battle/%BATTLE_ID%/create";
  public static readonly string CoopBattleJoin  = "coop/battle/%BATTLE_LOG_ID%/start";
  public static readonly string CoopBattleEnd = "coop/battle/%BATTLE_COOP_ID%/end";
  public static readonly string CoopBattleShareTo =  "coop/battle/%BATTLE_LOG_ID%/share";
  public static readonly string CoopBattleResult = "coop/battle/result/all";
  public static readonly string CoopGetBattleResult = "coop/battle/%BATTLE_LOG_ID%/result";
  /// <summary>
  /// Uses the coop_battle/ prefix, unlike the coop/battle/ paths around it and the two list paths
  /// in the COOP group further down.
  /// </summary>
  public static readonly string CoopBattleList = "coop_battle/show_coop_battle_list";

  public static readonly string UnlockBattle = "battle/unlock_battle";
  public static readonly string UnlockStage = "stage/unlock_stage";
  /// <summary>
  /// These tokens are camelCase, %battleId% and %stageId%, not upper case like %BATTLE_ID%.
  /// String.Replace in .NET is case-sensitive by default, so each token must be matched exactly as
  /// spelled.
  /// </summary>
  public static readonly string ResetBattleCount = "battle/%battleId%/reset_count";
  public static readonly string ResetDailyBattleCount = "user/reset_daily_battle";
  public static readonly string ResetEventBattleCount = "stage/%stageId%/reset_count";
  public static readonly string GetUserBattleKeyMeta = "user/profile/battle";

  /// <summary>
  /// Has no prefix segment, unlike PVP_Init ("pvp/pvp_init") further down.
  /// </summary>
  public static readonly string PvPSocketInit = "pvp_socket_init";

  /// <summary>
  /// Gachapon paths share gachapon/; only the step-down pair uses a hyphenated segment.
  /// </summary>
  public static readonly string GemSummon = "gachapon/gems";
  public static readonly string SummonPet = "gachapon/draw";
  public static readonly string GetGuaranteeRecord = "gachapon/guarantee/record";
  public static readonly string ClaimGuaranteeReward = "gachapon/guarantee/claim";
  public static readonly string StepDownGaChaSummonPet = "gachapon/step-down/draw";
  public static readonly string StepDownRecord = "gachapon/step-down/record";
  /// <summary>
  /// Friend paths are split between the me/ and user/ prefixes, and the fd segments mix hyphens
  /// (me/fd-list) with underscores (user/add_fd_limit).
  /// </summary>
  public static readonly string AddedFdList = "me/fd-list";
  public static readonly string FdRequestList = "me/fd-request";
  public static readonly string SuggestFdList = "me/suggest-fd-list";
  public static readonly string SearchFriend = "user/search";
  public static readonly string AddFdRequest = "user/send-fd-request";
  public static readonly string AcceptFdRequest = "user/accept-fd-request";
  public static readonly string CancelFdrequest = "user/cancel-fd-request";
  public static readonly string DeleteFd = "me/remove-fd";
  public static readonly string SendFamilyRequest = "user/send-family-request";
  public static readonly string AcceptFamilyRequest = "user/accept-family-request";
  public static readonly string CancelFamilyrequest = "user/cancel-family-request";
  public static readonly string DeleteFamily = "user/remove-family";
  public static readonly string AddFriendLimit = "user/add_fd_limit";
  public static readonly string GiveFriendAP = "user/send_ap";
  public static readonly string GiveAllFriendAP = "user/send_ap_to_all_friends";
  public static readonly string SetFriendChatTop = "user/fd_chat_pin_to_top";
  public static readonly string CollectAllAP = "user/collect_all_ap";
  public static readonly string CollectOneAP = "user/collect_ap";
  public static readonly string QueryCollectableAP = "user/receive_ap_record_list";
  public static readonly string QueryMeta = "user/meta";

  /// <summary>
  /// Every guild path sits under guild/ with underscore names. The raid, building, donation, shop,
  /// member and mission groups below share that prefix, so only the last segment tells them apart.
  /// </summary>
  public static readonly string FindGuilds = "guild/find_guild";
  public static readonly string PreCreateGuild = "guild/pre_create_guild";
  public static readonly string CreateGuild = "guild/create_guild";
  public static readonly string GetGuildDetail = "guild/get_guild_detail";
  public static readonly string ApplyingList = "guild/guild_request_list";
  public static readonly string JoinGuildRequest = "guild/guild_request";
  public static readonly string AcceptGuildRequest = "guild/guild_accept";
  public static readonly string DenyGuildRequest = "guild/guild_reject";
  public static readonly string QuiteGuild = "guild/quit_guild";
  public static readonly string GetGuildBossBattle = "guild/guild_boss_detail";
  public static readonly string GetGuildMemberBossDamageRanking = "guild/get_guild_boss_damage_list";

  public static readonly string GetGuildRaidSkillSetting = "guild/get_guild_boss_buff_settings";
  public static readonly string GetGuildRaidCurrentBuffs = "guild/get_guild_boss_current_buffs";
  public static readonly string GetGuildRaidCurrentUserBuff = "guild/get_guild_boss_user_buff";
  public static readonly string DrawGuildRaidCurrentUserBuff = "guild/draw_guild_boss_buff";
  public static readonly string GetGuildBossRanking = "guild/get_guild_boss_rank_list_all";

  public static readonly string GuildBuildingDetail = "guild/get_guild_building_meta";
  public static readonly string GuildBuildingUpdate = "guild/update_guild_building_meta";
  public static readonly string GuildBuildingLevelUp = "guild/level_up_building";
  public static readonly string GuildBuildingDonateTicket = "guild/donate_building_ticket";
  public static readonly string GuildUpdateBulletin = "guild/update_guild_bulletin";
  public static readonly string GuildUpdateDesc = "guild/update_guild_description";

  public static readonly string GuildDonationPrize = "guild/get_oblation_list";
  public static readonly string GuildDonate = "guild/oblation";
  public static readonly string GuildDonateReward = "guild/get_reward_list";
  public static readonly string GuildDonateRewardClaim = "guild/get_reward_box";

  /// <summary>
  /// Four groups name their shop list get_store_list, under guild/, pvp/, pet/ and pet_god/, so the
  /// prefix alone selects which list is fetched.
  /// </summary>
  public static readonly string GuildShopData = "guild/get_store_list";
  public static readonly string GuildShopReset =  "guild/guild_store_reset";
  public static readonly string GuildPurchaseGift = "guild/purchase_gift";

  public static readonly string GuildMemberKick = "guild/kick_member";
  public static readonly string GuildMemberPosition = "guild/change_position";

  public static readonly string GetUserGuildMission = "guild/get_user_guild_boss_mission";
  public static readonly string GetGuildDonateRanking = "guild/get_oblation_rank_list";
  public static readonly string UpdateGuildBossMission = "guild/update_guild_boss_mission";

  public static readonly string AccpetGuildMasterPositionMission = "guild/take_over";

  public static readonly string GetGuildBossWaveDetail = "guild/get_guild_boss_wave_detail";

  /// <summary>
  /// Same string as PetSuccinctPassiveSkill further down, so both fields address
  /// pet/get_random_passive_skill.
  /// </summary>
  public static readonly string GeneratePassiveSkill = "pet/get_random_passive_skill";

  //mail
  public static readonly string MarkMailAsRead = "mail/read_mail";
  public static readonly string ClaimMailReward = "mail/claim_mail";
  public static readonly string DeleteMail = "mail/delete_mail";
  public static readonly string ClaimAll = "mail/claim_all_mails";
  public static readonly string GetNewMails = "mail/get_new_mails";
  public static readonly string MarkMailUnNew = "mail/unnew_mail";

  /// <summary>
  /// Under mall/ but written in camelCase, unlike the underscore mall/ paths further down.
  /// </summary>
  public static readonly string GetGlobalRewardCount = "mall/getServerGlobalRewardCount";
  public static readonly string ClaimGlobalReward = "mall/collectGlobalReward";
  
  //Consecutive Valentine Event
  public static readonly string GetUserConsecutiveEventRecrod = "consecutive-event/user-record";
  public static readonly string ClaimConsecutiveQuestReward = "consecutive-event/claim-quest-reward";
  
  //event

  public static readonly string GetTopupEventSettings = "event/get_topup_event_settings";
  public static readonly string ClaimTopupEventReward = "event/claim_topup_event_reward";

  public static readonly string GetSpendingEventSettings = "event/get_spending_event_settings";
  public static readonly string GetSpendingEventRewardSettings = "event/get_spending_event_reward_settings";
  public static readonly string ClaimSpendingEventReward = "event/claim_spending_event_reward";
  public static readonly string GetSpendingEventRecord = "event/get_spending_event_record";

  /// <summary>
  /// Fields named SingleConsumer point at recharge segments, and CollectAndExchange fields at
  /// exchange segments. The path, not the field name, is what the request carries.
  /// </summary>
  public static readonly string GetSingleConsumerEventSetting = "event/get_recharge_event_settings";
  public static readonly string GetSingleConsumerRewardSetting = "event/get_recharge_event_reward_settings";
  public static readonly string GetSingleConsumerEventRecord = "event/get_recharge_event_record";
  public static readonly string ClaimSingleConsumerEventReward = "event/claim_recharge_event_reward";

  public static readonly string GetCollectAndExcahngeEventSetting = "event/get_exchange_event_settings";
  public static readonly string GetCollectAndExchangeRewardSetting = "event/get_exchange_event_reward_settings";
  public static readonly string GetCollectAndExchangeEventRecord = "event/get_exchange_event_record";
  public static readonly string ClaimCollectAndExchangeEventReward = "event/claim_exchange_event_reward";

  /// <summary>
  /// The teammate list lives under battle/, apart from the friend paths under me/ and user/.
  /// </summary>
  public static readonly string FriendList = "battle/teammate-list";

  public static readonly string UpdateTeam = "me/pet-team/update";
  public static readonly string UpdateGodTeam = "me/pet-god-team/update";

  /// <summary>
  /// Pet actions use pet/ and god actions use pet_god/. GodLevelUp ends in evolute, while
  /// PetQualityUp ends in evolution, so the pairs do not line up by segment name.
  /// </summary>
  public static readonly string PetQualityUp = "pet/evolution";
  public static readonly string PetStarUp = "pet/star_up";
  public static readonly string GodStarUp = "pet_god/star_up";
  public static readonly string PetLevelUp = "pet/level_up";
  public static readonly string GodLevelUp = "pet_god/evolute";
  public static readonly string PetSuccinctPassiveSkill = "pet/get_random_passive_skill";

  public static readonly string PetAddUniversalSpirit = "pet/use_universal_spirit";
  public static readonly string GodAddUniversalSpirit = "pet_god/use_universal_spirit";

  public static readonly string RemoveItemByID = "user/remove_item_serial";
  public static readonly string SummonPetNormal = "pet/create_pet_serial";
  public static readonly string SummonGodNormal = "pet_god/create_pet_god_serial";

  /// <summary>
  /// Guild chat shares guild/; history, sending and counting differ only in the last segment.
  /// </summary>
  public static readonly string GuildChatRoom_GetHistory = "guild/get_guild_message";
  public static readonly string GuildChatRoom_SendMessage = "guild/create_guild_message";
  public static readonly string GuildChatRoom_MessageCount = "guild/get_guild_message_count";
  public static readonly string GetRederictData = "system/get_item_sources";
  public static readonly string GetPurchaseAP = "user/get_purchase_ap_setting";
  public static readonly string PurchaseAP = "user/purchase_ap";
  public static readonly string UseItem = "user/use_item";
  public static readonly string UpdateGameMeta = "user/update_user_game_meta";

  public static readonly string GetBattleObj = "battle/get_battle";
  public static readonly string BattleReborn = "battle/revive";

  //COOP
  public static readonly string NormalCoopBattleList = "coop/battle/normal/all";
  public static readonly string EventCoopBattleList = "coop/battle/event/all";

  ///PVP
  public static readonly string PVP_Init = "pvp/pvp_init";
  public static readonly string PVP_OpponentDetail = "pvp/get_opponent_detail";
  public static readonly string PVP_RefreshOpponent = "pvp/refresh_opponent";
  public static readonly string PVP_BattleStart = "pvp/battle/%BATTLE_ID%/start";
  public static readonly string PVP_BattleEnd = "pvp/battle/%BATTLE_ID%/end";
  public static readonly string PVP_rankingList = "pvp/get_ranking_list";
  public static readonly string PVP_Replay = "pvp/get_pvp_replay";
  public static readonly string PVP_store_list = "pvp/get_store_list";
  public static readonly string PVP_battle_record = "pvp/get_pvp_record";
  public static readonly string PVP_purchase_gift = "pvp/purchase_gift";
  public static readonly string PVP_Refill = "pvp/refill_pvp";
  public static readonly string PVP_SeasonReward = "pvp/get_pvp_prize";
  public static readonly string PVP_LastSeasonRecoard = "pvp/get_last_quarter_detail";
  public static readonly string PVP_OpponentList = "pvp/get_user_pvp_opponents";
  public static readonly string PVP_CDReduce = "pvp/clear_pvp_battle_cd";

  //PVP -Tower
  public static readonly string PVPTower_BattleStart = "pvp_tower/battle_start/";
  public static readonly string PVPTower_BattleEnd = "pvp_tower/battle_end/";
  public static readonly string PVPTower_GetDetail = "pvp_tower/get_pvp_tower_detail";
  public static readonly string PVPTower_InitTower = "pvp_tower/init_pvp_tower";
  public static readonly string PVPTower_ResetBattle = "pvp_tower/reset_pvp_tower";
  public static readonly string PVPTower_CardDraw = "pvp_tower/draw_remain_rewards/";
  public static readonly string GetPVPTowerShopData = "pvp_tower/shop_record";
  public static readonly string PVPTowerShopPurchaseItem = "pvp_tower/purchase";

  //PVP -DeathMatch
  public static readonly string GetDeathMatchRecordList = "pvp_death_match/replay_list";
  public static readonly string GetDeathMatchRecordDetail = "pvp_death_match/replay_detail";
  public static readonly string DeathMatchReplayStart = "pvp_death_match/replay_start";

  public static readonly string GetDeathMatchShopData = "pvp_death_match/user_shop_record";
  public static readonly string DeathMatchShopPurchaseItem = "pvp_death_match/purchase";

  public static readonly string DeathMatchRankingList = "pvp_death_match/top_ranking";
  public static readonly string DeathMatchRankingPlayerDetail = "pvp_death_match/top_ranking_detail";
  public static readonly string DeathMatchRankingFinalsPlayerDetail = "pvp_death_match/final/user_detail";

  public static readonly string GetDeathMatchSeasonInfo = "pvp_death_match/season_info";

  public static readonly string GetDeathMatchOpponentList = "pvp_death_match/opponents";

  public static readonly string RefreshDeathMatchOpponentList = "pvp_death_match/refresh_opponents";

  public static readonly string RefillChallengeCount = "pvp_death_match/purchase_match_point";

  /// <summary>
  /// Already contains a query string, so any further parameter must be appended with &amp; rather
  /// than ?. %USER_ID% is replaced inside that query.
  /// </summary>
  public static readonly string GetDeathMatchOpponentDetail = "pvp_death_match/opponent_detail?opponent_id=%USER_ID%";

  public static readonly string ClaimDeathMatchTrialWinReward = "pvp_death_match/collect_total_win_reward";

  public static readonly string DeathMatchTeamEdit = "pvp_death_match/update_death_match_team";

  /// <summary>
  /// The query holds percent-encoded JSON: %5B and %5D are [ and ], and %22 is a double quote.
  /// Filled and decoded, it reads user_list=["id1","id2"]. Because those escapes also start with %,
  /// substitution must target the exact tokens %GROUP_ID%, %USER_1_ID% and %USER_2_ID%, not any
  /// text between percent signs.
  /// </summary>
  public static readonly string DeathMatchGetFinal32UserBattleData = "pvp_death_match/final/battle_data?group_id=%GROUP_ID%&user_list=%5B%22%USER_1_ID%%22,%22%USER_2_ID%%22%5D";
  /// <summary>
  /// Uses the same group and user tokens as the battle-data path above, but with a single plain
  /// user_id.
  /// </summary>
  public static readonly string DeathMatchGetFinal32UserDetail     = "pvp_death_match/final/user_detail?group_id=%GROUP_ID%&user_id=%USER_ID%";

  /// <summary>
  /// %USER_1_ID% and %USER_2_ID% fill user_id and opponent_id, using the same token names as the
  /// battle-data query.
  /// </summary>
  public static readonly string DeathMatchFinal32BattleStart = "pvp_death_match/final/battle_play?user_id=%USER_1_ID%&opponent_id=%USER_2_ID%";
  public static readonly string DeathMatchFinal32ReplayList   = "pvp_death_match/final/replay_list";
  public static readonly string DeathMatchFinal32ReplayStart  = "pvp_death_match/final/replay_start?replay_id=%REPLAY_ID%";

  /// <summary>
  /// Quest rewards sit under reward/; ClaimLevelReward further down also uses that prefix.
  /// </summary>
  public static readonly string AchievementData = "reward/get_user_reward_achievement";
  public static readonly string DailyQuestData = "reward/get_user_reward_daily";
  public static readonly string ClaimQuestReward = "reward/get_reward";
  public static readonly string GetDailyQuestActivityReward = "reward/get_user_daily_activity";
  public static readonly string ClaimDailyQuestActivityReward = "reward/claim_user_daily_activity";
  public static readonly string CompleteSpecialAchievement = "reward/complete_special_achievement";
  public static readonly string ClaimAllQuestRewardByType = "reward/get_rewards_by_one_click";

  /// <summary>
  /// Event quests use quest/, separate from the reward/ paths above.
  /// </summary>
  public static readonly string EventQuestSetting = "quest/get_quest_settings";
  public static readonly string EventQuestData = "quest/get_user_quest_list";
  public static readonly string ClaimEventQuest = "quest/claim_quest_reward";
  public static readonly string UserQuestEventList = "quest/get_user_quest_event_list";

  public static readonly string SetLeader = "pet/set_leader_pet";

  /// <summary>
  /// Explore quests and expeditions have their own prefixes, explore/ and expedition/, each with
  /// start, speed-up and claim segments.
  /// </summary>
  public static readonly string GetExploreQuest = "explore/get_explore_settings";
  public static readonly string StartExploreQuest = "explore/start";
  public static readonly string CancelExploreQuest = "explore/cancel";
  public static readonly string ResetExploreQuests = "explore/reset_quests";
  public static readonly string GetUserExploreQuests = "explore/get_user_explore_quests";
  public static readonly string ExploreQuestBoost = "explore/speed_up";
  public static readonly string ClaimExploreQuestReward = "explore/claim";
  public static readonly string GetExploreQuestResult = "explore/result";

  public static readonly string GetExpeditionRecord = "expedition/record";
  public static readonly string StartExpedition = "expedition/start";
  public static readonly string SpeedExpedition = "expedition/speed";
  public static readonly string ClaimExpedition = "expedition/claim";

  /// <summary>
  /// Sweeping runs under battle/, while buying sweep tickets is under user/.
  /// </summary>
  public static readonly string BattleRaid = "battle/battle_sweep";
  public static readonly string PurchaseSweepTicket = "user/purchase_sweep_ticket";

  public static readonly string GetLeaderBoradRankList = "user/top_rank_list";

  public static readonly string GetSpiritShopData = "pet/get_store_list";
  public static readonly string SpiritShopPurchaseGift = "pet/purchase_gift";
  public static readonly string RecyclePetSpirit = "pet/recycle_pet_spirit";

  public static readonly string GetGodSpiritShopData = "pet_god/get_store_list";
  public static readonly string GodSpiritShopPurchaseGift = "pet_god/purchase_gift";
  public static readonly string RecycleGodSpirit = "pet_god/recycle_pet_god_spirit";

  public static readonly string ClaimLevelReward = "reward/claim_growth_reward";

  public static readonly string GetChapterRewardStatus = "stage/get_user_chapter_reward";
  public static readonly string ClaimChapterReward = "stage/claim_chapter_reward";

  //Event Shop
  public static readonly string GetEventShopSetting = "shop/get_event_shop_settings";
  public static readonly string GetUserEventShopData = "shop/get_user_event_shop_data";
  public static readonly string PurchaseItem = "shop/purchase";

  /// <summary>
  /// Period packages use a nested period_package/ segment, unlike the flat purchase_gem and
  /// purchase_package paths.
  /// </summary>
  public static readonly string PurchaseGem = "mall/purchase_gem";
  public static readonly string PurchasePackage = "mall/purchase_package";
  public static readonly string PurchasePeriodPackage = "mall/period_package/purchase";
  public static readonly string GetUserPackageRecord = "mall/get_user_package_record";
  public static readonly string GetUserPeriodPackageRecord = "mall/period_package/record";

  public static readonly string CancelTransaction = "mall/cancel_transaction";
  public static readonly string CollectTransaction = "mall/collect_transaction";

  public static readonly string PurchaseSubscribe = "mall/subscribe";
  public static readonly string CollectSubscriptionReward = "mall/collect_subscription_reward";
  public static readonly string GetSubscriptionRecord = "mall/get_user_subscription_record";
  public static readonly string GetUncollectedRecord = "mall/get_user_uncollected_record";
  
  /// <summary>
  /// Settings downloads sit under system/ with get_..._settings names, except the pet CG list,
  /// which is under pet/.
  /// </summary>
  public static readonly string GetPetSettings = "system/get_pet_settings";
  public static readonly string GetSkillSettings = "system/get_skill_settings";
  public static readonly string GetPetGodSettings = "system/get_pet_god_settings";
  public static readonly string GetItemSettings = "system/get_item_settings";
  public static readonly string GetRewardSetting = "system/get_reward_settings";
  public static readonly string GetGachaSettings = "system/get_gachapon_settings";
  public static readonly string GetGlyphSettings = "system/get_glyph_settings";
  public static readonly string GetCompanionSettings = "system/get_companion_settings";
  public static readonly string GetPetSerialCg = "pet/get_pet_serial_cgs";

  public static readonly string GetBattleBanner = "stage/get_stage_promotion";

  public static readonly string GetUserProgressionRecord = "progression/get_user_progression_record";

  public static readonly string CalimGift = "redemption/user-redeem";

  //Glyph
  public static readonly string EquipGlyph = "glyph/equip";
  public static readonly string LevelUpGlyph = "glyph/level_up";
  public static readonly string StarUpGlyph = "glyph/star_up";
  public static readonly string LockUserGlyph = "glyph/lock";
  public static readonly string DecomposeGlyph = "glyph/decompose";
  public static readonly string RefreshUserGlyphList = "glyph/user_glyph_list";

  //Store
  public static readonly string GetStoreData = "store/get_store_record";
  public static readonly string StorePurchaseItem = "store/purchase";
  public static readonly string StoreRefreshItem = "store/refresh";

  public static readonly string GetCarnivalStoreRecord = "carnival/store/record";
  public static readonly string CarnivalStorePurchase = "carnival/store/purchase";

  //Wheel
  public static readonly string WheelShopPurchase = "wheel/shop_purchase";
  public static readonly string WheelPurchaseRecrod = "wheel/shop_record";
  public static readonly string SpinWheel = "wheel/spin";
  public static readonly string QueryUserWheelRecord = "wheel/record";
  public static readonly string PurchaseWheelToken = "wheel/purchase";

  //Companion
  public static readonly string GetUserCompanionList = "companion/list";
  public static readonly string UnlockCompanion = "companion/unlock";
  public static readonly string TrainCompanion = "companion/train";
  public static readonly string SendCompanionGift = "companion/award";
  public static readonly string CompanionLevelUpSkill = "companion/skill/level-up";
  public static readonly string PurchaseTrainEnergy = "companion/training-energy/purchase";
  public static readonly string UnlockEpisodeAnimation = "companion/animation/unlock";

  //PetEvent
  public static readonly string GetEventSetting = "pet_event_v2/settings";
  public static readonly string GetUserEventData = "pet_event/user";
  public static readonly string PurchaseEventEnergy = "pet_event/refill_energy";
  public static readonly string UpgradeBooster = "pet_event/upgrade_booster";
  public static readonly string EventClaimLevelReward = "pet_event/claim_level_reward";
  public static readonly string AddEventExp = "pet_event/add_exp";
  public static readonly string RefillEnergy = "pet_event_v2/refill_energy";
  public static readonly string PurchaseEnergy = "pet_event_v2/purchaseEnergy";
  public static readonly string DualMora = "pet_event_v2/start_game";


  //Subspace
  public static readonly string SubspaceSetting = "sub_space/settings";
  public static readonly string SubspaceUserBossRecord = "sub_space/boss_battle/record";

  //SubspaceGacha
  public static readonly string SubspaceGachaSetting = "event/sub-space/gachapon/record";
  public static readonly string SubspaceDrawGachapon = "event/sub-space/gachapon/draw";
  public static readonly string SubspaceNextGachaponStep = "event/sub-space/gachapon/nextPool";
  public static readonly string SubspaceClaimGachaponStepReward = "event/sub-space/gachapon/claimExtraReward";
  public static readonly string SubspaceBossBattleStart = "sub_space/battle_start";
  public static readonly string SubspaceBossBattleEnd = "sub_space/battle_end";

  //Union
  public static readonly string purchaseItemSetting = "user/purchase-item-list";
  public static readonly string BuyPurchaseItem = "user/purchase-item";
  public static readonly string SetEquipTitleName = "user/title/changeEquip";

  /// <summary>
  /// One order endpoint per payment channel, each under its own iap_ prefix. The last four contain
  /// an order_purchase or order_notify segment.
  /// </summary>
  public static readonly string PayCenterPurchase = "iap_paycenter/paycenter_purchase";
  public static readonly string BC8XPurchase = "iap_8x/order_purchase";
  public static readonly string DranolixPurchase = "iap_dranolix/order_notify";
  public static readonly string NutakuPurchase = "iap_nutaku/nutaku_order_notify";
  public static readonly string TORVATRAPurchase = "iap_torvatra/torvatra_order_notify";

}
