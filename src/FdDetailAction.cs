/*
 * Shows one action button: its action type picks the button's normal sprite, and a click plays a
 * button sound, then passes this component to the OnClicked listener so one shared handler can
 * tell which action fired.
 */
using UnityEngine;

public class FdDetailAction : MonoBehaviour {

	public enum FdActionType {
		Normal,
		Desctruction,
		Request,
		GuildRequest,
		GuildReject,
		Close = 5
	}

	public delegate void OnClickedDelegate(FdDetailAction sender);
	public OnClickedDelegate OnClicked;

	public UIButton Button;
	public UILabel TextLabel;

	private FdActionType _actionType;
	public FdActionType ActionType {
		get {
			return _actionType;
		}
		set {
			// The field starts as Normal, so assigning Normal first changes no sprite and the
			// button keeps its scene sprite.
			if (_actionType != value) {
				_actionType = value;
				switch (_actionType) {
				case FdActionType.Normal :
					Button.normalSprite = "Common Button_2";
					break;
				case FdActionType.Desctruction :
					Button.normalSprite = "Common Button_2";
					break;
				case FdActionType.Request :
					Button.normalSprite = "Common Button_2";
					break;
				case FdActionType.GuildRequest :
					Button.normalSprite = "Common Button_Circle1";
					break;
				case FdActionType.GuildReject :
					Button.normalSprite = "Common Button_Circle2";
					break;
				case FdActionType.Close :
					Button.normalSprite = "Common Button_4";
					break;
				}
			}
		}
	}

	public void OnButtonClicked() {
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);

		if (OnClicked != null)
			OnClicked.Invoke(this);
	}
}
