/*
 * Shows a god's star board of level points, where ordinary points are unlocked by spending
 * materials and points whose level is a multiple of ten are unlocked by finishing a battle's
 * missions. importGodData is the entry point: it builds the board layout once, fetches the area's
 * battle object, and calls SetPoint, which fills every StarNode and passes the node for the next
 * level to setupDataByPoint for the detail panel. onConfirmClicked sends the level-up request or
 * starts the battle, and the response handlers update godData and import it again. When the page
 * disappears, pageIsClosed receives the god data and whether any level-up was applied.
 */
using Newtonsoft.Json.Linq;
using SimpleJSON;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.IO;

public class GodLevelUpPage : PageControllerBase
{
	/// <summary>
	/// Invoked from willDisappear with the current god data and the hadUpdate flag.
	/// </summary>
	public delegate void PageCloseDelegate(GameEngine_Pet.GodSerializedData godData, bool hadUpdate);
	public PageCloseDelegate pageIsClosed;

	public ImageFromFile bgLoader;

	public GodIcon godIcon;
	public Transform godIconContainer;

	public Transform infoTop;
	public Transform infoBtm;
	public AnimationCurve curve;

	/// <summary>
	/// Nodes in board order. Node i stands for level areaData.FromLevel + i, and only the last node
	/// carries the area battle.
	/// </summary>
	public List<StarNode> pointList;

	[SerializeField] UILabel lb_atk;
	[SerializeField] UILabel lb_hp;
	[SerializeField] UILabel lb_rhp;
	[SerializeField] UILabel lb_aSkill;
	[SerializeField] UILabel lb_rSkill;
	[SerializeField] UILabel lb_pSkill;
	[SerializeField] UILabel lb_aSkill_lv;
	[SerializeField] UILabel lb_rSkill_lv;
	[SerializeField] UILabel lb_pSkill_lv;
	[SerializeField] UILabel lb_level;

	[SerializeField] UILabel pointDetailTitle;
	[SerializeField] UILabel lb_confirmButton;

	[SerializeField] UILabel lb_godLevel;
	[SerializeField] UILabel lb_godMaxLevel;

	[SerializeField] UIWidget normalPointInfoContainer;
	[SerializeField] UIWidget starPanel;
	public UIWidget battleDetailContainer;
	public UILabel nameLabel;

	[SerializeField] List<ItemIconController> materialIconList;

	[SerializeField] List<UISprite> Crowns;
	[SerializeField] List<UILabel> MissionDescLabels;
	[SerializeField] UI2DSprite battleIcon;

	[SerializeField]
	GameObject friendSelectionPrefab;

	// For after Level Up result popup
	[SerializeField] GameObject levelUpResultPopupPerfab;

	public UIButton battleBtn;

	/// <summary>
	/// Set by setupDataByPoint. onConfirmClicked dereferences it, so SetPoint must have selected a
	/// node before the confirm button is used.
	/// </summary>
	StarNode currentPoint = null;
	GameEngine_Pet.GodSerializedData godData;
	GameEngine_Battle.BattleObject battleObj;
	/// <summary>
	/// Count of this battle's missions found completed in the player's meta data. Both the panel
	/// and onConfirmClicked compare it with the mission count.
	/// </summary>
	int crownCount = 0;
	/// <summary>
	/// Set once a level-up response is applied, and reported through pageIsClosed.
	/// </summary>
	bool hadUpdate = false;

	/// <summary>
	/// Keeps SetupBoard to a single run per page instance.
	/// </summary>
	bool boardReady = false;
	bool canEnterBattle = false;

	public override void pageSignature()
	{
		signature = PageSignature.GodLevelUpPage;
	}

	public override void Awake()
	{
		// If any GodLevelUpPage is already in the navigation list, this instance disables battles.
		int godLevelUpPageCount = 0;
		foreach(PageControllerBase pagebase in MainGameController.RunningGame.pageManager.navPagesList)
		{
			if(pagebase is GodLevelUpPage)
			{
				godLevelUpPageCount++;
			}
		}

		if(godLevelUpPageCount >= 1)
		{
			canEnterBattle = false;
		}
		else
		{
			canEnterBattle = true;
		}

		if(canEnterBattle == false)
		{
			// The chained assignment copies the disabled color to the normal, hover and pressed
			// states. The button still receives clicks, and enterBattle rejects them with a sound.
			battleBtn.defaultColor = battleBtn.hover = battleBtn.pressed = battleBtn.disabledColor;
		}


		base.Awake();
	}

