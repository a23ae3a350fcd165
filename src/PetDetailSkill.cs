/*
 * Shows one skill at a time from the skills list: its icon, name, cleaned description, cooldown
 * and level. A swap button steps through the list. For a null skill, or while hiddenMode is on,
 * the text is replaced with question marks and both buttons are hidden. Show(int) checks the index
 * and records it in Idx, and Next builds on it to advance and wrap back to the first skill.
 */
using System;
using System.Collections.Generic;
using GameEngine_Pet.Skill;
using UnityEngine;

public abstract class PetDetailSkill : MonoBehaviour
{
	public UITexture icon;

	public UILabel name;

	public UILabel desc;

	public UILabel cd;

	public UILabel level;

	public UIScrollView view;

	public UIScrollBar bar;

	public BoxCollider descArea;

	public UIButton buttonDetail;

	public UIButton buttonSwap;

	public int Idx;

	public bool hiddenMode = true;

	public List<SkillInfo_v2> skills = new List<SkillInfo_v2>();

	public void OnClick_QMark()
	{
	}

	public void OnClick_Swap()
	{
		Next();
	}

	public void Hide()
	{
		name.text = "?????";
		desc.text = "????????????";
		cd.text = "?";
		level.text = "?";
		buttonDetail.gameObject.SetActive(false);
		buttonSwap.gameObject.SetActive(false);
	}

	public void Show(SkillInfo_v2 skill)
	{
		if (skill == null)
		{
			icon.mainTexture = null;
		}
		else
		{
			icon.mainTexture = AssetsManager.CreateSkillIconTextureWithIconId(skill.IconId);
		}
		// The icon is set before this check, so hidden mode still shows the real skill icon.
		if (skill == null || hiddenMode)
		{
			Hide();
			return;
		}
		name.text = skill.Name;
		desc.text = (skill.Description ?? string.Empty).RemoveBBCode().ReplaceNewLine()
			.Trim();
		cd.text = skill.cd.ToString();
		level.text = skill.lv.ToString("0");
		buttonDetail.gameObject.SetActive(false);
		// Swapping is only offered when there is more than one skill to cycle through.
		buttonSwap.gameObject.SetActive(skills.Count > 1);
		view.ResetPosition();
	}

	/// <summary>
	/// A negative index is not rejected here.
	/// </summary>
	public bool Show(int idx)
	{
		if (idx < skills.Count)
		{
			Show(skills[idx]);
			Idx = idx;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Show(int) only fails past the end of the list, so the loop steps once and then checks for
	/// wrapping. Example: with 3 skills and Idx 2, Idx becomes 3, Show fails, and Idx resets to 0
	/// with the first skill shown.
	/// </summary>
	public void Next()
	{
		int num;
		do
		{
			int num2 = Idx + 1;
			num = (Idx = num2);
		}
		while (!Show(num) && Idx < skills.Count);
		if (Idx >= skills.Count)
		{
			Idx = 0;
			Show(0);
		}
	}

	private void CheckArea()
	{
		// The description collider is enabled only when the printed text is taller than the clip
		// height minus the soft edge at top and bottom.
		float num = view.panel.finalClipRegion.w - (float)view.panel.clipSoftness.y * 2f;
		Vector2 printedSize = desc.printedSize;
		descArea.enabled = printedSize.y.CompareTo(num) > 0;
	}
}
