/*
 * Describes one pet quality tier: its id, ability bonus, active skill level and upgrade materials.
 * The material list is always owned by this object, because the setter copies its input item by
 * item.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;

public class PetQualityData
{
    protected int id;
    protected int activeSkillLevel;
    protected List<ItemData> materialList;
    protected float abilityAddition;

    public float AbilityAddition { get { return abilityAddition; } }
    public int Id { get { return id; } }
    public int ActiveSkillLevel { get { return activeSkillLevel; } }
    public List<ItemData> MaterialList
    {
        get { return materialList; }
        // Always installs a new list and clones each item through ItemData.Clone, so later changes
        // to the caller's list or items do not reach this object. Null gives an empty list, not
        // null.
        set
        {
            materialList = new List<ItemData>();
            if(value != null)
            {
                foreach (ItemData materialData in value)
                {
                    materialList.Add(materialData.Clone());
                }
            }
        }
    }

    /// <summary>
    /// One row of the pet settings' quality table: "id", "ability_addition" and
    /// "active_skill_level"; its materials come later, per pet (PetQualityMaterialGenerator).
    /// </summary>
    public PetQualityData(JSONNode node)
	{
        id = node["id"].AsInt;
        abilityAddition = node["ability_addition"].AsFloat;
        activeSkillLevel = node["active_skill_level"].AsInt;
        // Goes through the setter, so MaterialList starts as an empty list.
        MaterialList = null;
	}

    /// <summary>
    /// activeSkillLevel defaults to 1 when it is omitted.
    /// </summary>
    public PetQualityData(int id, float abilityAddition, int activeSkillLevel = 1, List<ItemData> materialList = null)
    {
        this.id = id;
        this.abilityAddition = abilityAddition;
        this.activeSkillLevel = activeSkillLevel;
        MaterialList = materialList; 
    }

    /// <summary>
    /// Passing materialList into the constructor makes the clone copy each material through the
    /// setter.
    /// </summary>
    public PetQualityData Clone()
    {
        return new PetQualityData(id, abilityAddition, activeSkillLevel, materialList);
    }

    public override string ToString()
    {
        return String.Format("[Pet Quality Data] id:{0}, 加成:{1}", id, abilityAddition);
    }
}
