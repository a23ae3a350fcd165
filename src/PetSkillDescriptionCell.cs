/*
 * Shows one skill's name in a list cell; a null skill shows a placeholder label and clears the
 * icon.
 */
using GameEngine_Pet.Classes;
using UnityEngine;

public class PetSkillDescriptionCell : MonoBehaviour
{
	[SerializeField]
	protected UILabel lb_skillName;

	[SerializeField]
	protected UI2DSprite skillIcon;

	protected SkillInfo skillInfo;

	public SkillInfo mySkillInfo => skillInfo;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetupSkill(SkillInfo skill)
	{
		// A null skill leaves skillInfo unchanged, so mySkillInfo can still return the previously
		// set skill.
		if (skill != null)
		{
			skillInfo = skill;
			lb_skillName.text = skill.Name;
		}
		else
		{
			lb_skillName.text = "無";
			skillIcon.sprite2D = null;
		}
	}
}
