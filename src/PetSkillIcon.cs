/*
 * Shows a skill's icon sprite and a level label such as "Lv 3".
 */
using UnityEngine;

public class PetSkillIcon : MonoBehaviour {

	[SerializeField] protected UI2DSprite m_SkillIconSprite;
	[SerializeField] protected UILabel m_SkillLvl;

	void Awake()
	{
	}

	void Start () {
	}
	
	void Update () {
	}

	/// <summary>
	/// Changes depth only when depth is 0 or more; the default -1 keeps the sprite's current depth.
	/// </summary>
	public void SetupIcon(string iconId, int level, int depth = -1)
    {
		if (depth >= 0)
			m_SkillIconSprite.depth = depth;

		m_SkillIconSprite.sprite2D = AssetsManager.CreateSkillIconSpriteWithIconId(iconId);
		m_SkillLvl.text = "Lv " + level;
    }
}
