/*
 * Renders one companion unlock criterion: its description, and either a completion tick or a
 * progress label showing completed over total from the criterion's progress pair, e.g. "3/5".
 */
using UnityEngine;
using System.Collections.Generic;
using ServerModels;

public class CompanionUnlockConditionBar : MonoBehaviour
{
	public int completeNum;

	public int totalNum;


	public UILabel DescriptionLabel;

	public UILabel ProgressLabel;

	public GameObject finishTick;

	public void Setup(CompanionCriteriaSetting companionCriteriaSetting)
	{
		DescriptionLabel.text = companionCriteriaSetting.GetDescription();

		finishTick.SetActive(companionCriteriaSetting.IsCompleted());
		ProgressLabel.gameObject.SetActive(!companionCriteriaSetting.IsCompleted());

		KeyValuePair<int, int> progress = companionCriteriaSetting.GetProgress();
		completeNum = progress.Key;
		totalNum = progress.Value;
		ProgressLabel.text = completeNum + "/" + totalNum;
	}
}
