/*
 * Event hub for user activity. Each public method packs its arguments, usually into a UniRx Tuple,
 * and pushes them through one Subject, which calls the current subscribers synchronously on the
 * caller's thread. Subscribers read tuple fields by position (Item1, Item2 and so on), so the
 * argument order of each method is a contract with them. Some methods emit through Instance and
 * others through this object, which differs only if extra objects are made with the public default
 * constructor.
 */
using System.Collections.Generic;
using UniRx;

public class UserActivityStream
{
	private static UserActivityStream _instance;

	public Subject<PlayerData> OnLogin = new Subject<PlayerData>();

	/// <summary>
	/// OnStartBattle and OnBattleStart are separate subjects, fed by StartBattle and BattleStart
	/// respectively; a subscriber to one hears nothing from the other.
	/// </summary>
	public Subject<GameEngine_Battle.BattleObject> OnStartBattle = new Subject<GameEngine_Battle.BattleObject>();

	public Subject<GameEngine_Battle.BattleObject> OnBattleStart = new Subject<GameEngine_Battle.BattleObject>();

	public Subject<GameEngine_Battle.BattleObject> OnCompleteBattle = new Subject<GameEngine_Battle.BattleObject>();

	/// <summary>
	/// Item1 is the battle and Item2 the cause text passed to LoseBattle.
	/// </summary>
	public Subject<Tuple<GameEngine_Battle.BattleObject, string>> OnBattleFail = new Subject<Tuple<GameEngine_Battle.BattleObject, string>>();

	public Subject<int> OnDownloadStart = new Subject<int>();

	public Subject<Tuple<int, float>> OnDownloadEnd = new Subject<Tuple<int, float>>();

	public Subject<Tuple<string, string>> OnSummonPet = new Subject<Tuple<string, string>>();

	public Subject<string> OnViewPage = new Subject<string>();

	public Subject<string> OnViewPackage = new Subject<string>();

	public Subject<int> OnObtainGems = new Subject<int>();

	public Subject<Tuple<string, int>> OnUseGemOnFeature = new Subject<Tuple<string, int>>();

	public Subject<Tuple<string, string>> OnGetMissionReward = new Subject<Tuple<string, string>>();

	public Subject<Tuple<int, int>> OnGuildAltarDevote = new Subject<Tuple<int, int>>();

	public Subject<Tuple<string, Dictionary<string, int>>> OnGuildBuildingUp = new Subject<Tuple<string, Dictionary<string, int>>>();

	public Subject<bool> OnTutorialStart = new Subject<bool>();

	public Subject<bool> OnTutorialComplete = new Subject<bool>();

	public Subject<TutorialStepID> OnTutorialStepUpdate = new Subject<TutorialStepID>();

	public Subject<Tuple<string, int>> OnLoadingProgress = new Subject<Tuple<string, int>>();

	public Subject<Tuple<int, int>> OnAssetDownloadStart = new Subject<Tuple<int, int>>();

	public Subject<Tuple<int, int, float>> OnAssetDownloadFinish = new Subject<Tuple<int, int, float>>();

	/// <summary>
	/// Fed by BattleResult. Because the result is a struct, each subscriber gets its own copy of
	/// the fields, but the petIds and items lists are shared references.
	/// </summary>
	public Subject<StageBattleResult> OnBattleResult = new Subject<StageBattleResult>();

	public Subject<Tuple<int, Dictionary<string, UserCompanionRecord>>> OnRoomView = new Subject<Tuple<int, Dictionary<string, UserCompanionRecord>>>();

	public Subject<Tuple<int, int, int>> OnExploreView = new Subject<Tuple<int, int, int>>();

	public Subject<Tuple<List<string>, int, string, List<RewardData>, int>> OnExploreCliamReward = new Subject<Tuple<List<string>, int, string, List<RewardData>, int>>();

	public Subject<Tuple<List<string>, List<string>, int, int, int>> OnArenaTeamUpdate = new Subject<Tuple<List<string>, List<string>, int, int, int>>();

	public Subject<Tuple<int, int, List<RewardData>>> OnArenaPurchase = new Subject<Tuple<int, int, List<RewardData>>>();

	/// <summary>
	/// Item order is gem, coin, gold, chapter, difficulty, stage, matching the parameters of
	/// PlayerLoginWallet.
	/// </summary>
	public Subject<Tuple<int, int, int, int, string, int>> OnPlayerWalletUpdate = new Subject<Tuple<int, int, int, int, string, int>>();

	public Subject<string> OnFirstPurchasePopupClose = new Subject<string>();

	public Subject<int> OnSummonedPetPageView = new Subject<int>();

	public Subject<Tuple<string, int, int, int, int>> OnPetDetailView = new Subject<Tuple<string, int, int, int, int>>();

	public Subject<Tuple<int, string, int, int>> OnChapterMapView = new Subject<Tuple<int, string, int, int>>();