	public override void TitleBarBeforeIn()
	{
		Title = Localization.Get("god_levelup");
		base.TitleBarBeforeIn();
	}

	public override IEnumerator willAppear()
	{
		// Kept hidden until didAppear puts them at their off-screen start positions and slides
		// them in.
		infoTop.gameObject.SetActive(false);
		infoBtm.gameObject.SetActive(false);
		return base.willAppear();
	}

	public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
	{
		base.willDisappear(isPageIn, nextPage);
		if (pageIsClosed != null)
		{
			pageIsClosed(godData, hadUpdate);
		}
	}

	public override void WillBeBack()
	{
		base.WillBeBack();
		// Imports with easyMode off, so returning to the page rebuilds every point and fetches the
		// battle object again.
		importGodData(godData);
	}

	public override void didAppear()
	{
		base.didAppear();

		// When the page was opened by a pending restore action, that action is ended here. The
		// loading indicator is shown only if the battle object has not arrived yet.
		if(MainGameController.RunningGame.RestorePageAction.PageId != RestorePageId.Void || MainGameController.RunningGame.RestorePageAction.Info != null)
		{
			MainGameController.RunningGame.RestorePageActionEnd();
			if(battleObj == null)
			{
				Utility.showLoadingIndicator(false, 0.5f);
			}
		}


		// Start and end positions for the slide-in of the top and bottom info panels.
		var topA = new Vector2(0, 666);
		var topB = new Vector2(0, 333);

		var btmA = new Vector2(0, -725);
		var btmB = new Vector2(0, -425);

		infoTop.localPosition = topA;
		infoBtm.localPosition = btmA;

		// The timer's progress value goes through the inspector curve before interpolating, so the
		// easing shape comes from curve.
		StartCoroutine(Utility.Timer(0.4f - 0.05f, t =>
		{
			t = curve.Evaluate(t);
			infoTop.localPosition = Vector2.Lerp(topA, topB, t);
			infoBtm.localPosition = Vector2.Lerp(btmA, btmB, t);				
		}));

		infoTop.gameObject.SetActive(true);
		infoBtm.gameObject.SetActive(true);
	}

	/// <summary>
	/// Signed angle in degrees from the positive x axis to the vector a→b, negative when b lies
	/// below a. For example, a=(0,0) and b=(1,-1) give 45, negated to -45.
	/// </summary>
	float Angle(Vector2 a, Vector2 b)
	{
		return Vector2.Angle(Vector2.right, b - a) * (b.y < a.y ? -1 : 1);
	}

	void SetupBoard()
	{
		// The board image and its layout JSON share a path that differs only in extension. The
		// JSON is an array of {x, y} node positions.
		var iconPath = string.Format("/pet_gods/PetGod{0}/StarBoard.png", godData.pet_id);
		var srcPath = Config.PersistentAssetsDirectory + iconPath;

		bgLoader.LoadTex(iconPath);

		var msgText = AssetsManager.LoadJson(Path.ChangeExtension(srcPath, "json"));
		if (!string.IsNullOrEmpty(msgText))
		{
			var json = JSON.Parse(msgText) as JSONArray;
			var s = Vector3.zero;
			var t = Vector3.zero;

			// JSON entries beyond pointList are ignored. With fewer entries, the remaining nodes
			// keep their current positions.
			for(var i=0; i<json.Count; ++i)
			{
				var p = json[i];
				var x = p["x"].AsFloat;
				var y = p["y"].AsFloat;

				if(i < pointList.Count)
				{
					pointList[i].transform.localPosition = new Vector3(x, y, 0);
				}

				// The link on node i joins node i-1 to node i. Node i-1 was placed in the previous
				// iteration, so its world position is already final. Angle(t, s) + 180 points from
				// the previous node to this one: previous (0,0) and current (100,0) give 180 +
				// 180, which is the same direction as 0 degrees.
				if (i > 0 && i < pointList.Count)
				{
					var link = pointList[i].linkAni.transform;
					s = pointList[i-1].point.transform.position;
					t = pointList[i].point.transform.position;
					link.position = Vector3.Lerp(s, t, 0.5f);
					link.rotation = Quaternion.Euler(0, 0, Angle(t, s) + 180);

					// The length uses local positions so the width is in the board's own units.
					// The height is fixed.
					s = pointList[i-1].transform.localPosition;
					t = pointList[i].transform.localPosition;
					pointList[i].linkOff.width = pointList[i].linkOn.width = Mathf.RoundToInt(Vector3.Distance(t, s));
					pointList[i].linkOff.height = pointList[i].linkOn.height = 36;
				}
			}
		}

		// Set even when no layout JSON was found, so the board is not read again.
		boardReady = true;
	}

