/*
 * Sets up one stage marker on the event map. SetData shows the last wave's last enemy as the icon,
 * along with a lock overlay, a one-based stage number and a star count of this battle's completed
 * missions read from the player's meta data. It also picks the marker sprite by difficulty.
 * Clicking the icon opens the stage detail popup unless the stage is locked.
 */
using GameEngine_Battle;
using GameEngine_Pet;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class SubspaceStoryMapIcon : MonoBehaviour
{
	public bool isLock;
	public SubspaceDifficulty difficulty;
	public StageObject stageObj;
	public GameEngine_Battle.BattleObject battleObj;
	private GameObject petIconObj;
	private GameObject missionProgressController;

	public GameObject iconBorder;
	public GameObject lockIcon;
	public UIButton baseIcon;
	public UILabel stageLabel;

	public void Start() {}

	public void SetData(SubspaceDifficulty difficulty, StageObject stageObj, BattleObject battleObj, bool isLock, int stageNum)
	{
		this.difficulty = difficulty;
		this.stageObj = stageObj;
		this.battleObj = battleObj;
		this.isLock = isLock;

		// The pet icon and mission progress objects are created on the first call and reused, so
		// calling SetData again only rebinds them.
		if (petIconObj == null)
		{
			petIconObj = Instantiate(Resources.Load("Prefabs/Common/PetIconPrefab") as GameObject);
		}
		PetIconController_v2 icon = petIconObj.GetComponent<PetIconController_v2>();
		icon.transform.parent = iconBorder.transform;
		icon.transform.Reset();
		icon.transform.localPosition = new Vector3(0.0f, 7.0f, 0.0f);
		icon.setupIcon((CharacterBaseInfo_v2)battleObj.Meta.Waves.Last().Enemies.Last(), PetIconController_v2.Mode.IconOnly);
		icon._iconClicked = OnClickStageIcon;
		iconBorder.SetActive(true);
		lockIcon.SetActive(isLock);
		// stageNum is zero-based, so 0 is shown as 1.
		stageLabel.text = (stageNum + 1).ToString();

		//Missions
		JArray missionProgress = null;
		// Progress is keyed by chapter id and then battle id; if either key is absent,
		// missionProgress stays null and the star count is 0.
		foreach (var chapter in (JObject)MainGameController.RunningGame.playerInfo.MetaNode["event_battle_mission"]) {
			if (chapter.Key == battleObj.ChapterId) {
				foreach (var battle in (JObject)chapter.Value) {
					if (battle.Key == battleObj.BattleId) {
						missionProgress = battle.Value.ToObject<JArray>();
						break;
					}
				}
			}
		}
		int currentProgress = 0;
		// Counts every progress entry whose text equals a mission's serial id; with missions A, B,
		// C and progress [A, C] the count is 2.
		foreach (var mission in battleObj.Meta.Missions) {
			if (missionProgress != null) {
				foreach (var dataID in missionProgress) {
					if (dataID.ToString() == mission.SerialId) {
						currentProgress++;
					}
				}
			}
		}

		if (missionProgressController == null) {
			missionProgressController = GameObject.Instantiate(Resources.Load("Prefabs/PageControllers/MainPage/MissionProgress") as GameObject);
		}
		missionProgressController.transform.parent = this.transform;
		missionProgressController.transform.Reset();
		missionProgressController.transform.localPosition = new Vector3(0.0f, -12.0f, 0.0f);
		missionProgressController.transform.localScale = new Vector3(0.9f, 0.9f, 1.0f);
		missionProgressController.GetComponent<MissionProgressController>().setStar(currentProgress);

		// Any other difficulty leaves the sprite from the previous call or the prefab.
		if (difficulty == SubspaceDifficulty.Normal) {
			baseIcon.normalSprite = "PVPtower_map_point";
		}
		else if (difficulty == SubspaceDifficulty.Hard) {
			baseIcon.normalSprite = "PVPtower_map_point_2";
		}
		else if (difficulty == SubspaceDifficulty.Inferno) {
			baseIcon.normalSprite = "subspace_map_point_3";
		}
		this.gameObject.SetActive(true);
	}

	public void OnClickStageIcon(PetIconController_v2 icon)
	{
		if (isLock) {
			return;
		}
		
		var popup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/StageSelection/" + "StageDetailPopup") as GameObject, false).GetComponent<StageDetailPopup>();
		popup.StageObj = stageObj;
		popup.nowmode = difficulty.ToString();
		popup.Setup(battleObj, null);
	}
}