	public Subject<Tuple<int, int, int>> OnFriendPageView = new Subject<Tuple<int, int, int>>();

	public Subject<Tuple<int, string, string, float, string, List<RewardData>>> OnFinishPurchase = new Subject<Tuple<int, string, string, float, string, List<RewardData>>>();

	public Subject<string> OnSubspaceView = new Subject<string>();

	public Subject<Tuple<string, string, int>> OnSubspaceMapView = new Subject<Tuple<string, string, int>>();

	public Subject<Tuple<string, string>> OnSubspaceUnlockBoss = new Subject<Tuple<string, string>>();

	public Subject<Tuple<string, int, bool>> OnSubspaceNextGachaPool = new Subject<Tuple<string, int, bool>>();

	/// <summary>
	/// Lazily creates the shared stream on first read; the same object serves every later call.
	/// </summary>
	public static UserActivityStream Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new UserActivityStream();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Maps a quest type to a page name and reports it through ViewPage, and so to OnViewPage
	/// subscribers; any other type still emits a view with an empty page name.
	/// </summary>
	public void MissionTabView(QuestSetting.QuestType questType)
	{
		string page = "";
		switch (questType)
		{
		case QuestSetting.QuestType.Daily:
			page = "MissionTab_Daily";
			break;
		case QuestSetting.QuestType.Event:
			page = "MissionTab_Event";
			break;
		case QuestSetting.QuestType.Achievement:
			page = "MissionTab_Achievement";
			break;
		}
		Instance.ViewPage(page);
	}

	/// <summary>
	/// The three GetMissionReward overloads reduce different quest records to the same pair of id
	/// as a string and description, so subscribers need not know which kind was claimed.
	/// </summary>
	public void GetMissionReward(EventQuestSetting quest)
	{
		Instance.OnGetMissionReward.OnNext(new Tuple<string, string>(quest.id.ToString(), quest.description));
	}

	public void GetMissionReward(QuestSetting quest)
	{
		Instance.OnGetMissionReward.OnNext(new Tuple<string, string>(quest.ID.ToString(), quest.Description));
	}

	public void GetMissionReward(LevelMissionData levelMission)
	{
		Instance.OnGetMissionReward.OnNext(new Tuple<string, string>(levelMission.ID.ToString(), levelMission.Description));
	}

	public void SummonPet(string method, string petId)
	{
		Instance.OnSummonPet.OnNext(new Tuple<string, string>(method, petId));
	}

	public void BattleStart(GameEngine_Battle.BattleObject battle)
	{
		Instance.OnBattleStart.OnNext(battle);
	}

	public void StartBattle(GameEngine_Battle.BattleObject battle)
	{
		Instance.OnStartBattle.OnNext(battle);
	}

	public void CompleteBattle(GameEngine_Battle.BattleObject battle)
	{
		Instance.OnCompleteBattle.OnNext(battle);
	}

	public void UseGemOnFeature(string feature, int cost)
	{
		Instance.OnUseGemOnFeature.OnNext(new Tuple<string, int>(feature, cost));
	}

	public void ViewPage(string page)
	{
		Instance.OnViewPage.OnNext(page);
	}

	/// <summary>
	/// DonateType and count are forwarded unchecked as Item1 and Item2.
	/// </summary>
	public void GuildAltarDevote(int DonateType, int count)
	{
		Instance.OnGuildAltarDevote.OnNext(new Tuple<int, int>(DonateType, count));
	}

	public void LoseBattle(GameEngine_Battle.BattleObject battle, string cause)
	{
		Instance.OnBattleFail.OnNext(new Tuple<GameEngine_Battle.BattleObject, string>(battle, cause));
	}

	/// <summary>
	/// The items dictionary is passed by reference as Item2, so subscribers see any later changes
	/// the caller makes to it.
	/// </summary>
	public void GuildBuildingUp(string build, Dictionary<string, int> items)
	{
		Instance.OnGuildBuildingUp.OnNext(new Tuple<string, Dictionary<string, int>>(build, items));
	}

	public void ShopPurchase(string shop, string id, int amount, int cost)
	{
	}

	/// <summary>
	/// Both tutorial methods always emit true, so only the event's arrival matters; they emit
	/// through this object, not Instance.
	/// </summary>
	public void TutorialStart()
	{
		OnTutorialStart.OnNext(true);
	}

	public void TutorialEnd()
	{
		OnTutorialComplete.OnNext(true);
	}

	public void TutorialStepUpdate(TutorialStepID step)
	{
		OnTutorialStepUpdate.OnNext(step);
	}

	/// <summary>
	/// percent is forwarded as given, with no clamping to 0..100 here.
	/// </summary>
	public void UpdateLoading(string loadReason, int percent)
	{
		OnLoadingProgress.OnNext(new Tuple<string, int>(loadReason, percent));
	}

