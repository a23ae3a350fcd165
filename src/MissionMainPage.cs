using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Quest page: one tab per quest type (the tab index is the QuestSetting.QuestType value: daily
/// quests, the main page's event quests, achievements) and the day's activity score. A cell claims
/// its quest; the claim-all button claims the shown tab's rewards. The lists and badges redraw as
/// ManagerQuest reports new data.
/// </summary>
public class MissionMainPage : PageControllerBase {

	/// <summary>Set while a claim is under way (ManagerQuest sets and clears it); a claim-all waits for it.</summary>
	public static bool isClaimProcess;

	public UIScrollModule questScrollModule;
	public UIScrollModule eventQuestScrollModule;

	public UILabel activityLabel;
	public UIProgressBar activityBar;

	public GameObject dailyBadge;
	public GameObject eventQuestBadge;
	public GameObject achievementBadge;

	QuestSetting.QuestType currentTab = QuestSetting.QuestType.Daily;

	#region override

	public override void pageSignature() {
		signature = PageSignature.MissionMainPage;
	}

	public override void Awake() {
		base.Awake();
		title = Localization.Get("Quest");
	}

	protected override IEnumerator loading() {
		yield return StartCoroutine(questScrollModule.initPool(7, UpdateQuestCell, 1, 2));
		yield return StartCoroutine(eventQuestScrollModule.initPool(7, UpdateEventQuestCell, 1, 2));

		ManagerQuest.Instance.UpdateNotification = Refresh;
		ManagerQuest.Instance.UpdateActivity = ActivityUpdate;
		ManagerQuest.Instance.OnClaimRewardSuccss = addPoint => Refresh();
		Refresh();
	}

	public override void didAppear() {
		base.didAppear();
		isClaimProcess = false;
	}

	#endregion

	#region Tabs

	/// <summary>0 daily, 1 event quests, 2 achievements.</summary>
	public void OnTabClicked(int tabIdx) {
		if (currentTab == (QuestSetting.QuestType)tabIdx)
			return;
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		currentTab = (QuestSetting.QuestType)tabIdx;
		Refresh();
	}

	/// <summary>
	/// Claims every reward of the shown tab; ManagerQuest takes the daily and event tabs only. The
	/// server's lists are fetched again afterwards, which redraws the page.
	/// </summary>
	public void OnClickClaimAll() {
		if (isClaimProcess)
			return;
		ManagerQuest.Instance.ClaimAllQuest((int)currentTab, response => {
			SoundManger.PlaySound(SoundManger.SoundEffectType.func_achievement_reach);
			PopupAlert.ShowAlertMessage(Localization.Get("popup_collect_success"), 1.5f, "FFFFFFFF", 10002);
			isClaimProcess = false;
			ManagerQuest.Instance.RefreshQuestData();
		});
	}

	#endregion

	void Refresh() {
		questScrollModule.gameObject.SetActive(currentTab != QuestSetting.QuestType.EventQuest);
		eventQuestScrollModule.gameObject.SetActive(currentTab == QuestSetting.QuestType.EventQuest);
		if (currentTab == QuestSetting.QuestType.EventQuest) {
			eventQuestScrollModule.RefreshDataList(EventQuestList());
		}
		else {
			questScrollModule.RefreshDataList(QuestList());
		}
		dailyBadge.SetActive(ManagerQuest.Instance.HasTypeNotification(QuestSetting.QuestType.Daily));
		eventQuestBadge.SetActive(ManagerQuest.Instance.HasTypeNotification(QuestSetting.QuestType.EventQuest));
		achievementBadge.SetActive(ManagerQuest.Instance.HasTypeNotification(QuestSetting.QuestType.Achievement));
		ActivityUpdate();
	}

	/// <summary>Quests to claim first, then those under way, the claimed ones last; ties by setting id.</summary>
	List<object> QuestList() {
		return ManagerQuest.Instance.GetQuestData(currentTab)
			.OrderBy(q => StatusOrder(q.Status)).ThenBy(q => q.SettingID)
			.Cast<object>().ToList();
	}

	/// <summary>The event quests of the main page (event id 0).</summary>
	List<object> EventQuestList() {
		return ServerSettingManager.Instance.dict_EventQuestSettings.Values
			.SelectMany(group => group.Values).Where(q => q.eventId == 0)
			.OrderBy(q => StatusOrder(q.Status)).ThenBy(q => q.id)
			.Cast<object>().ToList();
	}

	static int StatusOrder(QuestStatus status) {
		return status == QuestStatus.Completed ? 0 : status == QuestStatus.Incomplete ? 1 : 2;
	}

	/// <summary>The day's activity score against the last activity step's target.</summary>
	void ActivityUpdate() {
		var activity = MainGameController.RunningGame.dailyQuestActivityData;
		int score = activity != null ? activity.currentScore : 0;
		var steps = ServerSettingManager.Instance.dailyQuestActivitySettingList;
		int top = steps != null && steps.Count > 0 ? steps.Max(s => s.targetScore) : 0;
		activityLabel.text = top > 0 ? string.Format("{0}/{1}", Mathf.Min(score, top), top) : score.ToString();
		activityBar.value = top > 0 ? Mathf.Min(score, top) / (float)top : 0f;
	}

	void UpdateQuestCell(GameObject go, object data) {
		go.GetComponent<QuestCell>().Setup(data as QuestData);
	}

	void UpdateEventQuestCell(GameObject go, object data) {
		go.GetComponent<CarnivalQuestCell>().Setup(data as EventQuestSetting, Refresh);
	}

	/// <summary>Clears the quest callbacks so they stop pointing at this page.</summary>
	void OnDestroy() {
		ManagerQuest.Instance.OnClaimRewardSuccss = null;
		ManagerQuest.Instance.UpdateActivity = null;
		ManagerQuest.Instance.UpdateNotification = null;
	}
}