	/// <summary>
	/// Imports the god data.
	/// </summary>
	/// <param name="godData">God data.</param>
	/// <param name="easyMode">if set to <c>true</c> we assume that the page is still open with the same god data object.</param>
	public void importGodData(GameEngine_Pet.GodSerializedData godData, bool easyMode = false)
	{
		this.godData = godData;

		if(boardReady == false)
		{
			SetupBoard();
		}

		// After a normal level-up, with the battle already loaded, only the node for the next
		// level is reselected. For example, currentLv 14 selects the node with pointLevel 15. If
		// no node matches, the full rebuild below runs.
		if(easyMode && battleObj != null)
		{
			var targetLevel = (int)godData.currentLv + 1;

			foreach(var p in pointList)
			{
				if(p.pointLevel == targetLevel)
				{
					setupDataByPoint(p);
					return;
				}
			}
		}

		if ((int)godData.currentLv < godData.maxLv)
		{
			var areaData = godData.AreaData;

			// Cleared before the request, so a battle point is not shown with a stale battle.
			battleObj = null;
			if(areaData != null)
			{
				// The first pass fills every node without a battle. The response then re-runs only
				// the last node, the battle node, so its mission panel can show once battleObj
				// exists.
				SetPoint();

				// Request to get Battle Object
				var args = new Hashtable();
				args.Add("battle_id" , areaData.AreaBattleID);

				var request = new APIRequest(APIPath.GetBattleObj, NetworkHandler.HTTP_METHOD_GET, args);

				Utility.showLoadingIndicator(false, 0.5f);
				APIRequester.Instance.SendAPIRequestWithResponse(request, delegate (JSONNode responseJSONNode)
				{
					Utility.hideHalfLoadingIndicator();
					if (responseJSONNode["battle"] != null)
					{
						battleObj = new GameEngine_Battle.BattleObject(responseJSONNode["battle"]);

						SetPoint(true);
					}
				}, delegate (WWW www, APIError apiError)
				{
					Utility.hideHalfLoadingIndicator();
				}, null, 10f);
			}

			// The god icon prefab is instantiated once and reused for later imports.
			if(godIcon == null)
			{
				godIcon = Instantiate(Resources.Load("Prefabs/Common/GodIconPrefab") as GameObject).GetComponent<GodIcon>();
				godIcon.transform.parent = godIconContainer;
				godIcon.transform.localPosition = Vector3.zero;
				godIcon.transform.localScale = Vector3.one;
			}

			godIcon.SetGodIcon(godData);
		}
		else
		{
			// At max level the page offers nothing to do, so closing the alert navigates back.
			Utility.ShowAlertMessageBox(
				Localization.Get("notice"), 
				Localization.Get("god_levelup_max"), 
				onClose: () => {
				PagesManager.TapBackButton();
			});
		}

	}

