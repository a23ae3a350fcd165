/*
 * Wraps a pet icon slot that shows a given pet, or stays hidden when there is none, and forwards
 * clicks to a callback supplied through Setup.
 */
using UnityEngine;
using GameEngine_Pet;
using System;

public class PVPTowerSelectPetIcon : MonoBehaviour {

	public PetIconController_v2 petIconPrefab;
	private PetIconController_v2 petIcon;

	private Action OnIconClicked;

	void Awake()
	{
		// Without a prefab no icon is created, and Setup then has no petIcon to show or hide.
		if(petIconPrefab!= null)
		{
			petIcon = Instantiate(petIconPrefab, this.transform);
			petIcon.transform.localPosition = Vector3.one;
			petIcon.setDepth(2);
			petIcon.gameObject.SetActive(false);
							// The handler reads the callback at click time, so clicks before Setup
							// are ignored and a later Setup replaces the target.
							petIcon._iconClicked = (icon) => {
						if (OnIconClicked != null)	OnIconClicked();
				};
		}
	}

	public void Setup(PetSerializedData_v2 pet, Action onPetIconClicked)
	{
		OnIconClicked = onPetIconClicked;

		if (pet != null)
		{
			petIcon.gameObject.SetActive(true);
			petIcon.setupIcon(pet, PetIconController_v2.Mode.BattleResult, false, true, false);
		}
		else
		{
			petIcon.gameObject.SetActive(false);
		}
	}

}
