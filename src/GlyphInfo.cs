/*
 * Data records for glyphs, each built from a JSON node and keyed by GenKey for the InfoManagerOf
 * tables. GlyphInfo is a glyph's setting, UserGlyph is a player's owned glyph with its rolled
 * effects and slot, and GlyphEffect is one effect row. The remaining types hold per-grade stat
 * growth and upgrade costs, whose instance GenKey must produce the same format as the static
 * GenKey that lookups call.
 */
using System;
using UnityEngine;
using SimpleJSON;
using System.Linq;

public struct GlyphInfo : IStructWithKey
{
	public GlyphGrade glyphGrade;
	public string id;
	public bool pvp;
	public string name;
	public string description;
	public GlyphShape shape;
    public string effectId_1;
    public string effectId_2;

	/// <summary>
	/// Name and description are localized once here, so later reads see the text of the language
	/// active at load time.
	/// </summary>
	public GlyphInfo(JSONNode json)
	{
		this.id = (string)json["id"];
		this.name = Localization.Get (json["name"].Value);
		this.description = Localization.Get (json["description"].Value);
        this.shape = (GlyphShape)json["shape"].AsInt;
		this.glyphGrade = (GlyphGrade)json["grade"].AsInt;
		// Any nonzero pvp value becomes true.
		this.pvp = Convert.ToBoolean(json["pvp"].AsInt);
        effectId_1 = (string)json["effect_id_1"];
        effectId_2 = (string)json["effect_id_2"];
	}

	public string GenKey()
	{
		return id;
	}
}

public struct UserGlyph : IStructWithKey
{
    public string id;
	public string setting_id;
	/// <summary>
	/// Resolved from setting_id when the record is parsed and kept as a copy.
	/// </summary>
	public GlyphInfo info;
	public int star;
	public int level;

	public float extra_ability;
	public float extra_ability2;

	public string effect1_id;
	public float effect1_extra;
	public string effect2_id;
	public float effect2_extra;
	public string effect3_id;
	public float effect3_extra;

	public string equipedPetId;
	/// <summary>
	/// GetEquipedGlyph counts slot ids above 0 as equipped.
	/// </summary>
	public int slotIndex;
	public bool is_locked;
	public bool is_equiped;

	public UserGlyph(JSONNode json)
	{
		id = (string)json ["id"];
		setting_id = (string)json ["setting_id"];
		star = json ["star"].AsInt;
		level = json ["lv"].AsInt;


		extra_ability = json ["base_effect_extra_ability"].AsFloat;
		extra_ability2 = json ["base_effect_extra_ability2"].AsFloat;
		effect1_id = (string)json ["additional_effect_id_1"];
		effect1_extra = json ["additional_effect_1_extra_ability"].AsFloat;
		effect2_id = (string)json ["additional_effect_id_2"];
		effect2_extra = json ["additional_effect_2_extra_ability"].AsFloat;
		effect3_id = (string)json ["additional_effect_id_3"];
		effect3_extra = json ["additional_effect_3_extra_ability"].AsFloat;

		is_locked = Convert.ToBoolean(json ["is_locked"].AsInt);
		is_equiped = Convert.ToBoolean(json ["is_equiped"].AsInt);

		equipedPetId = (string)json ["pet_serial_id"];
		slotIndex = json ["slot_id"].AsInt;

		// Looked up once at parse time, so info reflects whatever GlyphInfo entries are loaded at
		// that moment.
		info = InfoManagerOf<GlyphInfo>.instance.Get(setting_id);
	}

	public string GenKey()
	{
		return id;
	}
}

public struct GlyphEffect : IStructWithKey
{
    public string effectId;
    public GlyphGrade grade;
    public GlyphEffectType effectType;
	public int effectParam;
    public float baseValue;
    public float star_up_range;
    public string description;

    public GlyphEffect(JSONNode json)
    {
        this.effectId = (string)json["id"];
        this.grade = (GlyphGrade)json["grade"].AsInt;
        // Kept unlocalized here; GetDescription and ListOfEffectSumDesc pass it to
        // Localization.Format together with the effect's value.
        this.description = (string)json["description"];
        this.baseValue = json["value"].AsFloat;
		this.effectParam = json["param"].AsInt;
        this.effectType = (GlyphEffectType)json["effect_type"].AsInt;
        star_up_range = json["power_up_range"].AsFloat;
    }

    public string GenKey()
    {
        return effectId;
    }

    /// <summary>
    /// Formats with base plus extra; for example, base 5 and extra 1.5 gives 6.5.
    /// </summary>
    public string GetDescription(float extraValue)
    {
        return Localization.Format(description, baseValue + extraValue);
    }

