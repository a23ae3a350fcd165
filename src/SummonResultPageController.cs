/*
 * Plays the summoning animation, then shows the result: a detail page for one creature or deity,
 * or a list page for several results. SetResultDetail and SetMultiResultDetail both reset the
 * scene and call playerTaped, which reaches changePet. changePet starts the Spine clip (or skips
 * it) and fades the black cover. When the clip ends, ShowSummonResult does one of two things: it
 * pushes the multi-result page and destroys this object, or it pushes a detail page whose skip
 * callback later pops to root, raises OnFinished and destroys this object. The flags canClick,
 * canStart and _skipAni carry state between these steps.
 */
using Enhance;
using GameDataEditor;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

public class SummonResultPageController : MonoBehaviour
{
	public delegate void OnSummonFinished();

	private const int SAFE_BORDER_SPACE = 12;

	public SummonResultPageController.OnSummonFinished OnFinished;

	[SerializeField]
	private SkeletonAnimation _anim_summon;

	[SerializeField]
	private Animator _wordAnimation_s;

	public UIPanel resultPanel;

	public UI2DSprite topSprite;

	public UI2DSprite result_white_sprite;

	public UI2DSprite result_black_sprite;

	public UI2DSprite petSprite;

	public UITexture petTexture;

	public GameEngine_Pet.PetSerializedData_v2 petData;

	public GameEngine_Pet.GodSerializedData godData;

	public GameObject BlingParticle;

	public bool IsPetGod;

	private GameObject wordObj;

	/// <summary>
	/// Set by resetResultScene only when animating, but resetUI and startAnaimtion clear it right
	/// after, so playerTaped normally takes the changePet branch.
	/// </summary>
	private bool canStart;

	private bool canClick;

	private bool didEnd;

	/// <summary>
	/// Set only in onDetailClicked and never cleared here, so once a detail page has been passed,
	/// later flows on this instance skip the Spine clip and the cover fades.
	/// </summary>
	private bool _skipAni;

	private string _petID;

	private int _fragments;

	/// <summary>
	/// Passed as is to the multi-result page; shiftResultData consumes it from the front and
	/// endEvolutionResult empties it.
	/// </summary>
	private List<SummonPetData> _resultDataList;

	private bool _multiResult;

	private int _machineID;

	private PetDetailPage_v2 petDetailUI;

	private GodDetailPage_v2 godDetailUI;

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void resetUI()
	{
		this.reset();
		this.resetResultScene();
		this.canClick = true;
		// Forced false after resetResultScene may have set it true, so the following playerTaped
		// goes to changePet rather than openBlack.
		this.canStart = false;
	}

	public void SetResultDetail(string PetID, bool IsGod, int fragments)
	{
		this.resetUI();
		this._multiResult = false;
		this.IsPetGod = IsGod;
		this._petID = PetID;
		this._fragments = fragments;
		this.playerTaped();
	}

	public void SetMultiResultDetail(int MachineID, List<SummonPetData> ResultList)
	{
		this._multiResult = true;
		this._machineID = MachineID;
		this._resultDataList = ResultList;
		this.PlaySummoningFlow();
	}

	private void playSummonAnaimation(bool skipAni = false)
	{
		NavBar instance = NavBar.Instance;
		instance.navTopBar.Visible(false, false);
		instance.navTitleBar.Visible(false, false);
		instance.navBottomBar.Visible(false, false);
		instance.navBackButton.Visible(false, false);
		instance.navChatButton.Visible(false, false);
		if (skipAni)
		{
			// Makes the result panel visible again, since resetResultScene left it at alpha 0.
			this.resultPanel.alpha = 1f;
			this.reset();
			this.ShowSummonResult();
		}
		else
		{
			this._anim_summon.gameObject.SetActive(true);
			this._anim_summon.state.SetAnimation(0, "animation", false);
			// The result appears only after Spine reports the non-looping track has ended; a new
			// handler is added on every call.
			this._anim_summon.state.End += delegate(Spine.TrackEntry entry)
			{
				this.resultPanel.alpha = 1f;
				this.reset();
				this.ShowSummonResult();
			};
		}
	}

