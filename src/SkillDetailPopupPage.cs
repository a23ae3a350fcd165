using System.Collections.Generic;
using GameEngine_Pet;
using GameEngine_Pet.Skill;
using UnityEngine;

/// <summary>
/// Lists every skill of a pet (active, passive, PvP) or of a god (active, passive): one row each
/// from rowPrefab with the skill's icon, name, level and description.
/// </summary>
public class SkillDetailPopupPage : PopupPageContainer
{
    public UIGrid grid;

    /// <summary>A row: UILabels named "Name", "Level" and "Description", a UITexture "Icon".</summary>
    public GameObject rowPrefab;

    private readonly List<GameObject> rows = new List<GameObject>();

    /// <summary>title replaces the popup title when not empty.</summary>
    public void SetPetData(PetSerializedData_v2 pet, string title)
    {
        Clear(title);
        foreach (SkillInfo_v2 skill in pet.ActiveSkills) AddRow(skill, Localization.Get("normalActiveSkill"));
        foreach (SkillInfo_v2 skill in pet.PassiveSkills) AddRow(skill, Localization.Get("passiveSkill"));
        foreach (SkillInfo_v2 skill in pet.PvpSkills) AddRow(skill, Localization.Get("pvpSkill"));
        grid.Reposition();
    }

    public void SetGodData(GodSerializedData god)
    {
        Clear(string.Empty);
        foreach (SkillInfo_v2 skill in god.ActiveSkills) AddRow(skill, Localization.Get("activeSkill"));
        if (god.PassiveSkill != null) AddRow(god.PassiveSkill, Localization.Get("passiveSkill"));
        grid.Reposition();
    }

    void Clear(string title)
    {
        if (!string.IsNullOrEmpty(title) && TitleLabel != null) TitleLabel.text = title;
        foreach (GameObject row in rows) Destroy(row);
        rows.Clear();
    }

    void AddRow(SkillInfo_v2 skill, string kind)
    {
        if (skill == null) return;
        GameObject row = NGUITools.AddChild(grid.gameObject, rowPrefab);
        row.name = "Skill" + skill.SkillID;
        SetLabel(row, "Name", kind + " " + skill.Name);
        SetLabel(row, "Level", "Lv." + skill.lv);
        SetLabel(row, "Description", skill.Description);
        Transform icon = row.transform.Find("Icon");
        if (icon != null)
        {
            UITexture tex = icon.GetComponent<UITexture>();
            if (tex != null) tex.mainTexture = AssetsManager.CreateSkillIconTextureWithIconId(skill.IconId);
        }
        rows.Add(row);
    }

    static void SetLabel(GameObject row, string child, string text)
    {
        Transform t = row.transform.Find(child);
        UILabel label = t != null ? t.GetComponent<UILabel>() : null;
        if (label != null) label.text = text;
    }
}
