/*
 * Fills a popup with the rewards of one or more summon draws. Several rewards become a grid of
 * instantiated icons. A single reward goes into one large icon, which gets a level-up animation
 * when it is a creature or deity. The button and top bars move to a tall or normal position to
 * match the mode. If setup runs while the popup is inactive, the animation waits for OnEnable, and
 * closing raises OnPageClose after the base close and a tutorial check.
 */
using Enhance;
using GameDataEditor;
using SimpleJSON;
using UnityEngine;
public class SummonResultPopup : PopupPageContainer
{
	public delegate void OnPageCloseDelegate();

	/// <summary>
	/// The NORMAL pair places the bars for a single reward; the LARGE pair places them for the
	/// grid.
	/// </summary>
	private const float NORMAL_SIZE_BTM_POSITION = -165f;

	private const float NORMAL_SIZE_TOP_POSITION = 206f;

	private const float LARGE_SIZE_BTM_POSITION = -300f;

	private const float LARGE_SIZE_TOP_POSITION = 340f;

	public SummonResultPopup.OnPageCloseDelegate OnPageClose;

	[SerializeField]
	private SummonResultIcon m_ResultIcon;

	[SerializeField]
	private GameObject m_RewardIconPref;

	[SerializeField]
	private UIGrid m_Grid;

	[SerializeField]
	private GameObject m_BtnBar;

	[SerializeField]
	private GameObject m_TopBar;

	[SerializeField]
	private UILabel m_LabConfirm;

	[SerializeField]
	private GameObject _summonResultPrefab;

	/// <summary>
	/// Set when a creature reward arrives while the popup is inactive, because Unity cannot start a
	/// coroutine on an inactive object; OnEnable consumes it once.
	/// </summary>
	private bool _playAni;

	private void playAnimation()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.func_guild_buildingLevelUp);
		base.StartCoroutine(AnimationManager.PlayLevelUpAnimation(this.m_ResultIcon.transform, 0.6f, Vector3.zero, 2000));
	}

	protected void Start()
	{
		base.Start();
	}

	public override void OnClose()
	{
		base.OnClose();
		// During the TeamEdit tutorial step, the bottom-bar finger is rechecked before listeners
		// are told the page closed.
		if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.TeamEdit)
		{
			MainSceneController.CheckTutorialFingerBottomBar();
		}
		if (this.OnPageClose != null)
		{
			this.OnPageClose();
		}
	}

	protected void OnEnable()
	{
		if (this._playAni)
		{
			this._playAni = false;
			this.playAnimation();
		}
	}

	public void SetupSummonResult(JSONNode node, string Title = "")
	{
		this.m_LabConfirm.text = Localization.Get("confirm");
		if (node != null && node["rewards"] != null)
		{
			JSONArray asArray = node["rewards"].AsArray;
			if (asArray.Count > 1)
			{
				this.TitleLabel.text = Localization.Get("multiDraw");
				this.m_BtnBar.transform.localPosition = new Vector3(0f, -300f);
				this.m_TopBar.transform.localPosition = new Vector3(0f, 340f);
				this.m_ResultIcon.gameObject.SetActive(false);
				foreach (JSONNode node2 in asArray)
				{
					GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.m_RewardIconPref);
					gameObject.GetComponent<RewardIconController>().SetupRewardData(new RewardData(node2));
					// Assigning parent this way keeps the world scale, so localScale is reset to
					// one to fit the grid.
					gameObject.transform.parent = this.m_Grid.transform;
					gameObject.transform.localScale = Vector3.one;
				}
				this.m_Grid.Reposition();
			}
			else
			{
				// A non-empty Title replaces the default single-draw caption.
				this.TitleLabel.text = ((!(Title == string.Empty)) ? Title : Localization.Get("singleDraw"));
				this.m_BtnBar.transform.localPosition = new Vector3(0f, -165f);
				this.m_TopBar.transform.localPosition = new Vector3(0f, 206f);
				this.m_ResultIcon.gameObject.SetActive(true);
				RewardData rewardData = new RewardData(asArray[0]);
				this.m_ResultIcon.SetResultData(rewardData);
				// Only creature and deity rewards animate; other reward types just show the icon.
				if (rewardData.RewardType == RewardType.Pet || rewardData.RewardType == RewardType.GodPet)
				{
					if (base.isActiveAndEnabled)
					{
						this.playAnimation();
					}
					else
					{
						this._playAni = true;
					}
				}
			}
		}
	}

	private void PlayEffect()
	{
	}
}
