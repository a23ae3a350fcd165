/*
 * Shows a stat as two fill bars with labels: the current value and a preview of a raised value,
 * both scaled against a limit. Every setter stores its value and redraws at once. Setting
 * CurrentAbility also resets the preview to the same value, so NewAbility must be set after it.
 */
using UnityEngine;

public class LevelUpAbilityBar : MonoBehaviour
{
	[SerializeField]
	private UISprite currentAbilitySprite;

	[SerializeField]
	private UISprite newAbilitySprite;

	[SerializeField]
	private UILabel lb_current_ability;

	[SerializeField]
	private UILabel lb_addition_ability;

	protected int currentAbility;

	protected int newAbility;

	public int AbilityLimit
	{
		set
		{
			abilityLimit = value;
			updateAbilityBar();
		}
	}

	public int CurrentAbility
	{
		set
		{
			currentAbility = value;
			newAbility = value;
			updateAbilityBar();
		}
	}

	public int NewAbility
	{
		get
		{
			return newAbility;
		}
		set
		{
			newAbility = value;
			updateAbilityBar();
		}
	}

	protected int abilityLimit = 1;

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// When the preview exceeds the current value, the main label shows the preview and the extra
	/// label shows the gain. Otherwise the main label shows the current value and the extra label
	/// shows "+0". Example: current 3, new 5, limit 10 gives label "5", "+2", and fills of 0.3 and
	/// 0.5.
	/// </summary>
	protected void updateAbilityBar()
	{
		lb_current_ability.text = currentAbility.ToString();
		if (newAbility > currentAbility)
		{
			lb_addition_ability.text = "+" + (newAbility - currentAbility);
			lb_current_ability.text = newAbility.ToString();
		}
		else
		{
			lb_addition_ability.text = "+0";
		}
		float fillAmount = 1f * (float)currentAbility / (float)abilityLimit;
		currentAbilitySprite.fillAmount = fillAmount;
		fillAmount = 1f * (float)newAbility / (float)abilityLimit;
		newAbilitySprite.fillAmount = fillAmount;
	}

	public void resetAbilityBar()
	{
		// Each assignment redraws, so the bar is drawn three times; the limit returns to 1 last.
		CurrentAbility = 0;
		NewAbility = 0;
		AbilityLimit = 1;
	}
}
