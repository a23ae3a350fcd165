/*
 * Fills a result popup with one ability's name, its icon on both sprites, and its old and new
 * values. It then repositions the table so the rows lay out again after the text changes.
 */
using UnityEngine;

public class GodLevelUpResultPopup : PopupPageContainer
{
	[SerializeField] UISprite avalityIcon1;
	[SerializeField] UISprite avalityIcon2;

	[SerializeField] UILabel lb_ability;
	[SerializeField] UILabel lb_oldAbality;
	[SerializeField] UILabel lb_newAbality;

	[SerializeField] UITable table;

	public void setupData(string abilityName, string iconName, int oldAbility, int newAbility)
	{
		lb_ability.text = abilityName;
		avalityIcon1.spriteName = avalityIcon2.spriteName = iconName;
		lb_oldAbality.text = oldAbility.ToString();
		lb_newAbality.text = newAbility.ToString();
		table.Reposition();
	}

}
