using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Page of the running consecutive (top-up) event: its banner, the days of daily top-up done and
/// whether today's is, and its quests with the player's progress, each claimed from its cell. The
/// player's progress (ConsecutiveEventManager.QueryUserProgress) is fetched before the page opens.
/// </summary>
public class ConsecutiveEventPage : PageControllerBase {

	public UIScrollModule questScrollModule;
	public ImageFromFile banner;
	public UILabel dailyProgressLabel;
	public GameObject todayPurchasedMark;

	ConsecutiveEventSetting eventSetting;

	#region override

	public override void pageSignature() {
		signature = PageSignature.ConsecutiveEventPage;
	}

	public override void Awake() {
		base.Awake();
		title = Localization.Get("ConsecutiveEvent");
		eventSetting = ConsecutiveEventManager.getCurrentEvent();
		banner.LoadTex(eventSetting.bannerUrl);
	}

	protected override IEnumerator loading() {
		yield return StartCoroutine(questScrollModule.initPool(4, UpdateQuestCell, 1, 2));
		QuestUpdate();
	}

	#endregion

	/// <summary>Quests to claim first, then those under way, the claimed ones last; ties by quest id.</summary>
	void QuestUpdate() {
		List<object> result = eventSetting.getQuestList()
			.OrderBy(q => q.getQuestStatus() == EventQuestStatus.Completed ? 0 : q.getQuestStatus() == EventQuestStatus.Normal ? 1 : 2)
			.ThenBy(q => q.questId)
			.Cast<object>().ToList();
		questScrollModule.RefreshDataList(result);
		dailyProgressLabel.text = eventSetting.getDailyTopupQuestProgress().ToString();
		todayPurchasedMark.SetActive(eventSetting.isFinishPurchaseToday());
	}

	void UpdateQuestCell(GameObject go, object data) {
		go.GetComponent<ConsecutiveEventQuestCell>().Setup((ConsecutiveEventQuestSetting)data, success => {
			if (success && this != null) {
				QuestUpdate();
			}
		});
	}
}