	/// <summary>
	/// FinishDownload emits the same two numbers and adds the elapsed time as Item3.
	/// </summary>
	public void StartDownload(int fileVersion, int fileCount)
	{
		OnAssetDownloadStart.OnNext(new Tuple<int, int>(fileVersion, fileCount));
	}

	public void FinishDownload(int fileVersion, int fileCount, float timeInDownload)
	{
		OnAssetDownloadFinish.OnNext(new Tuple<int, int, float>(fileVersion, fileCount, timeInDownload));
	}

	public void BattleResult(StageBattleResult result)
	{
		OnBattleResult.OnNext(result);
	}

	/// <summary>
	/// The companion dictionary is passed by reference, so subscribers see any later changes the
	/// caller makes to it.
	/// </summary>
	public void PlayRoomView(int monsterOwned, Dictionary<string, UserCompanionRecord> userCompanions)
	{
		OnRoomView.OnNext(new Tuple<int, Dictionary<string, UserCompanionRecord>>(monsterOwned, userCompanions));
	}

	public void ExploreView(int questAvailable, int questInProgress, int refreshTimes)
	{
		OnExploreView.OnNext(new Tuple<int, int, int>(questAvailable, questInProgress, refreshTimes));
	}

	/// <summary>
	/// coin defaults to 0 when omitted and lands in Item5, after the rewards list.
	/// </summary>
	public void ExploreCliamReward(List<string> petIds, int successRate, string result, List<RewardData> rewards, int coin = 0)
	{
		OnExploreCliamReward.OnNext(new Tuple<List<string>, int, string, List<RewardData>, int>(petIds, successRate, result, rewards, coin));
	}

	/// <summary>
	/// Item order is atkTeam, defTeam, eloScroe, currency, rank.
	/// </summary>
	public void AreanaUpdate(List<string> atkTeam, List<string> defTeam, int eloScroe, int currency, int rank)
	{
		OnArenaTeamUpdate.OnNext(new Tuple<List<string>, List<string>, int, int, int>(atkTeam, defTeam, eloScroe, currency, rank));
	}

	public void AreanaPurchase(int totalCurrency, int productCost, List<RewardData> rewards)
	{
		OnArenaPurchase.OnNext(new Tuple<int, int, List<RewardData>>(totalCurrency, productCost, rewards));
	}

	public void PlayerLoginWallet(int gem, int coin, int gold, int chapter, string difficulty, int stage)
	{
		OnPlayerWalletUpdate.OnNext(new Tuple<int, int, int, int, string, int>(gem, coin, gold, chapter, difficulty, stage));
	}

	public void CloseFirstPurchasePopup(string action)
	{
		OnFirstPurchasePopupClose.OnNext(action);
	}

	public void ViewSummonedPetPage(int petCount)
	{
		OnSummonedPetPageView.OnNext(petCount);
	}

	/// <summary>
	/// Item order is name, id, level, quality, rarity.
	/// </summary>
	public void ViewPetDetail(string name, int id, int level, int quality, int rarity)
	{
		OnPetDetailView.OnNext(new Tuple<string, int, int, int, int>(name, id, level, quality, rarity));
	}

	public void ViewChapterMap(int chapter, string different, int currentCrown, int stage)
	{
		OnChapterMapView.OnNext(new Tuple<int, string, int, int>(chapter, different, currentCrown, stage));
	}

	/// <summary>
	/// friendCount, apGet and apGive become Item1 to Item3 in that order.
	/// </summary>
	public void ViewFriendPage(int friendCount, int apGet, int apGive)
	{
		OnFriendPageView.OnNext(new Tuple<int, int, int>(friendCount, apGet, apGive));
	}

	/// <summary>
	/// Without rewardList, Item6 is null, so subscribers must check it before iterating.
	/// </summary>
	public void PurchaseFinish(int vipLevel, string productName, string productId, float price, string status, List<RewardData> rewardList = null)
	{
		OnFinishPurchase.OnNext(new Tuple<int, string, string, float, string, List<RewardData>>(vipLevel, productName, productId, price, status, rewardList));
	}

	public void ViewSubspace(string eventId)
	{
		OnSubspaceView.OnNext(eventId);
	}

	/// <summary>
	/// ViewSubspaceMap and UnlockSubspaceBoss both put eventId and difficulty in Item1 and Item2;
	/// the map view adds the stage as Item3.
	/// </summary>
	public void ViewSubspaceMap(string eventId, string difficulty, int stage)
	{
		OnSubspaceMapView.OnNext(new Tuple<string, string, int>(eventId, difficulty, stage));
	}

	public void UnlockSubspaceBoss(string eventId, string difficulty)
	{
		OnSubspaceUnlockBoss.OnNext(new Tuple<string, string>(eventId, difficulty));
	}

	public void NextSubspaceGachaPool(string eventId, int stepId, bool drawAll)
	{
		OnSubspaceNextGachaPool.OnNext(new Tuple<string, int, bool>(eventId, stepId, drawAll));
	}
}