	public void SetPoint(bool isLastPointOnly = false)
	{
		var areaData = godData.AreaData;

		// ATK/HP/HR
		List<int> at_at;
		List<int> hp_at;
		List<int> rhp_at;
		godData.CalcAbilityTable(out at_at, out hp_at, out rhp_at);

		// The gap tables are indexed by the level just below a point. A positive entry marks the
		// stat that the point raises.
		var at_gap = Utility.ValueGap(at_at);
		var hp_gap = Utility.ValueGap(hp_at);
		var rhp_gap = Utility.ValueGap(rhp_at);

		// The level to unlock next. Nodes below it are activated, the node equal to it can be
		// activated, and nodes above it are locked.
		var godLevel = (int)godData.currentLv + 1;

		// Materials
		for(var i= isLastPointOnly ? pointList.Count - 1 : 0; i<pointList.Count; ++i)
		{
			// With isLastPointOnly the loop starts at the last index. For example, with FromLevel
			// 11 and ten nodes, node 0 gets pointLevel 11 and reads gap index 10, and the last
			// node gets level 20 and the battle.
			var p = pointList[i];
			var lv = areaData.FromLevel + i - 1;

			p.pointLevel = lv + 1;
			p.nextNode = i < pointList.Count - 1 ? pointList[i+1] : null;
			p.materialList = new List<ItemData>();

			// Setup Materials list
			var materialSetting = godData.LevelUpMaterialTypeSetting.getMaterialData(p.pointLevel);
			if (materialSetting != null)
			{
				foreach (ItemData item in materialSetting.RequestItemDataList)
				{
					p.materialList.Add(item.Clone());
				}
			}

			// Setup Battles
			if (i == pointList.Count - 1)
			{
				p.battleID = areaData.AreaBattleID;
			}
			else
			{
				p.battleID = string.Empty;
			}

			// Check ability types
			p.atkValue = at_gap[lv];
			p.hpValue = hp_gap[lv];
			p.rhpValue = rhp_gap[lv];

			// Only the first positive stat, in the order attack, HP, recovery, is shown on the
			// node.
			if (at_gap[lv] > 0)
			{
				p.value_base.gameObject.SetActive(true);
				p.icon.spriteName = "Icon_Attack";
				p.lb_value.text = string.Format("+{0}", at_gap[lv]);
			}
			else if (hp_gap[lv] > 0)
			{
				p.value_base.gameObject.SetActive(true);
				p.icon.spriteName = "Icon_HP";
				p.lb_value.text = string.Format("+{0}", hp_gap[lv]);
			}
			else if (rhp_gap[lv] > 0)
			{
				p.value_base.gameObject.SetActive(true);
				p.icon.spriteName = "Icon_Recovery";
				p.lb_value.text = string.Format("+{0}", rhp_gap[lv]);
			}
			else
			{
				p.value_base.gameObject.SetActive(false);
			}

			// Check activation settings
			if (p.pointLevel < godLevel)
			{
				p.changeStage(StarNode.PointStage.Activated);
			}
			else if (p.pointLevel == godLevel)
			{
				p.changeStage(StarNode.PointStage.CanActive);
			}
			else
			{
				p.changeStage(StarNode.PointStage.Locked);
			}

			// The node for the next level also fills the detail panel and becomes currentPoint.
			if (p.pointLevel == godLevel)
			{
				setupDataByPoint(p);
			}
		}
	}