	/// <summary>
	/// Checks the type passed in, not this effect's own effectType; the listed rate, reduction and
	/// damage types count as percentages.
	/// </summary>
	public bool IsPercentages(GlyphEffectType type){
		switch (type) {
		case GlyphEffectType.PropertyIncAtk:
		case GlyphEffectType.ClanIncAttack:
		case GlyphEffectType.DmgReduction:
		case GlyphEffectType.DmgReductionFromProperty:
		case GlyphEffectType.DmgReductionFromClan:
		case GlyphEffectType.AllDamage:
		case GlyphEffectType.CriticalRate:
		case GlyphEffectType.CriticalPercent:
		case GlyphEffectType.BlockRate:
		case GlyphEffectType.BlockPercent:
			return true;
		default:
			return false;
		}
	}
}

public class GlyphUpgradeCost
{
    public RewardType assetType;
	public string itemId;
	public int amount;
    public GlyphUpgradeCost(JSONNode json)
    {
        assetType = (RewardType)json["asset_type"].AsInt;
		itemId = (string)json["asset_id"];
		amount = json["value"].AsInt;
    }
    public GlyphUpgradeCost(RewardType assetType, string itemId, int amount)
    {
        this.assetType = assetType;
		this.itemId = itemId;
		this.amount = amount;
    }

	/// <summary>
	/// Returns a clone of the item's base info with its quantity set to amount, or null for
	/// non-item costs and unknown item ids.
	/// </summary>
	public ItemData ToItemData() {
		if (assetType == RewardType.Item && ServerSettingManager.Instance.dict_AllItemBaseInfo.ContainsKey(itemId)) {
			ItemData itemData = ServerSettingManager.Instance.dict_AllItemBaseInfo [itemId].Clone ();
			itemData.ItemQTY = amount;
			return itemData;
		}
		return null;
	}
}

public struct GlyphLevelStatSetting : IStructWithKey
{
    private GlyphGrade grade;
    private int star;
    private bool isPvp;
    private GlyphEffectType effecType;
	public int statsUp;

	public GlyphLevelStatSetting(JSONNode json, int pvp)
    {
        this.grade = (GlyphGrade)json["grade"].AsInt;
        this.star = json["star"].AsInt;
		// Only a pvp value of exactly 1 counts as true here.
		this.isPvp = json["pvp"].AsInt == 1 ? true : false;
        this.effecType = (GlyphEffectType)json["effect_type"].AsInt;
        statsUp = json["stats_up"].AsInt;
    }

    public string GenKey()
    {
        return GenKey(grade, star,isPvp, effecType);
    }

    /// <summary>
    /// The bool prints as True or False, so grade 2, star 3, pvp and type 1 give
    /// "g[2]s[3]p[True]t[1]"; instance and static keys share this format so lookups match stored
    /// rows.
    /// </summary>
    public static string GenKey(GlyphGrade grade, int star,bool isPvP, GlyphEffectType eType)
    {
		return String.Format("g[{0}]s[{1}]p[{2}]t[{3}]", (int)grade, star,isPvP,(int)eType);
    }
}

public struct GlyphLevelUpCostSetting : IStructWithKey
{
	private GlyphGrade grade;
	private int star;
	private int level;
	public GlyphUpgradeCost[] costList;
	public GlyphCost[] glyphCostList;

	public GlyphLevelUpCostSetting (GlyphGrade grade, int star, int level, GlyphUpgradeCost[] costList,GlyphCost[] glyphCostList)
	{
		this.grade = grade;
		this.star = star;
		this.level = level;
		this.costList = costList;
		this.glyphCostList = glyphCostList;
	}

	public GlyphLevelUpCostSetting(JSONNode json){
		grade = (GlyphGrade)json ["grade"].AsInt;
		star = json ["star"].AsInt;
		// Costs are stored per current level, the level the glyph is upgraded from.
		level = json ["current_level"].AsInt;
		costList = json ["asset_cost"].AsArray.Childs.Select (x => new GlyphUpgradeCost (x)).ToArray();
		glyphCostList = json ["glyph_cost"].AsArray.Childs.Select (x => new GlyphCost (x)).ToArray ();
	}

	public string GenKey()
	{
		return GenKey(grade, star,level);
	}

	/// <summary>
	/// For example, grade 1, star 2 and level 5 give "g[1]-s[2]-l[5]".
	/// </summary>
	public static string GenKey(GlyphGrade grade, int star,int level)
	{
		return String.Format("g[{0}]-s[{1}]-l[{2}]", (int)grade, star,level);
	}
}
