/*
 * Extension helpers that turn glyph records into game values: stat totals, effect text, upgrade
 * costs, decompose rewards and pet slot layouts. Almost every method resolves ids through the
 * InfoManagerOf tables, going from a player's UserGlyph to its GlyphInfo setting and then to
 * GlyphEffect rows and level, cost or decompose settings. A pet's glyph stats come from
 * GetEquipedGlyph feeding BattleAbility for each glyph, which adds base effects, rolled extra
 * effects and level and star growth. The only state kept here is a name cache that
 * GetGlyphNameByShape fills lazily.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameEngine_Pet;
using GameEngine.Interfaces;
using GameEngine_Pet.Skill;

public static class GlyphHelper {

	/// <summary>
	/// Caches glyph names under a "shape_grade" key, so the setting table is scanned once per pair.
	/// </summary>
	private static Dictionary<string, string> glyphNameDic = new Dictionary<string, string>();
	/// <summary>
	/// A null or empty id marks an empty or default record, such as a struct lookup that found
	/// nothing.
	/// </summary>
	public static bool IsNull(this UserGlyph info)
	{
		return string.IsNullOrEmpty (info.id);
	}
	public static bool IsNull(this GlyphInfo info)
	{
		return string.IsNullOrEmpty (info.id);
	}
	/// <summary>
	/// A glyph counts as new while a PlayerPrefs key of "NewGlyphList." plus its id exists; this
	/// method only reads that key.
	/// </summary>
	public static bool isNew(this UserGlyph info)
	{
		return PlayerPrefs.HasKey ("NewGlyphList." + info.id);
	}


	/// <summary>
	/// On first request the setting table is searched for an entry with this shape and grade. Since
	/// GlyphInfo is a struct, a miss yields a default entry, and its null name is cached and
	/// returned.
	/// </summary>
	public static string GetGlyphNameByShape(GlyphShape shape,GlyphGrade grade)
	{
		if(!glyphNameDic.ContainsKey(shape.ToString()+"_"+grade.ToString()))
		{
			glyphNameDic [shape.ToString()+"_"+grade.ToString()]= InfoManagerOf<GlyphInfo>.instance.InfoMap.Values.FirstOrDefault(x=>x.shape==shape&&x.glyphGrade==grade).name;
		}
		return glyphNameDic [shape.ToString()+"_"+grade.ToString()];
	}

	/// <summary>
	/// Sums the BattleAbility of every glyph equipped in the chosen mode using BattleAbility's +
	/// operator; with no glyphs the result is a fresh, empty BattleAbility.
	/// </summary>
	public static BattleAbility PetGlyphBattleAbility(this PetSerializedData_v2 petData, bool isPVP = false)
	{
		BattleAbility ret = new BattleAbility ();

		foreach (var userGlyph in petData.GetEquipedGlyph(isPVP))
		{
			ret += userGlyph.BattleAbility ();
		}
		return ret;
	}

	/// <summary>
	/// Adds the abilities of the setting's two base effects, each raised by its own extra value.
	/// </summary>
	public static BattleAbility GetBattleAbility(this GlyphInfo glyph, float extra1 = 0f, float extra2 = 0f) {
		return InfoManagerOf<GlyphEffect>.instance.Get(glyph.effectId_1).GetBattleAbility(extra1) +
			InfoManagerOf<GlyphEffect>.instance.Get(glyph.effectId_2).GetBattleAbility(extra2);
	}

	/// <summary>
	/// Maps one effect onto a single BattleAbility field as baseValue plus extra; for example,
	/// CriticalRate with base 5 and extra 1.5 gives critRate 6.5. Effect types without a case
	/// return an all-default BattleAbility.
	/// </summary>
	public static BattleAbility GetBattleAbility(this GlyphEffect effect, float extra = 0f) {
		BattleAbility ret = new BattleAbility ();

		switch (effect.effectType)
		{
			case GlyphEffectType.IncreaseAtk:
				ret.atk = effect.baseValue + extra;
				break;
			case GlyphEffectType.IncHp:
				// The HP a glyph adds raises the full HP, and is shown as its HP.
				ret.hp = ret.hpMax = effect.baseValue + extra;
				break;
			case GlyphEffectType.IncRHP:
				ret.rhp = effect.baseValue + extra;
				break;
			case GlyphEffectType.CriticalRate:
				ret.critRate = effect.baseValue + extra;
				break;
			case GlyphEffectType.CriticalPercent:
				ret.critDamage = effect.baseValue + extra;
				break;
			case GlyphEffectType.BlockRate:
				ret.blockRate = effect.baseValue + extra;
				break;
			case GlyphEffectType.BlockPercent:
				ret.blockPercent = effect.baseValue + extra;
				break;
			case GlyphEffectType.IncSpeed:
				ret.speed = effect.baseValue + extra;
				break;
			case GlyphEffectType.AdditionalAttack:
				ret.additionalDamage = effect.baseValue + extra;
				break;
		}

		return ret;
	}

	/// <summary>
	/// For the local player's own pet, the live glyph table is filtered to glyphs on this pet's
	/// serial id, in a slot above 0 and of the requested mode; other pets use the list stored in
	/// their serialized data. In PVP, isReplay makes even the player's own pet read the stored
	/// list.
	/// </summary>
	public static List<UserGlyph> GetEquipedGlyph(this PetSerializedData_v2 petData, bool isPVP = false, bool isReplay = false) {
        if (isPVP)
		{
			if (!isReplay && petData.UserID == MainGameController.RunningGame.playerInfo.UserID)
			{
				return InfoManagerOf<UserGlyph>.instance.InfoMap.Values.Where(x => x.equipedPetId == petData.SerialId && x.slotIndex > 0 && x.info.pvp == isPVP).ToList();
			}
			return petData.pvpEquipedGlyph.ToList();
		}
		else
		{
			if (petData.UserID == MainGameController.RunningGame.playerInfo.UserID)
			{
				return InfoManagerOf<UserGlyph>.instance.InfoMap.Values.Where(x => x.equipedPetId == petData.SerialId && x.slotIndex > 0 && x.info.pvp == isPVP).ToList();
			}
			return petData.equipedGlyph.ToList();
		}
	}


	/// <summary>
	/// Total stats for one glyph: its three rolled additional effects, plus the setting's two base
	/// effects with the glyph's extra_ability values, plus growth for each base effect type, looked
	/// up by grade, star, mode and type.
	/// </summary>
	public static BattleAbility BattleAbility (this UserGlyph userGlyph)
	{
		GlyphInfo glyph 			= InfoManagerOf<GlyphInfo>.instance.Get (userGlyph.setting_id);

		GlyphEffect effect1 		= InfoManagerOf<GlyphEffect>.instance.Get (glyph.effectId_1);
		GlyphEffect effect2 		= InfoManagerOf<GlyphEffect>.instance.Get (glyph.effectId_2);

		GlyphLevelStatSetting s1 	= InfoManagerOf<GlyphLevelStatSetting>.instance.Get(
			GlyphLevelStatSetting.GenKey (glyph.glyphGrade, userGlyph.star, glyph.pvp, effect1.effectType));
		GlyphLevelStatSetting s2    = InfoManagerOf<GlyphLevelStatSetting>.instance.Get(
			GlyphLevelStatSetting.GenKey (glyph.glyphGrade, userGlyph.star, glyph.pvp, effect2.effectType));

		// Growth is level × statsUp plus 10 × statsUp for each star above 1. With statsUp 5, level
		// 3 and star 2 that is 15 + 50 = 65; at star 1 only the level part counts.
		int e1 			= userGlyph.level * s1.statsUp + s1.statsUp * (userGlyph.star-1)*10;
		int e2          = userGlyph.level * s2.statsUp + s2.statsUp * (userGlyph.star-1)*10;

		BattleAbility glyphEfAbility = InfoManagerOf<GlyphEffect>.instance.Get(userGlyph.effect1_id).GetBattleAbility (userGlyph.effect1_extra) + InfoManagerOf<GlyphEffect>.instance.Get(userGlyph.effect2_id).GetBattleAbility (userGlyph.effect2_extra) + InfoManagerOf<GlyphEffect>.instance.Get(userGlyph.effect3_id).GetBattleAbility(userGlyph.effect3_extra);
		BattleAbility ret = glyphEfAbility + glyph.GetBattleAbility (userGlyph.extra_ability, userGlyph.extra_ability2) + effect1.effectType.ToBattleAbilty (e1) + effect2.effectType.ToBattleAbilty (e2);
		return ret;
	}

	/// <summary>
	/// Integer form of the effect-type mapping above, used for growth amounts; IncHp again sets
	/// both hp and hpMax, and unlisted types give an empty result.
	/// </summary>
	public static BattleAbility ToBattleAbilty (this GlyphEffectType tpe, int amout)
	{
		BattleAbility ret = new BattleAbility ();

		switch (tpe) {
		case GlyphEffectType.IncreaseAtk:
			ret.atk = amout;
			break;
		case GlyphEffectType.IncHp:
			ret.hp = ret.hpMax = amout;
			break;
		case GlyphEffectType.IncRHP:
			ret.rhp = amout;
			break;
		case GlyphEffectType.CriticalRate:
			ret.critRate = amout;
			break;
		case GlyphEffectType.CriticalPercent:
			ret.critDamage = amout;
			break;
		case GlyphEffectType.BlockRate:
			ret.blockRate = amout;
			break;
		case GlyphEffectType.BlockPercent:
			ret.blockPercent = amout;
			break;
		case GlyphEffectType.IncSpeed:
			ret.speed = amout;
			break;
		case GlyphEffectType.AdditionalAttack:
			ret.additionalDamage = amout;
			break;
		}

		return ret;
	}
	/// <summary>
	/// Describes each filled additional-effect slot in slot order; a slot whose id resolves to an
	/// entry with an empty effectId is skipped.
	/// </summary>
	public static List<string> ListOfEffectDesc(this UserGlyph userGlyph) {
		List<string> ret = new List<string> ();
		var effect1 = InfoManagerOf<GlyphEffect>.instance.Get (userGlyph.effect1_id);
		if (!string.IsNullOrEmpty (effect1.effectId)) 
		{
			ret.Add(effect1.GetDescription(userGlyph.effect1_extra));
		}
		var effect2 = InfoManagerOf<GlyphEffect>.instance.Get (userGlyph.effect2_id);
		if (!string.IsNullOrEmpty (effect2.effectId)) 
		{
			ret.Add(effect2.GetDescription(userGlyph.effect2_extra));
		}
		var effect3 = InfoManagerOf<GlyphEffect>.instance.Get (userGlyph.effect3_id);
		if (!string.IsNullOrEmpty (effect3.effectId)) 
		{
			ret.Add(effect3.GetDescription(userGlyph.effect3_extra));
		}
		return ret;
	}

	/// <summary>
	/// Walks the same slots and skips the same ones as ListOfEffect, returning base value plus the
	/// glyph's extra, so index i here matches index i there.
	/// </summary>
	public static List<float> ListOfEffectCurrentValue(this UserGlyph userGlyph)
	{
		List<float> ret = new List<float> ();
		var effect1 = InfoManagerOf<GlyphEffect>.instance.Get (userGlyph.effect1_id);
		if (!string.IsNullOrEmpty (effect1.effectId)) 
		{
			ret.Add(effect1.baseValue+userGlyph.effect1_extra);
		}
		var effect2 = InfoManagerOf<GlyphEffect>.instance.Get (userGlyph.effect2_id);
		if (!string.IsNullOrEmpty (effect2.effectId)) 
		{
			ret.Add(effect2.baseValue+userGlyph.effect2_extra);
		}
		var effect3 = InfoManagerOf<GlyphEffect>.instance.Get (userGlyph.effect3_id);
		if (!string.IsNullOrEmpty (effect3.effectId)) 
		{
			ret.Add(effect3.baseValue+userGlyph.effect3_extra);
		}
		return ret;
	}


	/// <summary>
	/// Totals effect values across all equipped glyphs by effect id and formats one line per id.
	/// The loop pairs effectList[i] with effectAbilityExtra[i], which works because both lists come
	/// from the same equipped glyphs with the same slot skipping. For example, two glyphs carrying
	/// effect X at 6 and 7 yield a single line formatted with 13.
	/// </summary>
	public static List<string> ListOfEffectSumDesc(this PetSerializedData_v2 petData, bool isPVP = false, bool isReplay = false)
	{
		var effectTotalDic = new Dictionary<string, float>();

		var effectList = petData.GetEquipedGlyph(isPVP, isReplay).SelectMany(g => g.ListOfEffect()).ToList();
		var effectAbilityExtra = petData.GetEquipedGlyph(isPVP, isReplay).SelectMany(g => g.ListOfEffectCurrentValue()).ToList();
		for (var i = 0; i < effectList.Count; i++)
		{
			if (effectTotalDic.ContainsKey(effectList[i].effectId))
			{
				effectTotalDic[effectList[i].effectId] += effectAbilityExtra[i];
			}
            else
            {
				effectTotalDic[effectList[i].effectId] = effectAbilityExtra[i];
            }
		}

		var ret = new List<string> ();

		foreach (var item in effectTotalDic)
		{
			// The description template is taken from the first effect found with this id.
			var s = effectList.Find(g => g.effectId == item.Key);
			ret.Add(Localization.Format(s.description, item.Value));
		}

		return ret;
	}

	/// <summary>
	/// Decompose rewards are keyed by grade, star and current level.
	/// </summary>
	public static List<RewardData> GetDecomposeReward(this UserGlyph userGlyph){
		GlyphDecomposeSetting setting	= InfoManagerOf<GlyphDecomposeSetting>.instance.Get (GlyphDecomposeSetting.GenKey ((int)userGlyph.info.glyphGrade, userGlyph.star, userGlyph.level));
		return setting.rewards;
	}

	/// <summary>
	/// Lazily yields the glyph's filled additional effects in slot order 1 to 3, skipping lookups
	/// with an empty effectId.
	/// </summary>
	public static IEnumerable<GlyphEffect> ListOfEffect(this UserGlyph userGlyph) {
		var effect1 = InfoManagerOf<GlyphEffect>.instance.Get (userGlyph.effect1_id);
		if (!string.IsNullOrEmpty (effect1.effectId)) {
			yield return effect1;
		}
		var effect2 = InfoManagerOf<GlyphEffect>.instance.Get (userGlyph.effect2_id);
		if (!string.IsNullOrEmpty (effect2.effectId)) {
			yield return effect2;
		}
		var effect3 = InfoManagerOf<GlyphEffect>.instance.Get (userGlyph.effect3_id);
		if (!string.IsNullOrEmpty (effect3.effectId)) {
			yield return effect3;
		}
	}

	public static string DisplayName(this UserGlyph userGlyph) {
		return Localization.Get (InfoManagerOf<GlyphInfo>.instance.Get (userGlyph.setting_id).name);
	}

	

	/// <summary>
	/// Costs to level up from the current level, keyed by grade, star and level; LevelUpGlyphCost
	/// reads the glyph list from the same row.
	/// </summary>
	public static GlyphUpgradeCost[] LevelUpCost(this UserGlyph userGlyph) {
		GlyphInfo glyph 				= InfoManagerOf<GlyphInfo>.instance.Get (userGlyph.setting_id);
		GlyphLevelUpCostSetting setting = InfoManagerOf<GlyphLevelUpCostSetting>.instance.Get(GlyphLevelUpCostSetting.GenKey(
			glyph.glyphGrade, userGlyph.star, userGlyph.level));
		return setting.costList;
	}

	/// <summary>
	/// Star-up costs depend only on grade and current star, not on level; StarUPGlyphCost reads the
	/// glyph list from the same row.
	/// </summary>
	public static GlyphUpgradeCost[] StarUPCost(this UserGlyph userGlyph)
	{
		GlyphInfo glyph 				= InfoManagerOf<GlyphInfo>.instance.Get (userGlyph.setting_id);
		GlyphStarUpSetting setting = InfoManagerOf<GlyphStarUpSetting>.instance.Get(GlyphStarUpSetting.GenKey(
			glyph.glyphGrade, userGlyph.star));
		return setting.costList;
	}

	public static GlyphCost[] LevelUpGlyphCost(this UserGlyph userGlyph) {
		GlyphInfo glyph 				= InfoManagerOf<GlyphInfo>.instance.Get (userGlyph.setting_id);
		GlyphLevelUpCostSetting setting = InfoManagerOf<GlyphLevelUpCostSetting>.instance.Get(GlyphLevelUpCostSetting.GenKey(
			glyph.glyphGrade, userGlyph.star, userGlyph.level));
		return setting.glyphCostList;
	}

	public static GlyphCost[] StarUPGlyphCost(this UserGlyph userGlyph)
	{
		GlyphInfo glyph 				= InfoManagerOf<GlyphInfo>.instance.Get (userGlyph.setting_id);
		GlyphStarUpSetting setting = InfoManagerOf<GlyphStarUpSetting>.instance.Get(GlyphStarUpSetting.GenKey(
			glyph.glyphGrade, userGlyph.star));		
		return setting.glyphCostList;
	}


	/// <summary>
	/// Parallel arrays: index i pairs a required star count with a required grade, so index 1 is
	/// star 3 with Medium.
	/// </summary>
	public static readonly int[] GlyphSetRequiredStar = new int[]{1,3,5,6};
	public static readonly GlyphGrade[] GlyphSetRequiredGrade = new GlyphGrade[]{GlyphGrade.Low,GlyphGrade.Medium,GlyphGrade.Grate,GlyphGrade.Grate};

	/// <summary>
	/// Returns the four slot shapes from the pet's glyph setting for the chosen mode. When the pet
	/// config names a glyph for that mode, a fifth entry holds that glyph's shape, so callers get
	/// an array of length 4 or 5.
	/// </summary>
	public static GlyphShape[] GetPetEquipableGlyphs(this PetConfigData petConfig, bool isPvp = false)
	{
		var pet = InfoManagerOf<PetGlyphSetting>.instance.Get(petConfig.pet_id);
		GlyphShape[] ret;

		if (isPvp)
		{
			if (!string.IsNullOrEmpty(petConfig.pvp_glpyhId))
			{
				ret = new GlyphShape[5];
				ret[4] = InfoManagerOf<GlyphInfo>.instance.Get(petConfig.pvp_glpyhId).shape;
            }
            else
            {
				ret = new GlyphShape[4];
            }
			ret[0] = pet.pvp_slot_1;
			ret[1] = pet.pvp_slot_2;
			ret[2] = pet.pvp_slot_3;
			ret[3] = pet.pvp_slot_4;
        }
        else
        {
			if (!string.IsNullOrEmpty(petConfig.pve_glyphId))
			{
				ret = new GlyphShape[5];
				ret[4] = InfoManagerOf<GlyphInfo>.instance.Get(petConfig.pve_glyphId).shape;
			}
			else
			{
				ret = new GlyphShape[4];
			}
			ret[0] = pet.slot_1;
			ret[1] = pet.slot_2;
			ret[2] = pet.slot_3;
			ret[3] = pet.slot_4;
		}
		return ret;
	}

	public static int GetActiveGlyphSetLevel(this PetSerializedData_v2 pet, bool isPVP, bool isReplay)
	{
		if (!isPVP)
			return pet.pve_glyph_set_lv;
		else
			return pet.pvp_glyph_set_lv;

	}

	/// <summary>
	/// Glyph set level 1 maps to skill index 0. A level of 0 or below, or one past the end of the
	/// mode's skill list, returns null; for example, pvp level 3 with two pvp skills gives null.
	/// </summary>
	public static SkillInfo_v2 GetPetGlyphSetSkill(this PetSerializedData_v2 pet, bool isPVP, bool isReplay)
	{
		var petGlyphSetting = InfoManagerOf<PetGlyphSetting>.instance.Get(pet.pet_id);
		int lvl = pet.GetActiveGlyphSetLevel(isPVP, isReplay) - 1;

		if (lvl >= 0)
		{
			if (isPVP && petGlyphSetting.pvp_skills.Length > lvl)
			{
				return new SkillInfo_v2(PetSerializedData_v2.SkillFromFile(petGlyphSetting.pvp_skills[lvl]));
			}
			else if (!isPVP && petGlyphSetting.pve_skills.Length > lvl)
			{
				return new SkillInfo_v2(PetSerializedData_v2.SkillFromFile(petGlyphSetting.pve_skills[lvl]));
			}
		}
		return null;
	}
}