	private void endEvolutionResult()
	{
		Utility.Trace("End evolution result", new object[0]);
		if (this._resultDataList != null)
		{
			this._resultDataList.Clear();
		}
		this._resultDataList = null;
		MainGameController.RunningGame.pageManager.PopAllToRoot();
		// Raised after the page stack is popped to root and before this object is destroyed.
		if (this.OnFinished != null)
		{
			this.OnFinished();
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void reset()
	{
		// Returns the Spine object to the origin, hides it and clears its track so the next run
		// starts from the first frame.
		this._anim_summon.transform.localPosition = new Vector3(0f, 0f, 0f);
		this._anim_summon.gameObject.SetActive(false);
		this._anim_summon.ClearState();
	}

	private void resetResultScene()
	{
		// When animating, the panel is hidden and both covers start opaque; openBlack fades the
		// black one and showPetDetail fades the white one.
		if (!this._skipAni)
		{
			this.resultPanel.alpha = 0f;
			this.result_white_sprite.alpha = 1f;
			this.result_black_sprite.alpha = 1f;
			this.canStart = true;
		}
		if (this.wordObj != null)
		{
			UnityEngine.Object.Destroy(this.wordObj);
			this.wordObj = null;
		}
	}

	public void startAnaimtion()
	{
		// Clicks stay blocked from here; only resetUI sets canClick true again.
		this.canClick = false;
		MainSceneController.ActivateMainScene(false);
		this.playSummonAnaimation(this._skipAni);
		this.canStart = false;
	}

	public void playerTaped()
	{
		if (!this.canClick)
		{
			Utility.Trace("Can't Click", new object[0]);
			return;
		}
		if (this.didEnd)
		{
			// In guide mode the guide mask is shown only when the player has a summon record and
			// the finished battle count equals the summon guide count.
			if (Config.isGuideMode)
			{
				bool flag = MainGameController.RunningGame.playerInfo.hasSummonRecord();
				if (flag && Config.FinishedBattleCount == Config.SummonGuideOnBattleCount)
				{
					GameObject guideMask = MainSceneController.Instance._GuideMask;
					if (guideMask)
					{
						guideMask.SetActive(true);
					}
				}
			}
		}
		else if (this.canStart)
		{
			this.openBlack();
		}
		else
		{
			// Reached after resetUI, because canStart is false at that point.
			this.reset();
			this.resetResultScene();
			this.changePet(this._petID);
		}
	}

	private void openBlack()
	{
		if (!this._skipAni)
		{
			this.result_black_sprite.alpha = 1f;
			// Fades the black cover to transparent over 0.8 seconds while the summon clip plays.
			TweenAlpha.Begin(this.result_black_sprite.gameObject, 0.8f, 0f);
		}
		else
		{
			this.result_black_sprite.alpha = 0f;
		}
	}

	public void importPetGodSprite(Sprite godSprite)
	{
		this.petSprite.sprite2D = godSprite;
		// Scales the sprite to 64% of its texture; a 500×800 texture gives 320×512, and y becomes
		// -180 - 512×0.16 = -261.92.
		this.petSprite.SetDimensions((int)((double)godSprite.textureRect.width * 0.64), (int)((double)godSprite.textureRect.height * 0.64));
		Vector3 localPosition = this.petSprite.transform.localPosition;
		localPosition.x = 0f;
		localPosition.y = -180f - (float)this.petSprite.height * 0.16f;
		this.petSprite.transform.localPosition = localPosition;
		this.startAnaimtion();
		this.openBlack();
	}

	public void changePet(string petID)
	{
		this.startAnaimtion();
		this.openBlack();
	}

	private void PlaySummoningFlow()
	{
		this.resetUI();
		this.playerTaped();
	}

	private SummonPetData shiftResultData()
	{
		// Returns and removes the first element, or null when the list is null or empty.
		SummonPetData result = null;
		if (this._resultDataList != null && this._resultDataList.Count > 0)
		{
			result = this._resultDataList[0];
			this._resultDataList.Remove(result);
		}
		return result;
	}

	private void ShowSummonResult()
	{
		Resources.UnloadUnusedAssets();
		if (this._multiResult)
		{
			SummonMultiResultPage component = MainSceneController.Instance.GetMultiSummonPage().GetComponent<SummonMultiResultPage>();
			// If the component is missing, no page is pushed and this object is not destroyed.
			if (component != null)
			{
				component.SetMultiResult(this._machineID, this._resultDataList);
				MainSceneController.ActivateMainScene(true);
				MainGameController.RunningGame.pageManager.PushNewNavPageLayer(component, null, true);
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
		else
		{
			this.showPetDetail();
		}
	}

	private void showPetDetail()
	{
		if (!this.IsPetGod)
		{
			// An ID absent from the server table, or one without serialized data, pushes no page.
			if (ServerSettingManager.Instance.dict_AllPetBaseInfo.ContainsKey(this._petID))
			{
				GameEngine_Pet.PetSerializedData_v2 serialPetData = ServerSettingManager.Instance.dict_AllPetBaseInfo[this._petID].SerialPetData;
				if (serialPetData != null)
				{
					MainSceneController.ActivateMainScene(true);
					GameObject petDetail = MainSceneController.Instance.GetPetDetail(false);
					PetDetailPage_v2 detailPage = petDetail.GetComponent<PetDetailPage_v2>();
					detailPage.StartupUIMode = NavBar.NavBarMode._6FullScreen;
					detailPage.changeMode(PetDetailPage_v2.DisplayMode.Summoning, false);
					detailPage.onSkipToNext = new PetDetailPage_v2.SkipToNextPetDetail(this.onDetailClicked);
					detailPage.ImportSummonPetData(serialPetData, this._fragments, false);
					MainGameController.RunningGame.pageManager.PushNewNavPageWithBuffer(detailPage, null);
					if (!this._skipAni)
					{
						// Fades the white cover out over 0.4 seconds after a 0.1 second delay,
						// uncovering the pushed detail page.
						TweenAlpha.Begin(this.result_white_sprite.gameObject, 0.4f, 0f).delay = 0.1f;
					}
				}
			}
		}
		else if (ServerSettingManager.Instance.dict_AllGodBaseInfo.ContainsKey(this._petID))
		{
			GameEngine_Pet.GodSerializedData serialGodData = ServerSettingManager.Instance.dict_AllGodBaseInfo[this._petID].SerialGodData;
			if (serialGodData != null)
			{
				MainSceneController.ActivateMainScene(true);
				GameObject godDetail = MainSceneController.Instance.GetGodDetail();
				this.godDetailUI = godDetail.GetComponent<GodDetailPage_v2>();
				this.godDetailUI.StartupUIMode = NavBar.NavBarMode._6FullScreen;
				this.godDetailUI.onSkipToNext = new GodDetailPage_v2.SkipToNextGodDetail(this.onDetailClicked);
				this.godDetailUI.ImportSummonGodData(serialGodData, this._fragments);
				MainGameController.RunningGame.pageManager.PushNewNavPageWithBuffer(this.godDetailUI, null);
				if (!this._skipAni)
				{
					TweenAlpha.Begin(this.result_white_sprite.gameObject, 0.4f, 0f).delay = 0.1f;
				}
			}
		}
	}

	private void onDetailClicked()
	{
		// For a single result this ends the whole flow; for several results it only sets the skip
		// flag.
		this._skipAni = true;
		if (!this._multiResult)
		{
			this.endEvolutionResult();
		}
	}
}
