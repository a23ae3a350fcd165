/*
 * Shows one god as a banner whose look depends on a display mode. importBossData stores the god's
 * data and the tower-team flag, then setupMode resets the shared parts and switches the
 * containers, labels and colours for the chosen mode. The stored data and last mode are reused by
 * Reimport, CheckPrompt and the button handlers that open other pages through MainPageController.
 * Taps and long presses are passed to the assigned delegates, except for another player's god on
 * the coop page.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossBannerController : MonoBehaviour
{
	public enum DisplayMode
	{
		TeamArrange_Add,
		TeamArrange_Locked,
		TeamArrange_ShowInfo,
		Summoned,
		NonSummoned,
		Coop,
		Remove,
		SpiritExchange,
		DeathMatch
	}

	/// <summary>
	/// Both delegate types receive the banner itself, so one handler can serve many banners and
	/// read BossData from the sender.
	/// </summary>
	public delegate void ClickedDelegate(BossBannerController petIcon);

	public delegate void LongPressDelegate(BossBannerController petIcon);

	public ClickedDelegate iconClicked;

	public LongPressDelegate longPressed;

	[SerializeField]
	protected UILabel lb_name;

	[SerializeField]
	protected UILabel lb_starSoul;

	[SerializeField]
	protected UILabel lb_level;

	[SerializeField]
	protected UILabel lb_levelMax;

	[SerializeField]
	protected UILabel lb_DeathMatchTeam;

	[SerializeField]
	protected UITexture godBanner;

	[SerializeField]
	protected UISprite property;

	[SerializeField]
	protected UISprite canSommon;

	[SerializeField]
	protected UISprite levelIcon;

	[SerializeField]
	protected UISprite btn_detail;

	[SerializeField]
	protected List<UISprite> starList;

	[SerializeField]
	protected List<UISprite> qualityList;

	[SerializeField]
	protected UIProgressBar starSoulProgressBar;

	[SerializeField]
	protected UIWidget nonSummonContainer;

	[SerializeField]
	protected UIWidget lockContainer;

	[SerializeField]
	protected UIWidget infoContainer;

	[SerializeField]
	protected UIWidget addContainer;

	[SerializeField]
	protected UIWidget removeContainer;

	[SerializeField]
	protected UIWidget spiritExchangeContainer;

	public UISprite raritySprite;

	public UISprite addIcon;

	public ImageFromFile godLoader;

	public ImageFromFile skillIcon;

	public UISprite magnifier;

	/// <summary>
	/// Set only by importBossData and read by setupMode, CheckPrompt and the page-opening buttons,
	/// so importBossData must run before any of them.
	/// </summary>
	protected CompanionSetting bossData;

	/// <summary>
	/// Written at the end of setupMode; Reimport replays this value.
	/// </summary>
	public DisplayMode displayMode;

	public GameObject exploringUI;

	public TeamPropertyIcon propertyIcon1;

	public UILabel spiritAmountLabel;

	public UILabel spiritPriceLabel;

	public PVPTowerActionBar pvpTowerActionBar;

	public GameObject pvpTowerBlockObj;

	public bool isDeathMatchTeamGod;

	[SerializeField]
	private PromptRoot promptRoot;

	/// <summary>
	/// When inCoopPage is true, taps and long presses are ignored unless coopIsMyGod is also true.
	/// </summary>
	public bool inCoopPage;

	public bool coopIsMyGod;

	public bool blockShowDetail;

	public bool isPVPTowerTeam;

	public CompanionSetting BossData
	{
		get
		{
			return bossData;
		}
	}

	/// <summary>
	/// Points the prompt root at this god's id with no prompt type, then asks it to check; without
	/// a promptRoot it does nothing, but with one it needs bossData already imported because it
	/// reads bossData.id.
	/// </summary>
	public void CheckPrompt(bool isForceUpdate = false)
	{
		if (promptRoot != null)
		{
			promptRoot.setupProperty(bossData.id, PromptInspector.PromptType.None);
			promptRoot.checkPrompt(isForceUpdate);
		}
	}

	/// <summary>
	/// The data and tower flag are stored before setupMode because setupMode reads both; in Remove
	/// mode the name label is hidden, so the name is not written.
	/// </summary>
	public void importBossData(CompanionSetting bossData, DisplayMode mode = DisplayMode.NonSummoned, bool isPVPTowerTeam = false)
	{
		this.bossData = bossData;
		this.isPVPTowerTeam = isPVPTowerTeam;
		setupMode(mode);
		if (mode == DisplayMode.Remove)
		{
			return;
		}
		lb_name.text = bossData.name;
	}

	public void OnTrainButtonClick()
	{
		MainPageController.instance.OpenCompanionTrain(BossData);
	}

	public void OnGivingButtonClick()
	{
		MainPageController.instance.OpenGiveGiftPage(BossData);
	}

	public void OnSkillButtonClick()
	{
		MainPageController.instance.OpenCompanionSkillPage(BossData);
	}

	public void OnVideoButtonClick()
	{
		MainPageController.instance.SwitchEpisodeGalleryViewPage(bossData);
	}

	/// <summary>
	/// Rebuilds the view with the stored data, the last applied mode and the stored tower flag.
	/// </summary>
	public void Reimport()
	{
		importBossData(bossData, displayMode, isPVPTowerTeam);
	}

	/// <summary>
	/// Releases the images held by both loaders, skipping either one that is not assigned.
	/// </summary>
	public void Unload()
	{
		if (godLoader != null)
		{
			godLoader.Unload();
		}
		if (skillIcon != null)
		{
			skillIcon.Unload();
		}
	}

	protected void setupMode(DisplayMode mode)
	{
		// Shared parts are reset first, so a banner reused in a new mode does not keep the prompt
		// root state, tower bar, block layer, death match label or property icon from its previous
		// mode.
		if (promptRoot != null)
		{
			promptRoot.gameObject.SetActive(mode != DisplayMode.Remove && !(mode == DisplayMode.SpiritExchange));
		}
		if (pvpTowerActionBar != null)
		{
			pvpTowerActionBar.gameObject.SetActive(false);
		}
		if (pvpTowerBlockObj != null)
		{
			pvpTowerBlockObj.SetActive(false);
		}
		isDeathMatchTeamGod = false;
		if (lb_DeathMatchTeam != null)
		{
			lb_DeathMatchTeam.gameObject.SetActive(false);
		}
		// The tower bar and block layer are made from prefabs the first time, parented to this
		// banner and reused later; the bar shows this god's action points against the shared pet
		// maximum, and the block layer covers the banner when the tower manager says the god
		// cannot join the team.
		if (isPVPTowerTeam && mode != DisplayMode.Remove)
		{
			if (pvpTowerActionBar == null)
			{
				GameObject gameObject = Object.Instantiate(Resources.Load("Prefabs/PVPTower/PVPTowerActionBar"), base.transform) as GameObject;
				pvpTowerActionBar = gameObject.GetComponent<PVPTowerActionBar>();
				pvpTowerActionBar.transform.localPosition = new Vector3(-233f, 12f, 0f);
			}
			else
			{
				pvpTowerActionBar.gameObject.SetActive(true);
			}
			int targetGodActionPoint = PVPTowerManager.instance.GetTargetGodActionPoint(bossData.id);
			pvpTowerActionBar.Setup(targetGodActionPoint, PVPTowerManager.instance.petMaxActionPoint);
			if (pvpTowerBlockObj == null)
			{
				pvpTowerBlockObj = Object.Instantiate(Resources.Load("Prefabs/PVPTower/PVPTowerGodBlockLayer"), base.transform) as GameObject;
			}
			pvpTowerBlockObj.transform.localPosition = new Vector3(0f, -50f, 0f);
			pvpTowerBlockObj.SetActive(!PVPTowerManager.instance.GodCanJoinTeam(bossData.id));
		}
		if (propertyIcon1 != null)
		{
			propertyIcon1.gameObject.SetActive(false);
		}
		// Each case sets the four main containers and the name label explicitly, so modes can
		// follow each other in any order; levelIcon and the banner colour are set only by some
		// cases and otherwise keep their previous state.
		switch (mode)
		{
		case DisplayMode.TeamArrange_Add:
			nonSummonContainer.gameObject.SetActive(false);
			infoContainer.gameObject.SetActive(false);
			lockContainer.gameObject.SetActive(false);
			if (exploringUI != null)
			{
				exploringUI.gameObject.SetActive(false);
			}
			addContainer.gameObject.SetActive(true);
			lb_name.gameObject.SetActive(false);
			if (removeContainer != null)
			{
				removeContainer.gameObject.SetActive(false);
			}
			break;
		case DisplayMode.TeamArrange_Locked:
			nonSummonContainer.gameObject.SetActive(false);
			infoContainer.gameObject.SetActive(false);
			lockContainer.gameObject.SetActive(true);
			addContainer.gameObject.SetActive(false);
			if (exploringUI != null)
			{
				exploringUI.gameObject.SetActive(false);
			}
			lb_name.gameObject.SetActive(false);
			if (removeContainer != null)
			{
				removeContainer.gameObject.SetActive(false);
			}
			break;
		case DisplayMode.TeamArrange_ShowInfo:
			nonSummonContainer.gameObject.SetActive(false);
			infoContainer.gameObject.SetActive(true);
			lockContainer.gameObject.SetActive(false);
			addContainer.gameObject.SetActive(false);
			if (exploringUI != null)
			{
				exploringUI.gameObject.SetActive(false);
			}
			lb_name.gameObject.SetActive(false);
			levelIcon.gameObject.SetActive(true);
			godBanner.color = Color.white;
			if (removeContainer != null)
			{
				removeContainer.gameObject.SetActive(false);
			}
			break;
		case DisplayMode.Summoned:
		case DisplayMode.DeathMatch:
			nonSummonContainer.gameObject.SetActive(false);
			infoContainer.gameObject.SetActive(true);
			lockContainer.gameObject.SetActive(false);
			addContainer.gameObject.SetActive(false);
			// The exploring marker shows only when this god's id is in the god list of battle team
			// index 7; the Count > 7 check keeps that index in range, and a missing team or list
			// leaves the marker hidden.
			if (exploringUI != null)
			{
				bool active = false;
				PlayerBattleTeam playerBattleTeam = null;
				if (MainGameController.RunningGame.playerInfo.battleTeams.Count > 7)
				{
					playerBattleTeam = MainGameController.RunningGame.playerInfo.battleTeams[7];
				}
				if (playerBattleTeam != null && playerBattleTeam.GodList != null)
				{
					using (List<GameEngine_Pet.GodSerializedData>.Enumerator enumerator = playerBattleTeam.GodList.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							if (enumerator.Current.pet_id == bossData.id)
							{
								active = true;
								break;
							}
						}
					}
				}
				exploringUI.gameObject.SetActive(active);
			}
			lb_name.gameObject.SetActive(true);
			levelIcon.gameObject.SetActive(true);
			// DeathMatch keeps whatever banner colour the previous mode left, while Summoned
			// resets it to white.
			if (mode != DisplayMode.DeathMatch)
			{
				godBanner.color = Color.white;
			}
			if (removeContainer != null)
			{
				removeContainer.gameObject.SetActive(false);
			}
			break;
		case DisplayMode.NonSummoned:
			nonSummonContainer.gameObject.SetActive(false);
			infoContainer.gameObject.SetActive(true);
			lockContainer.gameObject.SetActive(false);
			addContainer.gameObject.SetActive(false);
			if (exploringUI != null)
			{
				exploringUI.gameObject.SetActive(false);
			}
			lb_name.gameObject.SetActive(true);
			levelIcon.gameObject.SetActive(true);
			// Gray marks an unsummoned god; every other case that sets the colour uses white.
			godBanner.color = Color.gray;
			if (removeContainer != null)
			{
				removeContainer.gameObject.SetActive(false);
			}
			break;
		case DisplayMode.Coop:
			nonSummonContainer.gameObject.SetActive(false);
			infoContainer.gameObject.SetActive(true);
			lockContainer.gameObject.SetActive(false);
			addContainer.gameObject.SetActive(false);
			if (exploringUI != null)
			{
				exploringUI.gameObject.SetActive(false);
			}
			lb_name.gameObject.SetActive(true);
			levelIcon.gameObject.SetActive(true);
			godBanner.color = Color.white;
			if (removeContainer != null)
			{
				removeContainer.gameObject.SetActive(false);
			}
			break;
		// Only the remove container is shown; the prompt root and tower parts were already left
		// hidden above for this mode.
		case DisplayMode.Remove:
			nonSummonContainer.gameObject.SetActive(false);
			infoContainer.gameObject.SetActive(false);
			lockContainer.gameObject.SetActive(false);
			addContainer.gameObject.SetActive(false);
			if (exploringUI != null)
			{
				exploringUI.gameObject.SetActive(false);
			}
			lb_name.gameObject.SetActive(false);
			if (removeContainer != null)
			{
				removeContainer.gameObject.SetActive(true);
			}
			break;
		// starSoulProgressBar and spiritExchangeContainer are changed only in this case; other
		// cases leave them as they are.
		case DisplayMode.SpiritExchange:
			nonSummonContainer.gameObject.SetActive(false);
			infoContainer.gameObject.SetActive(true);
			lockContainer.gameObject.SetActive(false);
			addContainer.gameObject.SetActive(false);
			if (exploringUI != null)
			{
				exploringUI.gameObject.SetActive(false);
			}
			lb_name.gameObject.SetActive(true);
			levelIcon.gameObject.SetActive(false);
			if (removeContainer != null)
			{
				removeContainer.gameObject.SetActive(false);
			}
			starSoulProgressBar.gameObject.SetActive(false);
			if (spiritExchangeContainer != null)
			{
				spiritExchangeContainer.gameObject.SetActive(true);
			}
			break;
		}
		displayMode = mode;
	}

	/// <summary>
	/// Taps on another player's god in the coop page are dropped; an exception from the handler is
	/// caught and only its message is logged, so it does not reach the caller.
	/// </summary>
	public void onClicked()
	{
		if (inCoopPage && !coopIsMyGod)
		{
			return;
		}
		try
		{
			if (iconClicked != null)
			{
				iconClicked(this);
			}
		}
		catch (System.Exception ex)
		{
			UnityEngine.Debug.Log(ex.Message);
		}
	}

	/// <summary>
	/// Same coop gating as onClicked, but exceptions from this handler are not caught.
	/// </summary>
	public void onLongPressed()
	{
		if (!inCoopPage || coopIsMyGod)
		{
			if (longPressed != null)
			{
				longPressed(this);
			}
		}
	}

	/// <summary>
	/// Maps property ids 1 to 5 to detail icon sprite names; any other id returns the initial empty
	/// result.
	/// </summary>
	public string selectPetPropertySpriteName(int propertyID)
	{
		string result = "";
		switch (propertyID)
		{
		case 1:
			result = "PetDetail_FireIcon";
			break;
		case 2:
			result = "PetDetail_WaterIcon";
			break;
		case 3:
			result = "PetDetail_WoodIcon";
			break;
		case 4:
			result = "PetDetail_ThunderIcon";
			break;
		case 5:
			result = "PetDetail_DarkIcon";
			break;
		}
		return result;
	}
}
