using UnityEngine;

/// <summary>
/// One quest of the consecutive (top-up) event: title, description, the player's progress against
/// the target and the first reward; claimed through ConsecutiveEventManager once completed.
/// </summary>
public class ConsecutiveEventQuestCell : MonoBehaviour {
	public UILabel title;
	public UILabel description;
	public UILabel processLabel;
	public UIProgressBar progressBar;
	public RewardIconController rewardIcon;
	public UIButtonModule claimButton;
	public GameObject mask;

	public ConsecutiveEventQuestSetting quest;
	System.Action<bool> claimFinish;

	public void Setup(ConsecutiveEventQuestSetting setting, System.Action<bool> claimFinish) {
		quest = setting;
		this.claimFinish = claimFinish;
		title.text = quest.title;
		description.text = quest.description;
		if (quest.rewardList != null && quest.rewardList.Count > 0) {
			rewardIcon.SetupRewardData(quest.rewardList[0]);
		}

		EventQuestStatus status = quest.getQuestStatus();
		mask.SetActive(status == EventQuestStatus.Collected);
		claimButton.gameObject.SetActive(status == EventQuestStatus.Completed);

		// The label caps progress at the target, so 4 of 3 reads "3/3".
		int current = quest.getProgressCount();
		processLabel.text = string.Format("{0}/{1}", Mathf.Min(current, quest.targetScore), quest.targetScore);
		progressBar.value = quest.targetScore > 0 ? current / (float)quest.targetScore : 0f;
	}

	public void Claim() {
		StartCoroutine(ConsecutiveEventManager.ClaimQuestReward(quest.eventId, quest.questId, claimFinish));
	}
}