	protected void setupDataByPoint(StarNode sender)
	{
		currentPoint = sender;

		if (sender != null)
		{
			// color1 marks a met requirement or a raised skill level, and color2 an unmet material
			// requirement.
			var color1 = "01DF3A";
			var color2 = "FF0000";

			lb_level.text = sender.pointLevel.ToString();
			nameLabel.text =  godData.Name;

			lb_atk.text = godData.Attack.ToString();
			lb_hp.text = godData.FullHP.ToString();
			lb_rhp.text = godData.RecoveryHP.ToString();

			lb_godLevel.text = godData.currentLv.ToString();
			lb_godMaxLevel.text = "/" + godData.maxLv.ToString();

			var oldSkillLevel = 0;
			var newSkillLevel = 0;

			// Each loop keeps the last key in enumeration order that does not exceed the level. If
			// keys enumerate as 1, 10, 20, then currentLv 14 and pointLevel 20 give old 10 and new
			// 20.
			var keys = ServerSetingDefaultValue.GodSkillActiveDataMapping.Keys;
			foreach (var lv in keys)
			{
				if (lv <= (int)godData.currentLv)
				{
					oldSkillLevel = lv;
				}
				if (lv <= sender.pointLevel)
				{
					newSkillLevel = lv;
				}
			}

			var oldSkill = ServerSetingDefaultValue.GodSkillActiveDataMapping[oldSkillLevel];
			var newSkill = ServerSetingDefaultValue.GodSkillActiveDataMapping[newSkillLevel];

			if(godData.ActiveSkills != null && godData.ActiveSkills.Count > 0)
			{
				lb_aSkill.text = godData.ActiveSkills[0].Name;
				// NGUI colour markup: the level is highlighted only when unlocking this point
				// raises the active skill level.
				lb_aSkill_lv.text = string.Format("[{0}]Lv.{1}[-]", newSkill.activeSkillLevel > oldSkill.activeSkillLevel ? color1 : "FFFFFFFF", newSkill.activeSkillLevel);
            }
			else
			{
				lb_aSkill.text = lb_aSkill_lv.text = "";
			}

			if(godData.PassiveSkill != null)
			{
				lb_pSkill.text = godData.PassiveSkill.Name;
				lb_pSkill_lv.text = string.Format("[{0}]Lv.{1}[-]", newSkill.passiveSkillLevel > oldSkill.passiveSkillLevel ? color1 : "FFFFFFFF", newSkill.passiveSkillLevel);
			}
			else
			{
				lb_pSkill.text = lb_pSkill_lv.text = "";
			}

			// Points whose level is not a multiple of ten are material points. Multiples of ten
			// show the battle panel, but only once battleObj has loaded.
			if ((sender.pointLevel % 10) != 0)
			{
				normalPointInfoContainer.gameObject.SetActive(true);
				battleDetailContainer.gameObject.SetActive(false);
				UILocalize.Set(pointDetailTitle, "god_levelup_items");
				UILocalize.Set(lb_confirmButton, "god_levelup_btn");

				var i = 0;
				// Icons beyond the number of required materials are hidden.
				foreach (var icon in materialIconList)
				{
					if (i < sender.materialList.Count)
					{
						var item = sender.materialList[i];

						icon.gameObject.SetActive(true);
						Utility.Trace("[Level Up material list] " + item.ToString());
						icon.setupItemData(item, RestorePageId.GodLevelUp, godData.pet_id);

						var playerInfo = MainGameController.RunningGame.playerInfo;

						var maxCount = 0;
						var reqCount = item.ItemQTY;

						if (playerInfo.itemDict.ContainsKey(item.Item_id))
						{
							maxCount = playerInfo.itemDict[item.Item_id].ItemQTY;
						}

						// Shows owned/required. For example, owning 3 of a required 5 gives "3/5",
						// with the owned count in color2.
						icon.lb_QTY.text = string.Format("[{0}]{1}[-][735D3F]/{2}[-]", maxCount >= reqCount ? color1 : color2, maxCount, reqCount);
						icon.SetAmountRequest(reqCount);
					}
					else
					{
						icon.gameObject.SetActive(false);
					}

					++i;
				}
			}
			else if (battleObj != null)
			{
				normalPointInfoContainer.gameObject.SetActive(false);
				battleDetailContainer.gameObject.SetActive(true);
				UILocalize.Set(pointDetailTitle, "god_levelup_mission");

				var i = 0;
				crownCount = 0;
				var message = MainGameController.RunningGame.playerInfo;
				JArray bData = null;

				// Looks for this battle's completed mission IDs under area key "1" of the player's
				// event_battle_mission meta.
				foreach (var area in (JObject)message.MetaNode["event_battle_mission"])
				{
					if (area.Key == "1")
					{
						foreach (var data in (JObject)area.Value)
						{
							if (data.Key == battleObj.BattleId)
							{
								bData = data.Value.ToObject<JArray>();
							}
						}
					}
				}

				// Crowns and MissionDescLabels are indexed in mission order, so they need an entry
				// per mission. A crown is changed only when bData exists. It turns on at the first
				// matching ID; otherwise it is set off.
				foreach (var mission in battleObj.Meta.Missions)
				{
					if(bData != null)
					{
						foreach (var id in bData.ToObject<JArray>())
						{
							if(id.ToString() == mission.SerialId)
							{
								Crowns[i].spriteName = "Crown_On";
								crownCount++;
								break;
							}
							else
							{
								Crowns[i].spriteName = "Crown_Off";
							}
						}
					}

					MissionDescLabels[i].text = Localization.Get(Config.CurrentSetting[ConfigKey.kSysConfig]["battle_mission_setting"][mission.MissionId]["description"].Value);
					++i;
				}

				// With all missions done, the battle node is shown as activated and the button
				// switches to the final claim.
				if (crownCount == battleObj.Meta.Missions.Count)
				{
					pointList[pointList.Count - 1].changeStage(StarNode.PointStage.Activated);

					UILocalize.Set(lb_confirmButton, "god_levelup_final");
				}
				else
				{
					UILocalize.Set(lb_confirmButton, "god_levelup_challenge");
				}
			}
		}
	}


