/*
 * One row of the carnival quest list, reused by the scroll pool. Setup fixes the text for a quest
 * and sets which of the mask, claim, redirect and in-progress controls show from the quest status,
 * plus the progress bar. Claim asks ManagerQuest to claim the reward and, on success, marks the
 * row collected and calls the callback given to Setup.
 */
using UnityEngine;

public class CarnivalQuestCell : MonoBehaviour {
	public RewardIconController rewardIcon;
	public UIProgressBar progressBar;
	public UILabel processLabel;
	public UILabel inProcessLabel;
	public UILabel description;
	public UILabel value;
	public UIButtonModule rediectButton;
	public UIButtonModule claimButton;
	public GameObject mask;

	public GameObject rewardiconPrefab;

	public EventQuestSetting questSetting;
	public System.Action claimSuccess;
	public void Setup(EventQuestSetting setting, System.Action claimSuccess) {
		this.claimSuccess = claimSuccess;
		// Pooled cells get the same quest again on refresh. Text is rewritten only when the quest
		// object changes, and rewardList must have at least one entry.
		if (questSetting != setting) {
			questSetting = setting;
			description.text = questSetting.description;
			value.text = setting.rewardList[0].Value.ToString();
		}

		mask.SetActive(questSetting.Status == QuestStatus.Collected);
		rediectButton.gameObject.SetActive(questSetting.Status == QuestStatus.Incomplete && questSetting.gameSystem != GameSystem.DEFAULT);
		claimButton.gameObject.SetActive(questSetting.Status == QuestStatus.Completed);
		inProcessLabel.gameObject.SetActive(questSetting.Status == QuestStatus.Incomplete && questSetting.gameSystem == GameSystem.SYSTEM);

		//Setup progress
		int current = 0;
		if (questSetting.Data != null) {
			current = questSetting.Data.count;
		}
		// The label is capped at the total, so 7 of 5 shows as "5/5".
		processLabel.text = string.Format("{0}/{1}", Mathf.Min(current, questSetting.totalCount), questSetting.totalCount);
		progressBar.value = current / (float)(questSetting.totalCount);
	}

	public void Claim() {
		ManagerQuest.Instance.ClaimEventQuest(questSetting, () => {
			claimButton.gameObject.SetActive(false);
			mask.gameObject.SetActive(true);
			// Sets the local quest data to 1 without waiting for the next server refresh.
			questSetting.Data.status = 1;
			if (claimSuccess != null) {
				claimSuccess();
			}
		});
	}

	public void Redirect() {
		MainSceneController.Instance.QuestRediect(questSetting.gameSystem, questSetting.subSystem, questSetting.questParam1, questSetting.questParam2);
	}


}
