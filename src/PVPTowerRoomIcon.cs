/*
 * Shows one tower room on the map: the first pet of that room's enemy team, its floor number, and
 * a locked, completed or bobbing state relative to PVPTowerManager's currentLevel. PVPTowerPage
 * sets index before it calls SetupIcon. Clicking a cleared room shows a notice, and clicking any
 * other room opens the enemy detail popup for that battle.
 */
using UnityEngine;

public class PVPTowerRoomIcon : MonoBehaviour {

	public PetIconController_v2 petIconPrefab;

	public UILabel levelLabel;
	public UISprite locker;
	public UISprite completed;

	public int index;

	PetIconController_v2 icon;
	public GameObject TweenTarget;

	/// <summary>
	/// Each call instantiates a new pet icon under TweenTarget and, for the current room, adds
	/// another TweenPosition.
	/// </summary>
	public void SetupIcon()
	{
		icon = Instantiate(petIconPrefab,TweenTarget.transform);
		icon.transform.localPosition = new Vector3(0f,6f);

		icon.setupIcon(PVPTowerManager.instance.battleList[index].team.PetList.First(), PetIconController_v2.Mode.Normal, false, false, false);
		icon.DisplayMode = PetIconController_v2.Mode.Selection;

		icon.promptRoot.Disable();

		icon._iconClicked = OnIconClicked;
		icon.longPressed = OnIconLongPress;

		// Floors are shown starting from 1, so index 0 reads 1.
		levelLabel.text = (index + 1) + "";

		locker.gameObject.SetActive(false);
		completed.gameObject.SetActive(false);
		
		if(index > PVPTowerManager.instance.currentLevel)
		{
			locker.gameObject.SetActive(true);
		}
		
		if(index < PVPTowerManager.instance.currentLevel)
		{
			completed.gameObject.SetActive(true);
		}

		// The current room bobs 10 units up from its present position and back.
		if(index == PVPTowerManager.instance.currentLevel)
		{
			TweenPosition tp = (TweenTarget.AddComponent<TweenPosition>());
			tp.to = TweenTarget.transform.localPosition + Vector3.up * 10f;
			tp.from = TweenTarget.transform.localPosition;
			tp.style = UITweener.Style.PingPong;
			tp.PlayForward();
		}
	}

	public void OnIconLongPress(PetIconController_v2 icon)
	{
		Debug.Log("on long press");
	}

	public void OnIconClicked(PetIconController_v2 icon)
	{
		// Only rooms below currentLevel count as cleared; the current room and locked rooms both
		// open the detail popup.
		if(PVPTowerManager.instance.currentLevel > index)
		{
			PopupAlert.ShowAlertMessage(Localization.Get("PVPTower_LevelCompleted"), 2f, "FF2B00FF", 10002, false);
		}
		else
		{
			PVPTowerEnemyDetailPopup pop = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/PageControllers/PVPTowerUI/PVPTowerEnemyDetailPopup") as GameObject, false).GetComponent<PVPTowerEnemyDetailPopup>();
			if(pop != null)
			{
				pop.Setup(PVPTowerManager.instance.battleList[index]);
			}
		}
	}
}
