/*
 * Builds the daily sign-in grid from a SignInEventData and the player's sign-in count string, then
 * runs a three-stage claim flow driven by taps. importSigninData creates one row of reward icons
 * per day plus the final reward icons, and picks the starting stage. OnClick_GetDaily advances
 * that stage, posting the claim to the server and animating cells on success. OnClose routes to
 * OnClick_GetDaily until the stage reaches afterReward. The stage field and the two controller
 * lists are the state these methods share, so importSigninData must run before any tap.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using GameEngine_Pet;
using UnityEngine.Networking;
using Newtonsoft.Json;

public class DailySignInPopup : PopupPageContainer
{
	/// <summary>
	/// Taps go through beforeNormalReward, then beforeFinalReward only if the server reports a
	/// final reward, then afterReward; in afterReward a tap only refreshes tutorial fingers and the
	/// popup may close.
	/// </summary>
	protected enum GetRewardStage { beforeNormalReward, beforeFinalReward, afterReward }

	public ImageFromFile banner;

	[SerializeField]
	private GameObject dailyRewardIconPrefab;
	[SerializeField]
	private UIGrid grid;
	[SerializeField]
	private GameObject getRewardAnimationPrefab;

	/// <summary>
	/// Holds one inner list per day, indexed by day minus one; currentRewardsDayIndex picks the row
	/// that the next tap claims.
	/// </summary>
	private List<List<DailyRewardController>> normal_RewardControllerList = new List<List<DailyRewardController>>();
	private List<DailyRewardController> final_RewardControllerList = new List<DailyRewardController>();

	private SignInEventData signinData;
	private int currentRewardsDayIndex = 0;

	private GetRewardStage stage;
	public UIScrollView scrollView;
	private float viewPosY, viewOffY;

	protected override void Start()
	{
        base.Start();
		PagesManager.RecycleFinger();
	}

	private void OnDestroy()
	{
		// Releases the banner texture that openPopup loaded.
		banner.Unload();
	}

	protected override IEnumerator openPopup()
	{
		banner.LoadTex ();
		return base.openPopup();
	}

	public void OnClick_GetDaily()
	{
		if(stage == GetRewardStage.beforeNormalReward)
		{
			// Guards the row lookup against an index past the rows that were built.
			if(currentRewardsDayIndex < normal_RewardControllerList.Count)
			{
				List<DailyRewardController> rewardList = normal_RewardControllerList[currentRewardsDayIndex];

				{
					Hashtable postData = new Hashtable();
					// The claim is keyed by the event's group id, while the response is read back
					// under signinData.ID.
					postData.Add("group_id", signinData.signInGroup);
					APIRequest request = new APIRequest(APIPath.SiginGetReward, NetworkHandler.HTTP_METHOD_POST, postData);

					Utility.showLoadingIndicator(false, 0.5f);
					APIRequester.Instance.SendAPIRequestWithResponse(request, (responseJSONNode) =>
					{
						Debug.Log("Yeah... sign in reward work fine");
						Utility.hideHalfLoadingIndicator();
						int rewardIndex = 0;

						foreach(DailyRewardController rewardController in rewardList)
						{
							// Staggers cells 0.2 s apart, so the third cell of the day (index 2)
							// starts at 0.4 s.
							float delay = 0.2f * rewardIndex;

							// do animation
							StartCoroutine(rewardController.playGetReward(DailyRewardController.CellMode.owned, true, delay));
							StartCoroutine(playGetAnimation(delay, rewardController.transform, Vector3.one));
							rewardIndex++;
						}

						// This is the default after a claim; it is replaced by beforeFinalReward
						// below when the response includes a final reward for this event.
						stage = GetRewardStage.afterReward;

						// final get reward
						if(responseJSONNode ["sign_in_reward"] != null)
						{
							// A response without an entry for this event skips the record update
							// and mail fetch, and only refreshes tutorial fingers.
							if(responseJSONNode ["sign_in_reward"] [signinData.ID] != null)
							{
								if(responseJSONNode ["sign_in_reward"] [signinData.ID] ["final_reward"] != null)
								{
									float delay = 0.2f;
									int finalRewardIndex = 0;

									foreach(DailyRewardController finalRewardController in final_RewardControllerList)
									{
										// Final cells switch to toGet 0.2 s apart, so the next tap
										// plays their claim locally without another request.
										StartCoroutine(finalRewardController.playGetReward(DailyRewardController.CellMode.toGet, true, delay * finalRewardIndex));
										finalRewardIndex++;
									}
									stage = GetRewardStage.beforeFinalReward;

									if(signinData.beforeFinalReward.Count > 0)
									{
										StartCoroutine(changeMessageWithAnimation(signinData.beforeFinalReward[0], delay * (finalRewardIndex + 1)));
									}
								}
								else
								{
									stage = GetRewardStage.afterReward;
									if(signinData.afterReward.Count > 0)
									{
										StartCoroutine(changeMessageWithAnimation(signinData.afterReward[0], 0.5f));
									}
								}
									
								// The stored record is updated from the response so that later
								// canSign checks see today's claim; an absent or unparsable
								// update_time falls back to the server clock.
								SignInRecord signinRecord = MainGameController.RunningGame.playerInfo.playerDailySignInRecord;

								if(signinRecord != null)
								{
									SimpleJSON.JSONNode node = responseJSONNode["sign_in_reward"][signinData.ID]["update_time"];

									if(node != null)
									{
										if( DateTime.TryParse(node.Value, out signinRecord.updateTime) == false )
										{
											signinRecord.updateTime = GameTime.Instance.ServerTime;
										}
									}
									else
									{
										signinRecord.updateTime = GameTime.Instance.ServerTime;
									}
								}

								SimpleJSON.JSONNode count = responseJSONNode["sign_in_reward"][signinData.ID]["count"];
								if(count != null && signinRecord != null)
								{
									signinRecord.count = count.Value;
								}

								MainSceneController.GetMails();
							}
							else
							{
								CheckTutorialFingerBeforeClose ();
							}
						}
					}, (www, apiError) =>
					{
						// On failure the stage stays beforeNormalReward, so the next tap or close
						// sends the claim again.
						Debug.Log("[sign in reward fail]!!!!!");
						Utility.hideHalfLoadingIndicator();
					}, null, 10f, false);
				}
			}
		}
		else if(stage == GetRewardStage.beforeFinalReward)
		{
			// The final reward already came with the claim response, so this tap only plays its
			// animation and message.
			stage = GetRewardStage.afterReward;

			int finalRewardIndex = 0;

			foreach(DailyRewardController finalRewardController in final_RewardControllerList)
			{
				float delay2 = 0.2f * finalRewardIndex;


				StartCoroutine(finalRewardController.playGetReward(DailyRewardController.CellMode.owned, true, delay2));
				// Final rewards burst at 1.5 times the scale used for normal rewards.
				StartCoroutine(playGetAnimation(delay2, finalRewardController.transform, new Vector3(1.5f, 1.5f, 1.5f)));
				finalRewardIndex++;
			}

			SoundManger.PlaySound(SoundManger.SoundEffectType.func_dailyReward_clear);

			if(signinData.afterReward.Count > 0)
			{
				// The message waits one step past the last cell; with three final rewards it waits
				// (3 + 1) * 0.2 = 0.8 s.
				StartCoroutine(changeMessageWithAnimation(signinData.afterReward[0], (finalRewardIndex + 1) * 0.2f));
			}
		}
		else if(stage == GetRewardStage.afterReward)
		{
			// CheckTutorial
			CheckTutorialFingerBeforeClose ();
		}
	}

	public override void OnClose ()
	{
		// Closing is blocked until every pending reward has been shown; a close during an earlier
		// stage acts as a tap, which in beforeNormalReward sends the claim.
		if(stage == GetRewardStage.afterReward)
		{
			base.OnClose ();
		}
		else
		{
			
			OnClick_GetDaily ();
		}
	}

	void CheckTutorialFingerBeforeClose()
	{
		// The popup may not sit under a MainPageController, so that check is optional; the bottom
		// bar check always runs.
		var mainPageController = GetComponentInParent<MainPageController>();
		if (mainPageController!=null)
			mainPageController.CheckTutorialFinger();

		MainSceneController.CheckTutorialFingerBottomBar ();
	}

	protected IEnumerator playGetAnimation(float delay, Transform parent, Vector3 scale)
	{
		yield return new WaitForSeconds(delay);

		GameObject animationObject = GameObject.Instantiate(getRewardAnimationPrefab);

		// Puts the effect 1000 sorting orders above this popup's panel so it draws over the icons.
		Utility.ResetRenderOrder(animationObject.gameObject, this.GetComponent<UIPanel>().sortingOrder + 1000);
		Lvup lvup = animationObject.GetComponent<Lvup>();
		// Only scale.x is passed, so callers rely on uniform scales.
		lvup.Init(parent, scale.x);
		lvup.Play();
	}

	protected IEnumerator changeMessageWithAnimation(string msg, float delay)
	{
		yield return new WaitForSeconds(delay);
	}

	public void importSigninData(SignInEventData signinData, string count)
	{
		this.signinData = signinData;
		// Starts at afterReward and moves to beforeNormalReward only when today's day is found
		// claimable.
		stage = GetRewardStage.afterReward;

		int dayIndex = 1;

		// Each character of count is one day's cell mode written as a digit; days past its length
		// have no record yet.
		char[] countC = count.ToCharArray();
		int numIndex = 0;

		bool isAllOwned = true;

		foreach(List<RewardData> rewardDataList in signinData.normalRewards)
		{
			int mode = -2;

			// With count "11" and four days, days 1 and 2 get mode 1; day 3 (index 2 equals the
			// length) becomes today's day if canSign passes; day 4 gets -2.
			if(dayIndex - 1 < countC.Length)
			{
				mode = (int)char.GetNumericValue(countC[dayIndex - 1]);
			}
			else if(dayIndex - 1 == countC.Length)
			{
				SignInRecord signinRecord = MainGameController.RunningGame.playerInfo.playerDailySignInRecord;

				if(signinRecord != null)
				{
					if(signinRecord.canSign(GameTime.Instance.ServerTime))
					{
						currentRewardsDayIndex = dayIndex - 1;
						// The values -1 and -2 are cast straight to CellMode below, so they must
						// match that enum's values.
						mode = -1;

						stage = GetRewardStage.beforeNormalReward;
					}
					else
					{
						mode = -2;
					}

				}
				else
				{
					mode = -2;
				}
			}
			else
			{
				mode = -2;
			}

			List<DailyRewardController> rewardController = new List<DailyRewardController>();

			// create gift to grid
			foreach(RewardData rewardData in rewardDataList)
			{
				GameObject mailIconObj = Instantiate (dailyRewardIconPrefab);
				mailIconObj.transform.parent = grid.transform;
				mailIconObj.transform.localScale = Vector3.one;

				DailyRewardController dailyRewardController = mailIconObj.GetComponent<DailyRewardController>();

				if (dailyRewardController != null) 
				{
					DailyRewardController.CellMode cellMode = (DailyRewardController.CellMode)mode;

					// Any cell that is not owned, including today's and later days, keeps the
					// final reward locked.
					if(cellMode != DailyRewardController.CellMode.owned)
					{
						isAllOwned = false;
					}

					float delay = 0;
					// Only toGet cells are staggered, at 0.2 s per toGet cell counted across all
					// days.
					if(cellMode == DailyRewardController.CellMode.toGet)
					{
						delay = 0.2f * numIndex;
						numIndex++;
					}
					dailyRewardController.importRewardData(rewardData, dayIndex, signinData.finalRewardDescription, false, cellMode, delay);

					rewardController.Add(dailyRewardController);

					Utility.AddRenderOrder (mailIconObj, grid.GetComponent<UIWidget> ().depth);
				}  
				else 
				{
					// A prefab without the controller is discarded, so the lists hold only usable
					// cells.
					Destroy (mailIconObj);
				}
			}
			normal_RewardControllerList.Add(rewardController);
			dayIndex++;
		}

		foreach(RewardData rewardData in signinData.finalRewards)
		{
			GameObject mailIconObj = Instantiate (dailyRewardIconPrefab);
			mailIconObj.transform.parent = grid.transform;
			mailIconObj.transform.localScale = Vector3.one;

			DailyRewardController dailyRewardController = mailIconObj.GetComponent<DailyRewardController>();

			if (dailyRewardController != null) 
			{
				// Final rewards are claimable only when every normal cell built was owned;
				// dayIndex here is one past the last day.
				DailyRewardController.CellMode cellMode = isAllOwned ? DailyRewardController.CellMode.toGet : DailyRewardController.CellMode.locked;
				dailyRewardController.importRewardData(rewardData, dayIndex, signinData.finalRewardDescription, true, cellMode, 0);

				final_RewardControllerList.Add(dailyRewardController);

				Utility.AddRenderOrder (mailIconObj, grid.GetComponent<UIWidget> ().depth);
			}  
			else 
			{
				Destroy (mailIconObj);
			}
		}


		// Lays out all the icons once the last child has been added.
		grid.Reposition ();

		// Pins the view to a fixed position with no clip offset; disabling the UIScrollView
		// component stops it from handling drags.
		scrollView.transform.localPosition = new Vector3(0, 335f, 0);
		scrollView.panel.clipOffset = new Vector2 (0, 0f);
		scrollView.enabled = false;
	}

}
