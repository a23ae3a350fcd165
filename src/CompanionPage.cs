/*
 * Builds the companion training screen: a loyalty level and experience bar, skill points, training
 * energy with a refill countdown, a grid of training items, and an animated character with chat
 * bubbles and voice lines. CompanionTrainingPage.Setup must run first: it starts the character
 * load, subscribes to the companion's reactive record and the player's energy, and fills the item
 * grid. Each item's success event feeds a text queue that an every-frame subscription drains, and
 * also triggers the touch effect. CompanionSkillBar rows show and level up one skill each from the
 * same companion record. All subscriptions end on destroy, and a chain of guide steps runs once at
 * one tutorial step.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using System.Collections.Generic;
using System.Linq;
using System;
using UniRx;

/// <summary>
/// One skill row: shows the cost and level of one companion skill, keeps them current through a
/// subscription, and sends level-up requests with the last cost it saw.
/// </summary>
public class CompanionSkillBar : MonoBehaviour
{
	public string skillId = "";
	public string companionID = "";

	/// <summary>
	/// Cost and level fields are rewritten on every skill-level change and are read by
	/// OnLevelUpClick.
	/// </summary>
	public int requiredGold = 0;
	public int requiredSkillPoint = 0;
	public int skillLevel = 0;

	public UILabel skillNameLabel;
	public UILabel skillDescriptionLabel;
	public UILabel skillPointLabel;
	public UILabel goldLabel;

	public UIButton levelUpBtn;

	/// <summary>
	/// Stores the IDs, then binds the labels to the companion's skill-level map; if the user does
	/// not own the companion, nothing is subscribed and the labels stay as they are. num is only
	/// the prefix shown before the skill name.
	/// </summary>
	public void Setup (string companionID, CompanionSkillSetting companionSkillSetting, Dictionary<int, CompanionSkillValueSetting> companionSkillValueSettingDictionary, int num)
	{
		this.companionID = companionID;
		skillId = companionSkillSetting.skillId;
		UserCompanionRecord userRecord;

		if (CompanionManager.Instance.UserCompanions.TryGetValue (companionID, out userRecord)) {
			// Runs on each emission of the skill-level map; AddTo(this) ends the subscription when
			// this component is destroyed.
			userRecord.skillLevels.Subscribe (SkillChange => {
				// A skill that is missing from the map counts as level 1, so a skill that was
				// never upgraded still shows level 1 and its level 1 costs.
				if (!SkillChange.TryGetValue (companionSkillSetting.skillId, out skillLevel)) {
					skillLevel = 1;
				}

				// The value dictionary needs an entry for every level that can appear here, or
				// this lookup throws.
				CompanionSkillValueSetting skillValueSetting = companionSkillValueSettingDictionary [skillLevel];
				requiredGold = skillValueSetting.requiredGold;
				requiredSkillPoint = skillValueSetting.requiredSkillPoint;
				Debug.Log ("skillId: " + skillValueSetting.skillId + " skill level : " + skillLevel + " required gold: " + requiredGold + " point:" + requiredSkillPoint);
				goldLabel.text = ChangeUnit (requiredGold);
				skillPointLabel.text = ChangeUnit (requiredSkillPoint);
				skillNameLabel.text = num + "." + companionSkillSetting.name + " (Lv." + skillLevel + ")";

				if (userRecord.skillPoint.Value >= requiredSkillPoint) {
					var current_gold_number = MainGameController.RunningGame.playerInfo.CoinsAmount;
					var needed_gold_number = requiredGold;
				}

				// The description is a format string filled with the effect value; if formatting
				// throws, the raw text is shown instead.
				try {
					skillDescriptionLabel.text = string.Format (companionSkillSetting.description, skillValueSetting.effectValue);
				} catch {
					skillDescriptionLabel.text = companionSkillSetting.description;
				}


			}).AddTo (this);
		}


	}

	public void OnLevelUpClick()
	{
		// Asks for the level after the shown one, at the cost cached in Setup. Errors are
		// swallowed by CatchIgnore, so the success effect and the unlock check run only when the
		// request succeeds.
		CompanionManager.Instance.LevelUpSkill (companionID, skillId, requiredGold, requiredSkillPoint, skillLevel + 1)
		.DoOnError (ex => {
		})
		.CatchIgnore ()
		.Subscribe (x => {
			ShowSuccessEffectOn (levelUpBtn.gameObject);

			// Waits one second after the success effect before checking for newly unlocked
			// animations.
			Observable.Timer (System.TimeSpan.FromSeconds (1))
			.Subscribe (t =>
				CompanionManager.CheckAnyAnimationUnlockAndShowPopup (null )).AddTo (this);
		});
	}

	public void ShowSuccessEffectOn (GameObject obj)
	{
		// Loads the level-up prefab from Resources, resets its render order, and plays it anchored
		// to the given object with a size factor of 1.7.
		var lvup = (Lvup)GameObject.Instantiate (Resources.Load<Lvup> ("Prefabs/Other/LvUp"));
		Utility.ResetRenderOrder (lvup.gameObject);
		lvup.Init (obj.transform, 1.7f);
		lvup.Play ();
	}

	/// <summary>
	/// Shortens a number with integer division, so it always rounds down: 1,500,000 gives "1M",
	/// 2,999 gives "2K", and 999 or any negative value is shown as is.
	/// </summary>
	public string ChangeUnit (int input)
	{

		if (input >= 1000000) {
			return (input / 1000000).ToString () + "M";
		} else if (input >= 1000) {
			return (input / 1000).ToString () + "K";
		} else {
			return (input).ToString ();
		}
	}
}

/// <summary>
/// Page for training one companion; see the overview for how its parts connect.
/// </summary>
public class CompanionTrainingPage : PageControllerBase
{
	
	/// <summary>
	/// Holds every page subscription except the energy countdown timer; it is cleared in OnDestroy.
	/// </summary>
	private CompositeDisposable disposables = new CompositeDisposable ();

	/// <summary>
	/// Lets the level subscription skip its first value, so the level-up alert appears only for
	/// later changes.
	/// </summary>
	private bool firstTime = true;

	public ImageFromFile BGImage;
	public UILabel loyaltyLevel;
	public UILabel loyaltyExp;
	public UISlider expProgress;
	public UILabel skillPoint;
	public CompanionTrainItem[] itemIcons;
	public UILabel trainingPoint;
	public UILabel refillCountDown;
	public UIGrid itemIconGrid;
	public CompanionTrainItem itemPrefab;

	private SkeletonAnimation skeleton;

	public UILabel ItemEffectTextPrefab;

	public UIButton topupBtn;

	public CompanionSetting companionConfig;
	public UserCompanionRecord userRecord;

	[SerializeField]
	private UITexture characterImg;
	[SerializeField]
	private UITexture faceImg;
	[SerializeField]
	Animator animator;

	/// <summary>
	/// The one-second countdown timer, held apart so each new energy value can dispose of the
	/// previous timer before starting another.
	/// </summary>
	IDisposable remainTimeUpdateTask;

	/// <summary>
	/// Coroutine that shows the character, either as an animated skeleton from an asset bundle or,
	/// when no bundle is found, as static body and face textures.
	/// </summary>
	public IEnumerator createSpine ()
	{
		yield return new WaitForEndOfFrame ();

		// Waits one frame first, then loads the bundle for this companion with the "_Hcg" suffix.
		AssetBundle petBundle = AssetsManager.LoadPetBundleWithSkeletonId (companionConfig.id, "_Hcg");

		if (petBundle != null) {
			AssetBundleRequest request = petBundle.LoadAssetAsync ("Pet" + companionConfig.id + "_Hcg.prefab", typeof(GameObject));
			yield return request;
			// Places the instance beside characterImg under the same parent, then keeps references
			// for the touch animations.
			var tempObj = GameObject.Instantiate (request.asset, characterImg.transform.parent) as GameObject;
			skeleton = tempObj.GetComponentInChildren<SkeletonAnimation> ();
			bossAnimation = tempObj.GetComponentInChildren<CompanionAnimationProxy> ();
			// Adds the mosaic component to the instance; its material and switch are set only when
			// the Resources material loads.
			var mosaic = tempObj.AddComponent<SyneNia.SpineAniMosaicWithSlotNameKeyWord> ();
			var mat = Resources.Load ("MosaicMaterial") as Material;
			if (mat != null) {
				mosaic.MosaicMaterial = mat;
				mosaic.OpenMosaic = QTGamePlatformFlowSingleton.Instance.OpenMosaic ();
			}
			var transformOffset = Utility.GetCharacterPos (companionConfig.id, Utility.EImageMode.HCG);
			Debug.Log ("character pos: " + "" + transformOffset);
			// GetCharacterPos packs the position in x and y and the scale in z and w; the skeleton
			// scale is multiplied by 100, while the texture path below uses it unscaled.
			skeleton.transform.localPosition = new Vector3 (transformOffset.x, transformOffset.y);
			skeleton.transform.localScale = new Vector3 (100 * transformOffset.z, 100 * transformOffset.w);
			yield return new WaitForEndOfFrame ();
			// Draws the skeleton one order above the content panel, then raises the panel's order
			// by one to match.
			skeleton.gameObject.GetComponent<MeshRenderer> ().sortingOrder = ContentPanel.sortingOrder + 1;
			ContentPanel.sortingOrder += 1;
			skeleton.state.SetAnimation (0, "Idle", true);
			// Whenever a track finishes, Idle is set again, so a one-shot animation such as "Hit"
			// falls back to the looping Idle.
			skeleton.state.Complete += delegate(Spine.TrackEntry entry) {
				skeleton.state.SetAnimation (0, "Idle", true);//Repeat animation
			};
			var skeletonDataAsset = skeleton.skeletonDataAsset;
			if (skeletonDataAsset != null) {
				var atlasAssets = skeletonDataAsset.atlasAssets;
				foreach (var atlas in atlasAssets) {
					if (atlas != null) {
						atlas.Clear ();
						foreach (var material in atlas.Materials) {
							if (material == null) {
								continue;
							}
							// Every non-null atlas material is switched to the "Spine/Skeleton"
							// shader.
							material.shader = Shader.Find ("Spine/Skeleton");
						}
					}
				}
			}
			skeletonDataAsset.Clear ();
			characterImg.gameObject.SetActive (false);
		} else {
			// Fallback path: separate body and face textures, each placed with its own position
			// mode.
			characterImg.mainTexture = AssetsManager.CreateHCGWithPetId (companionConfig.id, false, true);
			characterImg.MakePixelPerfect ();
			var transformOffset = Utility.GetCharacterPos (companionConfig.id, Utility.EImageMode.HCG);
			characterImg.transform.localPosition = new Vector3 (transformOffset.x, transformOffset.y, 0);
			characterImg.transform.localScale = new Vector3 (transformOffset.z, transformOffset.w, 0);

			// The body tweens between its set position and 6 units higher.
			var tween = characterImg.GetComponent<TweenPosition> ();
			tween.from = characterImg.transform.localPosition;
			tween.to = new Vector3 (transformOffset.x, transformOffset.y + 6, 0);
			tween.enabled = true;

			faceImg.mainTexture = AssetsManager.CreateHCGWithPetId (companionConfig.id, true, true);
			faceImg.MakePixelPerfect ();
			var offset = Utility.GetCharacterPos (companionConfig.id, Utility.EImageMode.Face);
			faceImg.transform.localPosition = new Vector3 (offset.x, offset.y, 0);
			characterImg.gameObject.SetActive (true);
		}





	}

	/// <summary>
	/// Returns false if the user does not own this companion. The character coroutine and
	/// background load start before that check, so they run either way.
	/// </summary>
	public bool Setup (CompanionSetting companionSetting)
	{
		ChatBox.transform.localScale = Vector3.zero;
		title = Localization.Get ("TrainRoom");
		BGImage.LoadTex ();
		companionConfig = companionSetting;

		StartCoroutine (createSpine ());


		if (!(CompanionManager.Instance.UserCompanions.ContainsKey (companionSetting.id))) {
			return false;
		}

		userRecord = CompanionManager.Instance.UserCompanions [companionSetting.id];

		// On a later change, the alert shows the new level and the current maximum skill level.
		userRecord.level.Subscribe (level => {
			if (firstTime) {
				firstTime = false;
			} else {
				PopupAlert.ShowAlertMessage (Localization.Format ("LoyaltyLevelUp",
				                                                  level,
				                                                  CompanionSettingHelper.MaxSkillLevel (userRecord)), 2, "FFFFFFFF", 10002, false);
			}

			loyaltyLevel.text = "LV" + level;
		}).AddTo (disposables);

		// At max level the label shows "MAX" and the bar is full; otherwise it shows exp/max with
		// the fraction clamped to 0–1, e.g. 30 of 120 gives 0.25.
		CompanionSettingHelper.GetCurrentExp (userRecord).Subscribe (exp => {
			float max = CompanionSettingHelper.NextLevelExpRequired (userRecord);
			if (CompanionSettingHelper.ReachMaxLevel(userRecord))
			{
				loyaltyExp.text="MAX";
				expProgress.value = 1.0f;
				return;
			}
			loyaltyExp.text = exp + "/" + max;
			expProgress.value = Mathf.Clamp01 ((float)exp / max);


		}).AddTo (disposables);

		userRecord.skillPoint.Subscribe (skillPoint => {
			this.skillPoint.text = skillPoint.ToString ();
		}).AddTo (disposables);

		// itemIcons always has four slots; the grid is filled in the settings' enumeration order,
		// and the tutorial points at slot 3.
		var dict = CompanionManager.Instance.CompanionTrainSetting [companionSetting.id];
		itemIcons = new CompanionTrainItem[4];
		if (dict != null) {
			int count = 0;
			foreach (var item in dict) {
				var obj = Instantiate (itemPrefab, itemIconGrid.transform);
				itemIcons [count] = obj;
				obj.SetupItem (item.Value, companionSetting.id, this);
				// A successful training both queues reward text and plays the touch reaction for
				// that item's slot.
				obj.OnTrainSuccess.Subscribe (eff => {
					ShowRewardLabel (eff);
					ShowTouchEffect (eff.slot);
				}).AddTo (disposables);
				count++;
			}
		}
		itemIconGrid.Reposition ();


		// Recomputes the energy shown whenever stored energy changes, adding refills earned since
		// the last use without writing them back.
		MainGameController.RunningGame.playerInfo.companionTrainEnergy.Subscribe (energy => {
			if (remainTimeUpdateTask != null) {
				remainTimeUpdateTask.Dispose ();
			}
			var currentProgressionSetting = MainGameController.RunningGame.playerInfo.GetCurrentProgressionSetting ();
			// Counts whole refill intervals since the last use, using server time shifted back by
			// serverTimezone hours. Example: 950 s elapsed with a 300 s restore time gives 3.
			var minutes = (int)((GameTime.Instance.ServerTime.AddHours (-GameTime.Instance.serverTimezone) - MainGameController.RunningGame.playerInfo.companionEnergyLastUseTime.Value).TotalSeconds / ServerSettingManager.Instance.companionEnergyRestoreTime);
			var restored = minutes * ServerSettingManager.Instance.companionEnergyRestoreUnit;
			// Stored energy plus refills, capped at the limit, but never below stored energy. With
			// energy 2, 3 refills of 1 and limit 10 the result is 5; with energy 12 it stays 12.
			var currentEn = Mathf.Max (energy, Mathf.Min (energy + restored, currentProgressionSetting.companionTrainEnLimit));
			// The top-up button is usable only when no energy is left.
			topupBtn.isEnabled = currentEn <= 0;
			if (currentEn >= currentProgressionSetting.companionTrainEnLimit) {
				trainingPoint.color = new Color (0.29019607843f, 0.71372549f, 0.96470588235f);
				trainingPoint.text = currentEn + "/" + currentProgressionSetting.companionTrainEnLimit.ToString ();
				refillCountDown.text = "";
			} else {
				// The next refill is one interval past the last one counted; in the example above,
				// 1200 s after the last use.
				var nextUpdateTime = MainGameController.RunningGame.playerInfo.companionEnergyLastUseTime.Value.AddSeconds ((minutes + 1) * ServerSettingManager.Instance.companionEnergyRestoreTime);
				remainTimeUpdateTask = Observable.Timer (System.TimeSpan.FromSeconds (0), System.TimeSpan.FromSeconds (1)).Subscribe (x => {
					if (GameTime.Instance.ServerTime.AddHours (-GameTime.Instance.serverTimezone) > nextUpdateTime) {
						// Once the refill time passes, the same value is re-sent, which reruns
						// this subscription, so the old timer is disposed and the count is
						// recomputed.
						MainGameController.RunningGame.playerInfo.companionTrainEnergy.SetValueAndForceNotify (MainGameController.RunningGame.playerInfo.companionTrainEnergy.Value);
						return;
					}
					refillCountDown.text = Utility.HourLeftString ((long)(nextUpdateTime - GameTime.Instance.ServerTime.AddHours (-GameTime.Instance.serverTimezone)).TotalSeconds);
					trainingPoint.text = currentEn + "/" + currentProgressionSetting.companionTrainEnLimit.ToString ();
					if (currentEn <= 0) {
						trainingPoint.color = Color.red;
					} else {
						trainingPoint.color = new Color (0.29019607843f, 0.71372549f, 0.96470588235f);
					}
				});
			}

		}).AddTo (disposables);

		// Shows at most one queued reward text per frame; each label floats 50 units up over 0.5 s
		// and is destroyed after 0.5 s.
		Observable.EveryUpdate ().Subscribe (x => {
			if (trainTextQueue.Count > 0) {
				var txt = (UILabel)GameObject.Instantiate (ItemEffectTextPrefab, ContentPanel.transform);
				TweenPosition.Begin (txt.gameObject, 0.5f, txt.transform.position + Vector3.up * 50);
				txt.text = trainTextQueue.Dequeue ();
				Destroy (txt.gameObject, 0.5f);
			}
		}).AddTo (disposables);

		CheckTutorial ();
		return true;
	}



	/// <summary>
	/// Does nothing while another alert is open. Below the purchase limit it asks to confirm a gem
	/// purchase; at the limit it shows a notice or offers the VIP screen.
	/// </summary>
	public void OnTopupTrainPoint()
	{
		if (Utility.lastAlert == null)
		{
			ProgressionSetting ps = MainGameController.RunningGame.playerInfo.GetCurrentProgressionSetting();
			var count = MainGameController.RunningGame.playerInfo.companionEnergyPurchaseCount.Value;
			if (ps.companionTrainingEnergyPurchaseLimit > count)
			{
				// The cost is picked by purchase count and clamped to the last price, e.g. three
				// prices and count 5 use index 2.
				var index = Mathf.Min(ServerSettingManager.Instance.companionEnergyResetCost.Length - 1, count);
				var cost = ServerSettingManager.Instance.companionEnergyResetCost[index];
				Utility.ShowConfirmPurchaseDialog(Localization.Get("PurchaseTrainPoint"),
												   Localization.Get("PurchaseTrainPointMsg"),
				   RewardType.Gem, cost, "",
								() => {
									CompanionManager.Instance.PurchaseTrainPoint()
										.CatchIgnore()
										.Subscribe()
										.AddTo(disposables);
								},
								null,
								true,
								"(" + Localization.Get("purchaseChances") + " " + (ps.companionTrainingEnergyPurchaseLimit - count) + "/" + ps.companionTrainingEnergyPurchaseLimit + ")");
				Debug.Log ("on tap ");
			}
			else
			{
				// Beyond the last progression level there is nothing to upgrade to, so only a
				// notice is shown and no VIP link is offered.
				if (MainGameController.RunningGame.playerInfo.progressionLevel >= ServerSettingManager.Instance.dict_ProgressionSetting.Count)
				{
					Utility.ShowConfirmDialog(
						Localization.Get("notice"),
						Localization.Get("outOfPurchaseChances_VIPMax"),
						null,
						null,
						true,
						true);
				}
				else
				{
					Utility.ShowConfirmVIPDialog(
						Localization.Get("notice"),
						Localization.Get("outOfPurchaseChances"),
						() => {
							NavBar.Instance.navTopBar.OnVIPButtonClick();
						},
						null,
						true);
				}
			}
		}
	}

	/// <summary>
	/// Ends all page subscriptions and the countdown timer, which is kept outside the composite.
	/// </summary>
	void OnDestroy() {
		if (disposables != null) {
			disposables.Clear();
		}
		if (remainTimeUpdateTask != null) {
			remainTimeUpdateTask.Dispose ();
		}
	}
		

	/// <summary>
	/// Filled by ShowRewardLabel and drained one per frame by the update subscription in Setup.
	/// </summary>
	private Queue<string> trainTextQueue = new Queue<string> ();

	CompanionAnimationProxy bossAnimation;

	public GameObject ChatBox;
	public UILabel ChatMsg;
	private string soundPlaying = "";

	/// <summary>
	/// Plays the training reaction: the proxy's touch animation, a random chat bubble, a skeleton
	/// hit or animator shake, and a voice line for the slot.
	/// </summary>
	public void ShowTouchEffect (int slot)
	{
		if (bossAnimation != null) {
                
			bossAnimation.PlaybackSpeed = bossAnimation.GetSpeedSetting (CompanionAnimationName.Train_Touch, CompanionAnimationSpeed.Normal);
			bossAnimation.SetAnimation (CompanionAnimationName.Train_Touch, false);
			bossAnimation.PlaybackSpeed = bossAnimation.GetSpeedSetting (CompanionAnimationName.Train_Idle, CompanionAnimationSpeed.Normal);
			bossAnimation.PlayAnimation (CompanionAnimationName.Train_Idle, 0.5f);

		}

		var chatList = CompanionSettingHelper.GetChatList (userRecord);
		if (chatList != null) {
			if (chatList.Length > 0){
				// Random.Range with ints excludes the upper bound, so the index is always valid
				// for a non-empty list.
				int i = UnityEngine.Random.Range (0, chatList.Length);
				if (i < chatList.Length) {
					ChatMsg.text = Localization.Get (chatList [i]);
					ChatBox.transform.localScale = Vector3.zero;
					TweenScale.Begin (ChatBox, .2f, Vector3.one);
				}
			}
		}
		// The Animator shake is used only when no skeleton loaded, which is the static texture
		// path.
		if (skeleton != null) {
			skeleton.state.SetAnimation(0, "Hit", false);
		} else {

			animator.SetBool("shake", true);
		}
			
		var sm = SoundManger.Instance;
		var soundName = soundNameOf(slot);
		// A voice plays only when the chosen file differs from the last one played; because the
		// variant is random, a repeated pick is skipped.
		if (soundPlaying != soundName) {
			sm._sfxAudioSource.Pause();	//pause the sfx source so that the voice can be heard
			soundPlaying = soundName;				
			sm.PlayVoice("/sfx/" + soundName);
			// delay call to play sfx sound after voice
			float duration = sm.voiceSource.clip != null ? sm.voiceSource.clip.length : 1;
			StartCoroutine(DelayCall(duration, ()=> {
				SoundManger.Instance._sfxAudioSource.Play();
			}));
		}
	}
 
	/// <summary>
	/// Builds the floating reward text and queues it instead of showing it at once.
	/// </summary>
	public void ShowRewardLabel (CompanionTrainingSetting info)
	{
		var reward = "";

		// The loyalty amount shown includes the progression bonus, but it is shown only when the
		// item itself gives loyalty; at max level a max-level message replaces it.
		var loyaltyReward = MainGameController.RunningGame.playerInfo.GetCurrentProgressionSetting().companionTrainingExtraLoyalty +  info.loyaltyReward;
		if (info.loyaltyReward > 0) {
			if (CompanionSettingHelper.ReachMaxLevel (userRecord)) {
				reward = reward + Localization.Get ("companionLevelMax");
			} else {
				reward = reward + Localization.Get ("loyaltyGain") + " + " + loyaltyReward + "\n";
			}
		}
		if (info.skillPointReward > 0) {
			reward = reward + Localization.Get ("skillPointGain")+ " + " + info.skillPointReward;
		}

		trainTextQueue.Enqueue (reward);
	}

	public GameObject heartEffect;

	public override void didAppear ()
	{
		NavBar.Instance.setupTitleBarMode (NavBar.TtileBarUIMode._0HiddenAllFunButton, null, "", true);
		NavBar.Instance.navBackButton.Visible (true);
		PreloadSFX();
		// The background loop is track 99, always variant 01 because random is off.
		var bgName = soundNameOf(99,false);
		SoundManger.Instance.PlayLoopSound ( bgName);
		
		
		base.didAppear ();
	}
	/// <summary>
	/// Stops and unloads the page's sound effects and hides the chat button before the base
	/// handling.
	/// </summary>
	public override void didDisappear(){
		UnloadSFX ();	//stop bg and unload sounds
		NavBar.Instance.navChatButton.Visible (false);
		base.didDisappear ();
	}

	public override void pageSignature ()
	{
		signature = PageSignature.Companion;
	}


	#region tuturial

	/// <summary>
	/// Only at the CompanionAnimationCriteriaView step, runs the five guide steps in order; each
	/// SelectMany waits for the previous step's subject to emit.
	/// </summary>
	public void CheckTutorial (){

		TutorialStepID step = TutorialManager.CurrentTutorial.CurrentTutorialStep ();

		if (step == TutorialStepID.CompanionAnimationCriteriaView){
			ShowItemGuide()
				.SelectMany(r1=>ShowEnergyGuide())
				.SelectMany(r2=>ShowUseItemGuide())
				.SelectMany(r3=>ShowLevelUpGuide())
				.SelectMany (r4 => ShowBackBtnGuide ())
				.Subscribe (r5=>{
				})
				.AddTo (disposables);	
		} 
	}



	//show guide onto the 4th item.
	UniRx.IObservable<bool> ShowItemGuide(){
		// The step completes when its text is dismissed; the finger points at item slot 3.
		var promise = new Subject<bool> ();
		GuideDialog.ShowGuideText (Localization.Get ("guide_msg_companion_1.07"), GuideDialogPosition.Center, () => {
			GuideDialog.DismissGuideText ();
			promise.OnNext (true);
			promise.OnCompleted ();
		});
		GuideDialog.ShowFingerOnTarget (itemIcons[3].gameObject);
		return promise.AsObservable ();
	}

	/// <summary>
	/// Shows the energy highlight only while its guide text is up.
	/// </summary>
	UniRx.IObservable<bool> ShowEnergyGuide(){
		var promise = new Subject<bool> ();
		energyRegion.gameObject.SetActive (true);
		GuideDialog.ShowGuideText (Localization.Get ("guide_msg_companion_1.08"), GuideDialogPosition.Center, () => {
			energyRegion.gameObject.SetActive (false);
			GuideDialog.DismissGuideText ();
			promise.OnNext (true);
			promise.OnCompleted ();
		});
		GuideDialog.ShowFingerOnTarget (energyRegion.gameObject);
		return promise.AsObservable ();
	}

	//gd to use item ,then succeed!
	UniRx.IObservable<bool> ShowUseItemGuide(){
		// Once the text is dismissed, waits until the loyalty level reaches 2, then completes the
		// step and advances the tutorial to CompanionTrainItemUsed after one second.
		var promise = new Subject<bool> ();
		GuideDialog.ShowGuideText (Localization.Get ("guide_msg_companion_1.09"), GuideDialogPosition.Center, () => {
			var targetItem = itemIcons[3];
			CompositeDisposable checkEverySecond =new CompositeDisposable();
			checkEverySecond.AddTo(disposables);
			// TakeWhile stops listening once the level goes above 2.
			userRecord.level.TakeWhile(lv=>lv<=2).Subscribe(level =>{
				if(level >= 2)
				{
					GuideDialog.DismissGuideText ();
					MainGameController.RunningGame.pageManager.TutorialControl.Hide();
					checkEverySecond.Clear();
					promise.OnNext (true);
					promise.OnCompleted ();
					Observable.Timer (System.TimeSpan.FromSeconds (1))
						.Subscribe (t =>{
						TutorialManager.CurrentTutorial.UpdateTutorialStep(TutorialStepID.CompanionTrainItemUsed);
					});
				}
				
			}).AddTo(disposables);
			// Checks every second and shows the forced finger on the item again while the level is
			// below 2 and no tutorial control is showing; clearing checkEverySecond stops this
			// timer.
			Observable.Timer(System.TimeSpan.FromSeconds(0),System.TimeSpan.FromSeconds(1)).Subscribe(ticks =>{
				if(userRecord.level.Value <2 && ! MainGameController.RunningGame.pageManager.TutorialControl.IsShowing()){
					MainGameController.RunningGame.pageManager.TutorialControl.ShowFingerOnTarget (targetItem.itemIcon.GetComponent<UIWidget> (), TutorialManager.TutorialMode.Forcibly, new EventDelegate.Callback(()=>{
						//nothing . because we use the signal to trigger the tutorial progress
					}));}
				if (userRecord.level.Value >= 2) {
					GuideDialog.DismissGuideText ();
					MainGameController.RunningGame.pageManager.TutorialControl.Hide();
					checkEverySecond.Clear();
					promise.OnNext (true);
					promise.OnCompleted ();
					Observable.Timer (System.TimeSpan.FromSeconds (1))
						.Subscribe (t =>{
						TutorialManager.CurrentTutorial.UpdateTutorialStep(TutorialStepID.CompanionTrainItemUsed);
					});
				}
			}).AddTo(checkEverySecond);
			}
		);
		return promise.AsObservable ();
	}
	//gudie onto the levelupregion
	UniRx.IObservable<bool> ShowLevelUpGuide(){
		// Shows the level highlight and points at the loyalty level label until the text is
		// dismissed.
		var promise = new Subject<bool> ();
		levelRegion.gameObject.SetActive (true);
		GuideDialog.ShowGuideText (Localization.Get ("guide_msg_companion_1.10"), GuideDialogPosition.Center, () => {
			levelRegion.gameObject.SetActive (false);
			GuideDialog.DismissGuideText ();
			promise.OnNext (true);
			promise.OnCompleted ();
		});

		GuideDialog.ShowFingerOnTarget ( loyaltyLevel.gameObject);

		return promise.AsObservable ();
	}
	//gudie but to press the back button
	UniRx.IObservable<bool> ShowBackBtnGuide(){
		var promise = new Subject<bool> ();
		// After the text, forces a tap on the back button; the step completes in that tap's
		// callback.
		GuideDialog.ShowGuideText (Localization.Get ("guide_msg_companion_1.11"), GuideDialogPosition.Center, () => {
			GuideDialog.DismissGuideText ();
			MainGameController.RunningGame.pageManager.TutorialControl.ShowFingerOnTarget (NavBar.Instance.navBackButton.box.GetComponent <UIWidget>(), TutorialManager.TutorialMode.Forcibly, new EventDelegate.Callback(()=>{
				promise.OnNext (true);
				promise.OnCompleted ();
			}));
		});
		return promise.AsObservable ();
	}

	#endregion

	public UIWidget skillPointRegion;
	public UIWidget levelRegion;
	public UIWidget itemRegion;
	public UIWidget energyRegion;

	#region audio

	private void PreloadSFX() {
	}

	/// <summary>
	/// Builds a voice path from the companion's sound prefix and a two-digit track. A random
	/// variant from 1 to 8 gives, for prefix "X" and track 3, something like "Voice_X/X_03_05.ogg".
	/// </summary>
	private string soundNameOf(int track,bool random = true){
		string prefix = Utility.GetCompanionSoundType(companionConfig.id);
		string soundFile = string.Empty;
		if (random) {
			 soundFile = string.Format ("Voice_{0}/{0}_{1:D2}_{2:D2}.ogg", prefix, track, UnityEngine.Random.Range (1, 9));
		} else {
			soundFile =string.Format("Voice_{0}/{0}_{1:D2}_01.ogg", prefix, track);
		}
		return soundFile;
	}


	/// <summary>
	/// Stops the effect source before unloading, so nothing keeps playing from unloaded clips.
	/// </summary>
	private void UnloadSFX() {
		SoundManger.Instance._sfxAudioSource.Stop();
		SoundManger.Instance.UnloadSFX();
	}

	/// <summary>
	/// Waits the given seconds, then runs the callback; the coroutine stops if the page is
	/// destroyed first.
	/// </summary>
	IEnumerator DelayCall(float _sec, System.Action _callback) {
		yield return new WaitForSeconds(_sec);
		_callback();
	}

	#endregion


}