	/// <summary>
	/// Only traces the clicked node; selection is driven by SetPoint.
	/// </summary>
	public void pointClicked(StarNode sender)
	{
		if (sender != null)
		{
			Utility.Trace("pointClicked : " + sender);
		}
	}


	public void onConfirmClicked()
	{
		PlayerData playerInfo = MainGameController.RunningGame.playerInfo;
		// The same multiple-of-ten split as setupDataByPoint decides between spending materials
		// and the battle point.
		if ((currentPoint.pointLevel % 10) != 0)
		{
			//Check one item amount of material list is not satisfied required amount.
			bool successToProcessRequest = true;
			// Every material is checked, and a single shortfall blocks the request.
			foreach (ItemData item in currentPoint.materialList)
			{
				int maxCount = 0;
				int reqCount = item.ItemQTY;

				if (playerInfo.itemDict.ContainsKey(item.Item_id))
				{
					maxCount = playerInfo.itemDict[item.Item_id].ItemQTY;
				}

				if (maxCount < reqCount)
				{
					successToProcessRequest = false;
				}
			}

			if (successToProcessRequest)
			{
				// Level up 1 point, send request to server
				var args = new Hashtable();
				args.Add("pet_god_id", godData.pet_id);
				args.Add("user_id", MainGameController.RunningGame.playerInfo.UserID);
				// Sends the current level, not the target level.
				args.Add("pet_god_level", godData.currentLv);
				APIRequest request = new APIRequest(APIPath.GodLevelUp, NetworkHandler.HTTP_METHOD_POST, args);

				//Load small loading indicator
				Utility.showLoadingIndicator(loadingForever: false, timeToShowLoadingIndicator: 0.5f);

				SoundManger.PlaySound(SoundManger.SoundEffectType.func_god_levelUp_normal);

				// The success callback and the last callback both hand pet_god_serial to the same
				// handler.
				APIRequester.Instance.SendAPIRequestWithResponse(request, delegate (JSONNode responseJSONNode)
				{
					handleGodLevelUpNormal(responseJSONNode["pet_god_serial"]);
				}, delegate (WWW www, APIError apiError)
				{
					Utility.hideHalfLoadingIndicator();
				}, delegate (JSONNode UpdatedObj)
				{
					handleGodLevelUpNormal(UpdatedObj["pet_god_serial"]);
				}, 10f);
			}
			else
			{
				SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
				Utility.ShowAlertMessageBox(Localization.Get( "God_levelUp_Material_not_enough_title"),Localization.Get( "God_levelUp_Material_not_enough_message"), "", null);
			}
		}
		else if (battleObj != null)
		{
			// With all crowns earned, the same level-up request claims the battle point. Otherwise
			// the battle is entered.
			if (crownCount == battleObj.Meta.Missions.Count)
			{
				// Get Boss Material, send request to server
				var args = new Hashtable();
				args.Add("pet_god_id", godData.pet_id);
				args.Add("user_id", MainGameController.RunningGame.playerInfo.UserID);
				args.Add("pet_god_level", godData.currentLv);
				APIRequest request = new APIRequest(APIPath.GodLevelUp, NetworkHandler.HTTP_METHOD_POST, args);

				//Load small loading indicator
				Utility.showLoadingIndicator(loadingForever: false, timeToShowLoadingIndicator: 0.5f);

				APIRequester.Instance.SendAPIRequestWithResponse(request, delegate (JSONNode responseJSONNode)
				{
					handleGodLevelUpWithBattle(responseJSONNode["pet_god_serial"]);
				}, delegate (WWW www, APIError apiError)
				{
					Utility.hideHalfLoadingIndicator();
				}, delegate (JSONNode UpdatedObj)
				{
					handleGodLevelUpWithBattle(UpdatedObj["pet_god_serial"]);
				}, 10f);
			}
			else
			{
				SoundManger.PlaySound(SoundManger.SoundEffectType.btn_battle);
				// While in a coop lobby room, the battle is not entered, though the button sound
				// still plays.
				if (!CoopLobbySocket.Instance.isInRoom)
				{
					enterBattle(battleObj);
				}
			}
		}
	}

