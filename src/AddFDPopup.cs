/*
 * Shows a friend-request confirmation with the player's name and leader pet icon. Either import
 * fills the popup, stores the confirm callback and adds any cancel callback to the inherited close
 * delegate. Confirming plays a button sound, calls the callback with the stored teammate data and
 * closes the popup.
 */
using UnityEngine;
using GameEngine_Pet;

public class AddFDPopup : PopupPageContainer
{
	public delegate void ConfirmDelegate (TeamateData data);
	[SerializeField]private PetIconController_v2 petIcon;
	[SerializeField]private UILabel message;
	private ConfirmDelegate callBack;
	private OnCloseDelegate cancelCallBack;

    private TeamateData data;
    public void OnConfirm()
	{
		SoundManger.PlaySound (SoundManger.SoundEffectType.btn_nonFooter);
		if (callBack !=  null) {
            callBack(data);			
		}
		OnClose();
	}

	public void importPlayerData(TeamateData data, ConfirmDelegate callBack, OnCloseDelegate cancelCallBack = null )
	{
		this.callBack = callBack;
		// Cancel callbacks are added, not replaced, on each import.
		if(cancelCallBack != null)
		{
			this.onCloseDelegate += cancelCallBack;
		}

        this.data = data;
		TitleLabel.text = Localization.Get ("addFrdRequest");
		message.text = Localization.Format ("battle_addfd", new object[]{data.PlayerName});
		petIcon.setupIcon (data.LeaderPetData, PetIconController_v2.Mode.Normal, false, true);
	}

	public void importPlayerData(string name, string leaderId, ConfirmDelegate callBack, OnCloseDelegate cancelCallBack = null)
	{
		this.callBack = callBack;
		if(cancelCallBack != null)
		{
			this.onCloseDelegate += cancelCallBack;
		}
		TitleLabel.text = Localization.Get ("addFrdRequest");
		message.text = Localization.Format ("battle_addfd", new object[]{name});
		// The icon is built from the leader id with every other value set to 1, so its property,
		// stars, rarity and level are hidden below.
		petIcon.setupIcon(leaderId, 1,1,1,1,1, PetIconController_v2.Mode.Normal,false);
		petIcon.property.gameObject.SetActive (false);
        foreach (var star in petIcon.starList)
        {
            star.transform.gameObject.SetActive(false);
        }
        if (petIcon.rarity != null)
        {
            petIcon.rarity.gameObject.SetActive(false);
        }
        petIcon.lb_level.gameObject.SetActive(false);
    }
}
