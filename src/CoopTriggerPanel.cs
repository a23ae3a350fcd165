/*
 * Shows the cooperative boss encounter. ImportEventTriggerData fills the battle cell and builds
 * the boss pet hidden, while Start runs a timed intro: the trigger effect at 0.25 s, the light
 * burst and boss reveal at 1 s, and the end at 2 s. On the first guided co-op, the end of the
 * intro hides the give-up button and shows two chained tips followed by a tap hint. Clicking the
 * cell opens friend selection; giving up returns to the main scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameEngine_Pet;
using SimpleJSON;

public class CoopTriggerPanel : MonoBehaviour
{
	public CooperationBattleCell BattleCell;

	public Pet.OnFinished OnPetAnimFinished;

	public UIButton GiveUpBtn;

	public Pet Pet;

	[SerializeField]
	protected GameObject _tapFinger;

	[SerializeField]
	protected GameObject _triggerEffect;
	[SerializeField]
	protected GameObject _cellBoard;
	[SerializeField]
	protected GameObject _lightBurst;
	void Start () {
		this.StartCoroutine(this.startAnimation());
	}

	void Update () {
	}

	private IEnumerator startAnimation() {
		yield return new WaitForSeconds(0.25f);
		this._triggerEffect.gameObject.SetActive(true);

		yield return new WaitForSeconds(0.75f);
		this._lightBurst.SetActive(true);

		// The pet arrives through an asynchronous callback; if it has not been assigned by now,
		// the reveal is skipped and the pet stays hidden.
		if (this.Pet != null) {
			this.Pet.gameObject.SetActive(true);
			this.Pet.IdlePlay();
		}

		yield return new WaitForSeconds(1);

		this.onAnimationEnd();
	}

	private void onAnimationEnd() {
		if (Config.isGuideMode && !Config.NormalCoopIntroduced) {
			this.GiveUpBtn.gameObject.SetActive(false);
			GuideDialog.ShowGuideText(Localization.Get("guide_tips_140"), GuideDialogPosition.Bottom, () => {
				// The second tip opens only after the first one closes, and the tap hint appears
				// only after the second.
				GuideDialog.ShowGuideText(Localization.Get("guide_tips_141"), GuideDialogPosition.Bottom, () => {
					GuideDialog.DismissGuideText();
					this._tapFinger.SetActive(true);
				});
			});
		}
	}

	public void ImportEventTriggerData(JSONNode dataNode) {
		CooperationBattleInfo battleData = new CooperationBattleInfo(dataNode);
		// Boss HP is read from the boss sub-object, and the source name is always the local
		// player's.
		battleData.BossCurrentHP = dataNode["boss"]["current_hp"].AsLong;
		battleData.TotalHP = dataNode["boss"]["full_hp"].AsLong;
		battleData.SourceUserName = MainGameController.RunningGame.playerInfo.PlayerName;
		this.BattleCell.importBattleData(battleData);
		this.BattleCell.battleClicked = this.OnBattleStart;

		var petData = new PetSerializedData_v2(dataNode["boss"]);

		petData.IsBoss = true;

		AssetsManager.CreatePetPanelObject(petData, this.gameObject,
		delegate(PetPanel value){
			value.setIsPlayer(false);

			var panel = value;

			var petObj = panel._petObject.GetComponent<Pet>();
			petObj.PetData = petData;
			petObj.setIsEnemy(true);
			petObj.Finish = this.OnPetAnimFinished;
			var oldScale = panel._petObject.transform.localScale;
			// Enlarges the boss by 1.4 on every axis, so a scale of (1, 1, 1) becomes (1.4, 1.4,
			// 1.4).
			panel._petObject.transform.localScale = new Vector3(oldScale.x * 1.4f, oldScale.y * 1.4f, oldScale.z * 1.4f);

			this.Pet = petObj;
			this.Pet.gameObject.SetActive(false);
		});
	}

	public void OnBattleGiveUp() {
		if (MainGameController.RunningGame.playerInfo.selectedTeamateData != null) {
			MainGameController.RunningGame.playerInfo.selectedTeamateData = null;
		}
		
		MainGameController.initMainGameScene(true);
		MainGameController.NextMenuScene();
	}

	public void OnBattleStart(CooperationBattleInfo data) {
		// The navigation controller is placed under the same parent as this panel, with unit scale
		// and zero offset.
		var g = Instantiate(Resources.Load("Prefabs/Pages UI/Navigation/NavPageController")) as GameObject;
		g.transform.parent = this.gameObject.transform.parent;
		g.transform.localScale = Vector3.one;
		g.transform.localPosition = Vector3.zero;

		g.GetComponent<PagesManager>().RootContentLayer = FriendSelectionPage.PushPage();
		if (_tapFinger != null) {
			_tapFinger.SetActive(false);
		}
	}
}
