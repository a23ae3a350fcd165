/*
 * Drives a pet level-up popup where the player picks a target level, previews the stats and coin
 * cost, and then sends the level-up to the server. setUpTargetPetInfo loads a pet and sets the
 * target to its current level. The add, reduce, max and min handlers and the press-and-hold loop
 * in Update change targetLevel, and each change goes through updataInfo, which recomputes the
 * cost, the stat previews and canLevelUp. btnConfirmClicked posts the request, and
 * handlePetLevelUp applies the returned pet data, refreshes this page and the parent page, and
 * advances the pet level-up tutorial step when it is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelUpPageController_v2 : PopupPageContainer
{
	/// <summary>
	/// Receives the pet JSON returned by the server (or null) and whether the pet changed;
	/// handlePetLevelUp always passes true.
	/// </summary>
	public delegate void ClosePetLevelUpPageDelegate(SimpleJSON.JSONNode petNode, bool hadUpdate);


	public LevelUpPageController_v2.ClosePetLevelUpPageDelegate onLevelUpFinished;

	public PetDetailPage_v2 parent;

	public TweenAlpha popAlpha;

	public TweenScale popScale;

	[SerializeField]
	protected PetIconController_v2 targetPet;

	protected GameEngine_Pet.PetSerializedData_v2 petData;

	[SerializeField]
	protected LevelUpAbilityBar ATKBar;

	[SerializeField]
	protected LevelUpAbilityBar HPBar;

	[SerializeField]
	protected LevelUpAbilityBar RHPBar;

	[SerializeField]
	protected UILabel lb_cost;

	[SerializeField]
	protected UILabel lb_level;

	[SerializeField]
	protected UILabel lb_AddLevel;

	[SerializeField]
	private UISprite btn_add;

	[SerializeField]
	private UISprite btn_reduce;

	[SerializeField]
	private UISprite btn_close;

	[SerializeField]
	private UISprite btn_confirm;

	[SerializeField]
	private UIWidget levelupBlocker;

	[SerializeField]
	private GameObject levelControl;

	[SerializeField]
	private UILabel lb_levelupBlobkMsg;

	[SerializeField]
	private UITexture characterImage;

	public UILabel cointLabel;

	public UILabel accRankMax;

	public UIWidget petAbilityContainer;

	/// <summary>
	/// NGUI colour-tag format: {0} is an RGBA hex colour, {1} the shown level and {2} the pet's
	/// maxLv, for example "[FFFF00FF]12[-]/50".
	/// </summary>
	private string petDataFormat_level = "[{0}]{1}[-]/{2}";

	private string petDataFormat_add = "+{0}";

	private int timesOfLvUp = -1;

	/// <summary>
	/// Seconds between repeated steps while a level button is held; Update shortens it as the hold
	/// goes on, and resetOnPress restores 0.3333.
	/// </summary>
	protected float onPressTimerLimit = 0.3333f;

	/// <summary>
	/// Set by updataInfo; btnConfirmClicked refuses to send a request while it is false.
	/// </summary>
	private bool canLevelUp = true;

	private int lvUpCost;

	private long finalTotalExp;

	private int totalFeedExp;

	private int resultATK;

	private int resultHP;

	private int resultRHP;

	private bool targetPetAnimateFlag;

	private GameObject _lvUpObj;

	private TweenScale _tweenScale;


	protected GameObject _fingerObj;

	/// <summary>
	/// Level the player is previewing; every handler that changes it keeps it between
	/// petData.currentLv and petData.maxLv.
	/// </summary>
	protected int targetLevel;

	/// <summary>
	/// Coins needed for targetLevel, equal to the experience still missing to reach it; 0 when no
	/// level is added.
	/// </summary>
	protected long cost = 0L;

	/// <summary>
	/// Hold direction: 1 while the add button is held, -1 while reduce is held, 0 when idle.
	/// </summary>
	protected int onPressFlag;

	protected float onPressTimer;

	/// <summary>
	/// Signed number of steps taken during the current hold; its size picks the repeat interval.
	/// </summary>
	protected int onPressLevelCount;


	/// <summary>
	/// Repeats a level step while a button is held. Once the timer passes the limit, the interval
	/// is shortened based on the step count before this step: more than 2 steps gives 0.2s, more
	/// than 8 gives 0.1s, more than 20 gives 0.05s, and more than 40 gives 0.025s. Going past maxLv
	/// or dropping under currentLv clamps the level, ends the hold and plays the blocked sound
	/// instead of the change sound.
	/// </summary>
	protected override void Update()
	{
		if (this.onPressFlag == 0)
		{
			return;
		}
		this.onPressTimer += Time.deltaTime;
		if (this.onPressTimer >= this.onPressTimerLimit)
		{
			bool flag = true;
			this.onPressTimer = 0f;
			if (Math.Abs(this.onPressLevelCount) > 2)
			{
				this.onPressTimerLimit = 0.2f;
			}
			if (Math.Abs(this.onPressLevelCount) > 8)
			{
				this.onPressTimerLimit = 0.1f;
			}
			if (Math.Abs(this.onPressLevelCount) > 20)
			{
				this.onPressTimerLimit = 0.05f;
			}
			if (Math.Abs(this.onPressLevelCount) > 40)
			{
				this.onPressTimerLimit = 0.025f;
			}
			this.onPressLevelCount += this.onPressFlag;
			this.targetLevel += this.onPressFlag;
			if (this.targetLevel > this.petData.maxLv)
			{
				this.targetLevel = this.petData.maxLv;
				this.resetOnPress();
				flag = false;
			}
			if (this.targetLevel < this.petData.currentLv)
			{
				this.targetLevel = this.petData.currentLv;
				this.resetOnPress();
				flag = false;
			}
			SoundManger.PlaySound((!flag) ? SoundManger.SoundEffectType.btn_blocked : SoundManger.SoundEffectType.btn_valueChange);
			// Both calls run on every step, including a clamped one, so the preview and the
			// tutorial finger stay in step with targetLevel.
			this.updataInfo();
			this.tutorialCheck();
		}
	}

	/// <summary>
	/// During the pet level-up tutorial step, points the forced finger at the add button until
	/// targetLevel reaches the tutorial threshold; after that it stops any hold and points at the
	/// confirm button instead. levelControl is passed as the extra widget list in both cases.
	/// </summary>
	public void tutorialCheck()
	{
		if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.PetLevelUp)
		{
			List<GameObject> list = new List<GameObject>();
			list.Add(this.levelControl);
			if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.PetLevelUp && this.targetLevel >= ETutorial.TUTORIAL_LEVEL_UP_THREASHOLD)
			{
				this.resetOnPress();
				PagesManager pageManager = MainGameController.RunningGame.pageManager;
				pageManager.TutorialControl.ShowFingerOnTarget(this.btn_confirm.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, delegate()
				{
					pageManager.TutorialControl.Hide();
				}, false, list);
			}
			else
			{
				MainGameController.RunningGame.pageManager.TutorialControl.ShowFingerOnTarget(this.btn_add.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, null, false, list);
			}
		}
	}

	/// <summary>
	/// Puts placeholder values on the labels and bars before new pet data is shown.
	/// </summary>
	private void resetTargetPetInfo()
	{
		this.lb_level.text = "-";
		this.lb_AddLevel.text = string.Empty;
		this.lb_cost.text = "0";
		this.ATKBar.resetAbilityBar();
		this.HPBar.resetAbilityBar();
		this.RHPBar.resetAbilityBar();
	}

	/// <summary>
	/// Loads a pet into the page. It shows the player's coins, fills the ability bars from the
	/// current stats against server-wide limits, sets targetLevel to currentLv, and then refreshes
	/// the preview and the max-level blocker. It is called again after a successful level-up to
	/// show the new stats.
	/// </summary>
	public void setUpTargetPetInfo(GameEngine_Pet.PetSerializedData_v2 petdata)
	{
		this.cointLabel.text = MainGameController.RunningGame.playerInfo.CoinsAmount.ToString();
		this.resetTargetPetInfo();
		this.petData = petdata;
		// The icon is created once from the prefab, parented under the ability container and left
		// inactive.
		if (this.targetPet == null)
		{
			this.targetPet = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Common/PetIconPrefab"))).GetComponent<PetIconController_v2>();
			this.targetPet.transform.parent = this.petAbilityContainer.transform;
			this.targetPet.transform.localPosition = new Vector3(0f, 35f, 0f);
			this.targetPet.transform.localScale = Vector3.one;
			this.targetPet.gameObject.SetActive(false);
		}
		// This label shows the current level only until updataInfo below rewrites it with the
		// target level.
		this.lb_level.text = string.Format(this.petDataFormat_level, "BBFF00FF", petdata.LvDisplayString, petdata.maxLv);
		this.ATKBar.AbilityLimit = ServerSettingManager.Instance.Pet_Global_ATK__limit;
		this.ATKBar.CurrentAbility = (int)this.petData.Attack;
		this.HPBar.AbilityLimit = ServerSettingManager.Instance.Pet_Global_HP__limit;
		this.HPBar.CurrentAbility = (int)this.petData.CurrentHP;
		this.RHPBar.AbilityLimit = ServerSettingManager.Instance.Pet_Global_RHP__limit;
		this.RHPBar.CurrentAbility = (int)this.petData.RecoveryHP;
		this.targetLevel = petdata.currentLv;
		this.characterImage.mainTexture = AssetsManager.CreatePetBigIconSpriteWithPetId(petdata.pet_id, -1, true);
		// Shader offsets are set only when a texture was found; U is height over width, so a
		// texture 512 wide and 1024 tall gives 2.
		if (this.characterImage.mainTexture != null)
		{
			Vector4 characterPos = Utility.GetCharacterPos(petdata.pet_id, Utility.EImageMode.Popup);
			this.characterImage.material.SetFloat("_MainOffsetX", characterPos.x);
			this.characterImage.material.SetFloat("_MainOffsetY", characterPos.y);
			this.characterImage.material.SetFloat("_MainOffsetU", (float)this.characterImage.mainTexture.height / (float)this.characterImage.mainTexture.width);
			this.characterImage.material.SetFloat("_MainOffsetV", 1f);
		}
		this.updataInfo();
		this.updateBlock();
	}

	/// <summary>
	/// Interpolates a stat along a power curve: base + (max - base) * ((level - 1) / (limit -
	/// 1))^growth, rounded. Level 1 gives base, and level equal to limit gives max. Example: base
	/// 100, max 500, level 6, limit 11 and growth 2 give 100 + 400 * 0.5^2 = 200.
	/// </summary>
	private int calFinalPetValueByLevel(int targetLevel, int levelLimit, float baseValue, float maxValue, float growth_parameter)
	{
		return (int)Math.Round((double)baseValue + (double)(maxValue - baseValue) * Math.Pow((double)(1f * (float)(targetLevel - 1) / (float)(levelLimit - 1)), (double)growth_parameter));
	}

	/// <summary>
	/// Sends the level-up only when canLevelUp holds and the pet is still in the player's list;
	/// otherwise it plays the blocked sound and stops. The back button stays disabled until a
	/// callback re-enables it.
	/// </summary>
	public void btnConfirmClicked()
	{
		PlayerData playerInfo = MainGameController.RunningGame.playerInfo;
		if (this.canLevelUp && playerInfo.PetList.ContainsKey(this.petData.SerialId))
		{
			SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
		}
		else
		{
			SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
			return;
		}
		MainGameController.RunningGame.pageManager.disableBackButton = true;
		// The pet object from the player's list is the one the response handlers update.
		GameEngine_Pet.PetSerializedData_v2 pet = playerInfo.PetList[this.petData.SerialId];
		// total_exp is the total experience the pet needs for targetLevel, and exp_add is the part
		// it still lacks, which matches the coins sent as coins_used.
		long num = this.petData.calTotalExpToLevel(this.targetLevel);
		long num2 = this.petData.calTotalExpToLevel(this.targetLevel) - this.petData.EXP;
		Hashtable hashtable = new Hashtable();
		hashtable.Add("coins_used", this.cost);
		hashtable.Add("pet_serial_id", this.petData.SerialId);
		hashtable.Add("total_exp", num);
		hashtable.Add("exp_add", num2);
		hashtable.Add("target_level", this.targetLevel);
		hashtable.Add("current_level", this.petData.currentLv);
		APIRequest req = new APIRequest(APIPath.PetLevelUp, NetworkHandler.HTTP_METHOD_POST, hashtable);
		Utility.showLoadingIndicator(false, 0.5f);
		// The success callback and the third callback both end in handlePetLevelUp but read the
		// pet from different keys; the error callback only undoes the back-button lock and the
		// loading indicator.
		APIRequester.Instance.SendAPIRequestWithResponse(req, delegate(SimpleJSON.JSONNode responseJSONNode)
		{
			this.handlePetLevelUp(pet, responseJSONNode["target_pet"]);
		}, delegate(WWW www, APIError apiError)
		{
			MainGameController.RunningGame.pageManager.disableBackButton = false;
			Utility.Trace("[Level up fail]!!!!!");
			Utility.hideHalfLoadingIndicator();
		}, delegate(SimpleJSON.JSONNode updateObj)
		{
			this.handlePetLevelUp(pet, updateObj["pet_serial"]);
		}, 10f, false);
	}

	/// <summary>
	/// Applies a level-up result. It updates the pet from updateObj when present, reloads this
	/// page, notifies onLevelUpFinished and plays the level-up effect. It then either walks the
	/// tutorial through two guide texts and a finger on the close button, or directly unlocks the
	/// back button and refreshes the parent page. In the tutorial path, the unlock and the parent
	/// refresh wait until the close button is pressed.
	/// </summary>
	public void handlePetLevelUp(GameEngine_Pet.PetSerializedData_v2 pet, SimpleJSON.JSONNode updateObj)
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.func_pet_levelUp);
		if (updateObj != null)
		{
			pet.setupData(updateObj);
		}
		this.setUpTargetPetInfo(pet);
		if (this.onLevelUpFinished != null)
		{
			this.onLevelUpFinished(updateObj, true);
		}
		// The effect gets render order 211, higher than the 100 that OnClick_Show gives the popup.
		Lvup lvup = UnityEngine.Object.Instantiate(Resources.Load<Lvup>("Prefabs/Other/LvUp"));
		Utility.ResetRenderOrder(lvup.gameObject, 211, true);
		lvup.Init(this.ContentContainer.transform, 1f);
		lvup.Play();
		if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.PetLevelUp)
		{
			Utility.showLoadingIndicator(false, 0.5f);
			PagesManager pageManager = MainGameController.RunningGame.pageManager;
			// The step is stored with the string "True"; the loading indicator shown just above is
			// hidden once the call reports back.
			TutorialManager.CurrentTutorial.SetTutorialStep(TutorialStepID.PetLevelUp, true.ToString(), delegate(bool success)
			{
				Utility.hideHalfLoadingIndicator();
				pageManager.TutorialControl.Hide();
				GuideDialog.ShowGuideText(Localization.Get("guide_msg_5.05.0"), GuideDialogPosition.Bottom, delegate
				{
					GuideDialog.ShowGuideText(Localization.Get("guide_msg_5.05.1"), GuideDialogPosition.Bottom, delegate
					{
						GuideDialog.DismissGuideText();
						pageManager.TutorialControl.ShowFingerOnTarget(this.btn_close.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, delegate()
						{
							pageManager.TutorialControl.Hide();
							MainGameController.RunningGame.pageManager.disableBackButton = false;
							this.parent.setupPetData(true);
						}, false, null);
					});
				});
			});
		}
		else
		{
			MainGameController.RunningGame.pageManager.disableBackButton = false;
			this.parent.setupPetData(true);
			Utility.hideHalfLoadingIndicator();
		}
		// Runs after both branches, including the tutorial one, whose nested callbacks have not
		// fired yet at this point.
		PlayerData.UploadPvpDefKizuna();
	}

	/// <summary>
	/// Moves the target one level per tap within currentLv..maxLv; only the add button checks the
	/// tutorial. updataInfo runs even when the step was out of range.
	/// </summary>
	public void targetLevelBtnClicked(UISprite sender)
	{
		if (sender == this.btn_add)
		{
			if (this.targetLevel + 1 <= this.petData.maxLv)
			{
				SoundManger.PlaySound(SoundManger.SoundEffectType.btn_valueChange);
				this.targetLevel++;
				this.tutorialCheck();
			}
		}
		else if (sender == this.btn_reduce && this.targetLevel - 1 >= this.petData.currentLv)
		{
			SoundManger.PlaySound(SoundManger.SoundEffectType.btn_valueChange);
			this.targetLevel--;
		}
		this.updataInfo();
	}

	/// <summary>
	/// Buttons are told apart by GameObject name. Max picks the highest level whose missing
	/// experience the player's coins can cover, counting one coin per point of experience. Example:
	/// currentLv 5, maxLv 8 and 300 coins, with 100, 250 and 400 missing for levels 6, 7 and 8;
	/// level 8 fails, so targetLevel becomes 7. If level 6 is already unaffordable, or currentLv is
	/// not below maxLv, targetLevel stays at currentLv.
	/// </summary>
	public void TargetMaxOrMinLevelBtnClicked(UISprite sender)
	{
		if (sender.name == "btn_max")
		{
			int coinsAmount = MainGameController.RunningGame.playerInfo.CoinsAmount;
			int num = this.petData.currentLv;
			for (int i = this.petData.currentLv + 1; i <= this.petData.maxLv; i++)
			{
				int num2 = i;
				long num3 = this.petData.calTotalExpToLevel(num2) - this.petData.EXP;
				// Reached only when every lower level was affordable, so maxLv itself is taken.
				if (num2 == this.petData.maxLv && num3 <= (long)coinsAmount)
				{
					num = num2;
				}
				else if (num3 > (long)coinsAmount)
				{
					if (num2 - 1 > this.petData.currentLv)
					{
						num = num2 - 1;
						break;
					}
					num = this.petData.currentLv;
					break;
				}
			}
			this.targetLevel = num;
		}
		else if (sender.name == "btn_min")
		{
			this.targetLevel = this.petData.currentLv;
			SoundManger.PlaySound(SoundManger.SoundEffectType.btn_valueChange);
		}
		this.updataInfo();
	}

	/// <summary>
	/// Covers the level controls with a message when the pet cannot go higher; the server-wide
	/// level limit is checked first, so its message wins when both apply.
	/// </summary>
	protected void updateBlock()
	{
		bool flag = false;
		string empty = string.Empty;
		if (this.petData.currentLv >= ServerSettingManager.Instance.pet_level_limit)
		{
			flag = true;
			empty = Localization.Get("pet_levelmax");
		}
		else if (this.petData.currentLv >= this.petData.maxLv)
		{
			flag = true;
			empty = Localization.Get("pet_levelmax_alert");
		}
		if (flag)
		{
			this.levelupBlocker.gameObject.SetActive(true);
			this.lb_levelupBlobkMsg.text = empty;
		}
		else
		{
			this.levelupBlocker.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Recomputes everything that depends on targetLevel. canLevelUp is cleared when currentLv is
	/// above maxLv, when no level is added, or when the player has fewer coins than the cost; the
	/// confirm button turns grey in those cases.
	/// </summary>
	protected void updataInfo()
	{
		this.canLevelUp = true;
		if (this.petData.currentLv > this.petData.maxLv)
		{
			this.canLevelUp = false;
		}
		if (this.targetLevel <= this.petData.currentLv)
		{
			this.canLevelUp = false;
		}
		// Yellow level text and a +N label mark a pending increase; current 10 and target 13 show
		// +3.
		string arg = (this.targetLevel <= this.petData.currentLv) ? "FFFFFFFF" : "FFFF00FF";
		this.lb_AddLevel.text = ((this.targetLevel <= this.petData.currentLv) ? string.Empty : ("+" + (this.targetLevel - this.petData.currentLv)));
		this.lb_level.text = string.Format(this.petDataFormat_level, arg, this.targetLevel, this.petData.maxLv);
		long num3 = 0L;
		if (this.targetLevel > this.petData.currentLv)
		{
			num3 = this.petData.calTotalExpToLevel(this.targetLevel) - this.petData.EXP;
		}
		this.cost = num3;
		if (MainGameController.RunningGame.playerInfo.CoinsAmount < this.cost)
		{
			this.canLevelUp = false;
			this.lb_cost.color = Converter.hexToColor("FF2F2FFF");
		}
		else
		{
			this.lb_cost.color = Converter.hexToColor("320909FF");
		}
		this.lb_cost.text = this.cost.ToString();
		// The curve always uses 200 as its level limit, not petData.maxLv.
		int num4 = this.calFinalPetValueByLevel(this.targetLevel, 200, this.petData.base_atk, this.petData.max_atk, this.petData.ATK_growth);
		int num5 = this.calFinalPetValueByLevel(this.targetLevel, 200, this.petData.base_hp, this.petData.max_hp, this.petData.HP_growth);
		int num6 = this.calFinalPetValueByLevel(this.targetLevel, 200, this.petData.base_rhp, this.petData.max_rhp, this.petData.RHP_growth);
		// Multiplier from quality and star bonuses; additions of 0.1 and 0.1 give 1.2.
		float num7 = 1f + this.petData.QualityData.AbilityAddition + (float)ServerSettingManager.Instance.PetStarDataDict[this.petData.starData.ID].AbilityAddition;
		int num8 = 0;
		// Extra points are the sum of the rarity's table entries at indices 0 through
		// QualityData.Id.
		int[] array = ServerSetingDefaultValue.PetQualityExtraValueMapping[this.petData.rarity];
		for (int i = 0; i < array.Length; i++)
		{
			if (this.petData.QualityData.Id >= i)
			{
				num8 += array[i];
			}
		}
		// The extra points are split by the first clan's proportions: x goes to HP, y to ATK and z
		// to RHP, each divided by x + y + z. With no clan, each stat gets a third. Example: 30
		// extra points, equal proportions, curve ATK 100 and multiplier 1.2 give floor((100 + 10)
		// * 1.2) = 132.
		Vector3 vector = (this.petData.ClanList.Count <= 0) ? Vector3.one : ServerSetingDefaultValue.PetQualityExtraValueProportionMapping[this.petData.ClanList[0].ID];
		float num9 = vector.x + vector.y + vector.z;
		this.resultATK = Mathf.FloorToInt(((float)num4 + (float)num8 * vector.y / num9) * num7);
		this.resultHP = Mathf.FloorToInt(((float)num5 + (float)num8 * vector.x / num9) * num7);
		this.resultRHP = Mathf.FloorToInt(((float)num6 + (float)num8 * vector.z / num9) * num7);
		this.ATKBar.NewAbility = this.resultATK;
		this.HPBar.NewAbility = this.resultHP;
		this.RHPBar.NewAbility = this.resultRHP;
		if (this.canLevelUp)
		{
			this.btn_confirm.color = Color.white;
		}
		else
		{
			this.btn_confirm.color = Color.grey;
		}
	}

	/// <summary>
	/// Starts a hold only if one step in that direction is possible; Update takes the first step
	/// after onPressTimerLimit. Switching direction mid-hold resets the count, so the repeat rate
	/// starts slow again.
	/// </summary>
	public void onPressedTargetLvButton(UISprite sender)
	{
		if (sender == this.btn_add)
		{
			if (this.targetLevel + 1 <= this.petData.maxLv)
			{
				if (this.onPressFlag == -1)
				{
					this.resetOnPress();
				}
				this.onPressFlag = 1;
			}
		}
		else if (sender == this.btn_reduce && this.targetLevel - 1 >= this.petData.currentLv)
		{
			if (this.onPressFlag == 1)
			{
				this.resetOnPress();
			}
			this.onPressFlag = -1;
		}
	}

	public void onReleaseTargetLvButton(UISprite sender)
	{
		this.resetOnPress();
	}

	/// <summary>
	/// Stops the hold and restores the starting repeat interval.
	/// </summary>
	protected void resetOnPress()
	{
		this.onPressFlag = 0;
		this.onPressTimer = 0f;
		this.onPressLevelCount = 0;
		this.onPressTimerLimit = 0.3333f;
	}

	public void OnClick_Show()
	{
		this.gameObject.SetActive(true);
		Utility.ResetRenderOrder(this.gameObject, 100, true);
		this.StartCoroutine(this.PopupOpen());
	}

	public IEnumerator PopupOpen()
	{
		this.popScale.PlayForward();
		this.popAlpha.PlayForward();
		yield return new WaitForSeconds(0.15f);
	}

	public void OnClick_Hide()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_cancel);
		this.StartCoroutine(this.PopupClose());
	}

	/// <summary>
	/// Plays the open tweens in reverse and deactivates the popup after 0.15 seconds, giving the
	/// tweens that time to run.
	/// </summary>
	public IEnumerator PopupClose()
	{
		this.popScale.PlayReverse();
		this.popAlpha.PlayReverse();
		yield return new WaitForSeconds(0.15f);
		this.gameObject.SetActive(false);
	}
}