	/// <summary>
	/// Handles the claimed battle point. A popup shows attack before and after, and a level-up
	/// animation plays and is removed after four seconds. The crowns are reset.
	/// </summary>
	void handleGodLevelUpWithBattle(JSONNode updateObj)
	{
		Utility.hideHalfLoadingIndicator();
		SoundManger.PlaySound(SoundManger.SoundEffectType.func_god_levelUp_bigPoint);
		if (updateObj != null)
		{
			hadUpdate = true;
			int lastAtk = (int)godData.Attack;
			godData.setupData(updateObj);

			MainGameController.RunningGame.godInspector.checkSpecifyPrompt(godData.pet_id);

			// The boss level's result: the attack before and after the claimed level.
			GodLevelUpResultPopup result = CommonMethod.ShowPopUpPage(levelUpResultPopupPerfab).GetComponent<GodLevelUpResultPopup>();
			result.setupData(Localization.Get("attackPower"), "Icon_Attack", lastAtk, (int)godData.Attack);

			var level = (GameObject)Instantiate(Resources.Load("Prefabs/Other/LvUp"));
			level.transform.parent = starPanel.transform;
			level.transform.localScale = new Vector3(5, 5, 1);
			level.transform.localPosition = Vector3.zero;
			Utility.ResetRenderOrder(level,205, true);

			var levelUpSpine = level.GetComponentInChildren<SkeletonAnimation>();
			if (levelUpSpine != null)
			{
				levelUpSpine.state.SetAnimation(0, "play", false);
				Destroy(level, 4f);
			}

			foreach (var crown in Crowns)
			{
				crown.spriteName = "Crown_Off";
			}

			// Full import with easyMode off, so the board moves to the next area and its battle is
			// fetched.
			importGodData(godData);
		}
	}

	void handleGodLevelUpNormal(JSONNode updateObj)
	{
		if (updateObj != null)
		{
			hadUpdate = true;
			int lastAtk = (int)godData.Attack;
			int lastHP = (int)godData.FullHP;
			int lastRHP = (int)godData.RecoveryHP;

			// The node is marked activated before the import, and the easyMode import then moves
			// currentPoint to the next node.
			currentPoint.changeStage(StarNode.PointStage.Activated);
			godData.setupData(updateObj);
			importGodData(godData, true);

			MainGameController.RunningGame.godInspector.checkSpecifyPrompt(godData.pet_id);

			string abilityKey = string.Empty;
			int oldValue = 0;
			int newValue = 0;

			// Reports the first stat that rose. For example, attack going from 120 to 135 shows
			// "+15". If none rose, the key is empty and the delta is 0.
			if ((int)godData.Attack > lastAtk)
			{
				abilityKey = "attackPower";
				oldValue = lastAtk;
				newValue = (int)godData.Attack;
			}
			else if ((int)godData.FullHP > lastHP)
			{
				abilityKey = "hp";
				oldValue = lastHP;
				newValue = (int)godData.FullHP;
			}
			else if ((int)godData.RecoveryHP > lastRHP)
			{
				abilityKey = "recoverHp";
				oldValue = lastRHP;
				newValue = (int)godData.RecoveryHP;
			}

			PopupAlert.ShowAlertMessage(Localization.Get(abilityKey) + "+" + (newValue - oldValue), 2f, "08FC1C", 10002);

			// Refreshes the panel for the node that the easyMode import selected.
			setupDataByPoint(currentPoint);

			Utility.hideHalfLoadingIndicator();
		}
	}

	void enterBattle(GameEngine_Battle.BattleObject battleObject)
	{
		if (canEnterBattle == false)
		{
			SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
			return;
		}

		var needAP = battleObject.Meta.ApCost;
		// Inside the callback, APAmount is checked again before preparing the battle. The args tag
		// the battle with the god id as a god level-up before friend selection opens.
		gameObject.AddMissingComponent<CheckAPBeforeBattle>().CheckAP(needAP, () =>
		{
			//Check if ap is refil by done quest
			if (MainGameController.RunningGame.playerInfo.APAmount >= needAP)
			{
				var args = new Hashtable();
				args.Add("god_id", godData.pet_id);
				args.Add("god_level_up", true);
				GameEngine_Battle.BattleManager.PrepareBattle(battleObject, args);
				FriendSelectionPage.PushPage(battleObject);
			}
		});
	}
}
