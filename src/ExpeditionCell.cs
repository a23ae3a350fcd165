/*
 * Expedition row that either counts down to a finish time, with a skip priced in gems, or shows
 * its rewards. SetUpExpeditionCell picks the mode by comparing the finish time with server time.
 * In process mode, Start launches a one-second countdown, and each tick redraws the time and
 * recomputes GemCost. When time runs out or a skip completes, StopCountDown shows the rewards,
 * fetching them through GetRewardData if none were set, and then CellProcessEnd is raised. OnSkip
 * hands the skip to SkipProcess, which reports back either rewards or a new finish time.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ExpeditionCell : MonoBehaviour {

	public enum DisplayMode{
		Finish,
		Process
	}
	public delegate void ProcessEndDelegate();
	public ProcessEndDelegate CellProcessEnd;

	/// <summary>
	/// The caller supplies rewards through the callback; ShowReward uses this only when no rewards
	/// are set.
	/// </summary>
	public delegate void GetRewardDataDelegate(Action<List<RewardData>> OnComplete);
	public GetRewardDataDelegate GetRewardData;

	public UILabel BattleNumberLabel;
	public UILabel FinishLabel;
	public UILabel CountDownLabel;
	public UILabel SkipRequireLabel;		

	public UIGrid RewardGrid;
	public UIButton SkipButton;

	public GameObject RewardObj;
	public GameObject DetailContainerObj;
	public GameObject ProcessContainerObj;

	public DisplayMode Mode;

	/// <summary>
	/// Receives the cost, the seconds left, a callback for rewards once skipped and a callback with
	/// a new finish time.
	/// </summary>
	public delegate void SkipPrcoessDelegate(int gemCost,long remainTime, Action<List<RewardData>> OnComplete, Action<long> RemainTimeUpdate);
	public SkipPrcoessDelegate SkipProcess;

	private int GemCost;
	private long FinishTime;

	protected List<RewardData> rewards;
	IEnumerator ICountdown;
	WaitForSeconds CountDownDelay;

	/// <summary>
	/// Gem price per unit of remaining time, read again from server settings on each use.
	/// </summary>
	static int GemCostPerMin => ServerSettingManager.Instance.expeditionSpeedCostPerMin;

	public void SetUpExpeditionCell(long FinishTime){

		// A finish time equal to the current server time already counts as finished.
		if(FinishTime > GameTime.Instance.ServerUnixForCountDown){
			Mode = DisplayMode.Process;
			ShowProcess();
		}else{
			Mode = DisplayMode.Finish;
			if(ICountdown != null){
				StopCoroutine(ICountdown);
				ICountdown = null;
			}
			ShowReward();
		}
			
		this.FinishTime = FinishTime;

		// Re-enables the skip button, which OnSkip disables while a skip is pending.
		SkipButton.GetComponent<BoxCollider>().enabled = true;
	}

	void Start () {	

		switch(Mode){
		case DisplayMode.Process:
			StartCountDown();
			break;
		}
	}

	void Update () {
		
	}

	public void SetUpReward(List<RewardData> rewards){
		this.rewards = rewards;
	}

	void StartCountDown(){
		// The coroutine object is kept so that StopCountDown can stop this same instance.
		if(ICountdown == null)
			ICountdown = StartCountDownCR();
		StartCoroutine(ICountdown);
	}

	IEnumerator StartCountDownCR(){
		// The loop only checks that FinishTime is positive; the real end is detected in
		// UpdateCountDownText, which stops this coroutine once the remaining time is zero or
		// below.
		while(FinishTime > 0){
			UpdateCountDownText();
            if (CountDownDelay == null)
            {
                // A single WaitForSeconds is cached and reused on every tick.
                CountDownDelay = new WaitForSeconds(1);
            }
            yield return CountDownDelay;
		}

		ICountdown = null;
	}

	void StopCountDown(){
		if(ICountdown != null){
			StopCoroutine(ICountdown);
			ICountdown = null;
			ShowReward();
		}
	}
		
	void UpdateCountDownText(){

		TimeSpan t = TimeSpan.FromSeconds(FinishTime - GameTime.Instance.ServerUnixForCountDown);
		// Hours, including whole days, appear from one hour up: 3725 s shows "01:02:05", while 125 s shows "02:05".
		if(t.TotalSeconds >= 3600)
			CountDownLabel.text =string.Format("{0:D2}:{1:D2}:{2:D2}", (int)t.TotalHours, t.Minutes, t.Seconds);
		else
			CountDownLabel.text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);

		// Remaining seconds are divided by expeditionTimePerAP, rounded up, and multiplied by the
		// unit price. Example: 125 s at 60 per unit is ceil(2.08) = 3 units, which at 10 gems each
		// costs 30.
		GemCost = Mathf.CeilToInt((float)t.TotalSeconds / ServerSettingManager.Instance.expeditionTimePerAP) * GemCostPerMin;
		SkipRequireLabel.text = GemCost.ToString();

		if(t.TotalSeconds <=0){
			StopCountDown();
		}
	}

	public void OnSkip(){
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		
		// GemCost comes from the latest tick, so the balance check and the confirm text use the
		// same price.
		if( (MainGameController.RunningGame).playerInfo.GemsAmount >= GemCost){

			Utility.ShowConfirmDialog(Localization.Get("expeditionSpeed"), Localization.Get("speedConfirm").Replace("@num",GemCost.ToString()),

				new Action(()=>
                {
					if(SkipProcess != null){
						// The collider stays off until SetUpExpeditionCell runs again, which
						// blocks repeated skips.
						SkipButton.GetComponent<BoxCollider>().enabled = false;

						// The seconds left are measured when the player confirms, not when the
						// dialog opened.
						SkipProcess(GemCost, FinishTime - GameTime.Instance.ServerUnixForCountDown, rewardList =>{

							SetUpReward(rewardList);
							StopCountDown();

						},(long t)=>{

							// A new finish time reruns setup, which chooses the mode again.
							SetUpExpeditionCell(t);

						});
					}
				}));
			
		}
		else{
			Utility.ShowGemNotEnoughDialog();
		}
	}

	public void ShowReward(){
        
        // With rewards set, switches to the detail view and adds one icon at 0.7 scale for each
        // non-null entry, drawn five depth steps above the battle label.
        if (this.rewards != null)
        {
            try
            {
                ProcessContainerObj.SetActive(false);
                DetailContainerObj.SetActive(true);

                foreach (RewardData rewardData in this.rewards)
                {
                    if (rewardData != null)
                    {
                        RewardIconController icon = Instantiate(RewardObj).GetComponent<RewardIconController>();
                        if (icon != null)
                        {
                            icon.SetupRewardData(rewardData);
                            icon.transform.parent = RewardGrid.transform;
                            icon.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                            icon.setDepth(BattleNumberLabel.depth + 5);
                        }
                        RewardGrid.Reposition();
                    }
                }

                if (CellProcessEnd != null) {
                    CellProcessEnd();
                }
            }
            catch (Exception e) { }
        }
        else if(GetRewardData != null)
        {
            // Fetched rewards are stored and ShowReward runs again, this time taking the first
            // branch.
            GetRewardData(delegate (List<RewardData> rewards)
            {
                this.rewards = rewards;
                ShowReward();
            });
        }
    }

	public void ShowProcess(){
		ProcessContainerObj.SetActive(true);
	}
}
