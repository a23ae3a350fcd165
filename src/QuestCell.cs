using UnityEngine;

/// <summary>
/// One daily quest or achievement of the quest page: description, progress and reward, claimed
/// through ManagerQuest once completed.
/// </summary>
public class QuestCell : MonoBehaviour {
	public RewardIconController rewardIcon;
	public UIProgressBar progressBar;
	public UILabel processLabel;
	public UILabel description;
	public UILabel value;
	public UIButtonModule claimButton;
	public GameObject mask;

	public QuestData questData;

	/// <summary>Pooled cells are reused across quests, so everything is redrawn on each call.</summary>
	public void Setup(QuestData data) {
		questData = data;
		description.text = questData.Description;
		value.text = questData.RewardList.Count > 0 ? questData.RewardList[0].Value.ToString() : "";
		if (questData.RewardList.Count > 0) {
			rewardIcon.SetupRewardData(questData.RewardList[0]);
		}

		mask.SetActive(questData.Status == QuestStatus.Collected);
		claimButton.gameObject.SetActive(questData.Status == QuestStatus.Completed);

		// The label caps progress at the total, so 12 of 10 reads "10/10".
		int total = questData.SettingData != null ? questData.SettingData.TotalCount : 0;
		processLabel.text = string.Format("{0}/{1}", Mathf.Min(questData.CurrentCount, total), total);
		progressBar.value = total > 0 ? questData.CurrentCount / (float)total : 0f;
	}

	public void Claim() {
		ManagerQuest.Instance.ClaimQuest(questData, () => {
			claimButton.gameObject.SetActive(false);
			mask.SetActive(true);
		});
	}
}
