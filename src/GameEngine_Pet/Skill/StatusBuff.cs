/*
 * Defines the status effects that sit on a pet during battle and the hooks the battle code calls
 * on them. Every effect derives from Status_Buff, which holds the owning core and pet, the
 * positive/negative flags set in Setup, and default no-op hooks for moves, rounds, attacks, heals
 * and removal. StatusLimit adds a countdown measured in rounds, moves or other units; ticking it
 * to zero ends and deactivates the effect. The subclasses return stat deltas (attack, HP,
 * recovery, damage to matching targets), extra moves, cooldown changes or rune replacement, or
 * rewrite a BattleAbility in place. Each class builds a localized description and adds its own
 * keys to the JSON written by WriteFull.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
/// <summary>
/// Base of every effect: Setup must run before the hooks, since they use core and pet. The
/// int-returning hooks return 0 here, and the description and icon fall back to the affect data and
/// defaultIcon.
/// </summary>
[System.Serializable]
public abstract class Status_Buff
{
	public bool isEffect = true;
	public CoreGameSystem core;
	public Pet pet;
	public bool isPassive;
	public bool isLimitedPassive;
	public bool isPositive;
	public bool putIntoPositive;
	public bool isNegative;
	public bool isEnd;
	public bool dontRemove;
	public bool couldNotRemoveBySkill;
	public bool JustAdd;
	public bool readyDisplayed;
	public bool hitAndRemove;

	/// <summary>
	/// Set on creation and cleared after the first move or round end, so StatusLimit skips the tick
	/// for the step in which the effect was applied.
	/// </summary>
	public bool FirstMove = true;
	public bool FirstRound = true;
	public Pet buffCaster;
	public bool showOnDetail = true;
	public bool showRemain = true;
	/// <summary>
	/// Counts AfterPetAction calls on this effect; the base class only increments it.
	/// </summary>
	protected int petActionCount;
	public bool isCountdown;

	public string id = string.Empty;
	public int affectId;
	public bool isGlyphEffect = false;

	/// <summary>
	/// Maps a block color to its localized target name; any other BlockType gives an empty string.
	/// </summary>
	protected static string GetBlockName(BlockType type)
	{
		switch(type){
		case BlockType.COLOR_RED: return Localization.Get("pet_target_fire");
		case BlockType.COLOR_BLUE: return Localization.Get("pet_target_water");
		case BlockType.COLOR_GREEN: return Localization.Get("pet_target_wind");
		case BlockType.COLOR_YELLOW: return Localization.Get("pet_target_storm");
		case BlockType.COLOR_DARK: return Localization.Get("pet_target_dark");
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Codes 1 to 4 pick a side (my side, enemy, both, self); any other value gives an empty
	/// string, so the caller's text simply omits it.
	/// </summary>
	protected static string GetFName(int f)
	{
		switch(f){
		case 1: return Localization.Get("buff_target_myside");
		case 2: return Localization.Get("buff_target_enemy");
		case 3: return Localization.Get("buff_target_both");
		case 4: return Localization.Get("buff_target_self");
		}
		return string.Empty;
	}

	/// <summary>
	/// Codes 1 to 5 pick a target scope (single, team, two random, three random, self); any other
	/// value gives an empty string.
	/// </summary>
	protected static string GetMName(int m)
	{
		switch(m){
		case 1: return Localization.Get("buff_target_single");
		case 2: return Localization.Get("buff_target_team");
		case 3: return Localization.Get("buff_target_rand2");
		case 4: return Localization.Get("buff_target_rand3");
		case 5: return Localization.Get("buff_target_self");
		}
		return string.Empty;
	}

	public virtual int GetCriticalRate()
	{
		return 0;
	}

	/// <summary>
	/// Built from affectId on first use and then reused, so changing affectId after the first
	/// GetBuffAffect call does not change the data returned.
	/// </summary>
	private SkillAffectBuff_v2 affectData = null;
	public SkillAffectBuff_v2 GetBuffAffect()
	{
		if (affectData == null) {
			affectData = new SkillAffectBuff_v2 (affectId);
		}
		return affectData;
	}

	private string _buffIcon = string.Empty;
	/// <summary>
	/// While no icon has been assigned, the getter picks the positive or negative default from
	/// isPositive as it is at read time, so flags changed after Setup still change the icon.
	/// </summary>
	protected string defaultIcon
	{
		get{
			if(string.IsNullOrEmpty(_buffIcon)){
				if(isPositive)
					return "s1";
				else
					return "s2";
			}
			return _buffIcon;
		}
		set{
			_buffIcon = value;
		}
	}

	public virtual string GetIcon()
	{
		return defaultIcon;
	}

	public virtual string GetDescription()
	{
		return GetBuffAffect().Description;
	}

	public virtual string GetBubbleDesc()
	{
		return GetDescription();
	}

	public virtual string GetDetailDesc()
	{
		return GetDescription();
	}

	public virtual string GetTurnRemain()
	{
		return string.Empty;
	}

	/// <summary>
	/// Passive effects count as not positive by default; subclasses override this with their own
	/// sign rule.
	/// </summary>
	public virtual bool checkIsPositive()
	{
		return !isPassive;
	}

	/// <summary>
	/// isNegative is always set to the complement of isPositive here, and subclasses that force the
	/// flags do so after calling this base Setup.
	/// </summary>
	public virtual void Setup(CoreGameSystem core, Pet pet, bool passive = false)
	{
		this.core = core;
		this.pet = pet;
		this.isPassive = passive;
		this.isPositive = checkIsPositive();
		this.isNegative = !isPositive;
	}
	
	/// <summary>
	/// act and pass are written as complements of isPassive, and type is the short runtime class
	/// name; subclasses call this first and then add their own keys.
	/// </summary>
	public virtual void WriteFull(BattleBuffWriter writer)
	{
		writer["id"] = new JSONData(id);
		writer["type"] = this.GetType().Name;
		writer["act"] = new JSONData(!isPassive);
		writer["pass"] = new JSONData(isPassive);
		writer["pos"] = new JSONData(isPositive);
		writer["neg"] = new JSONData(isNegative);
	}

	/// <summary>
	/// Reflects over every public field of the runtime type and stores each value as its ToString
	/// text under "fields". Unlike WriteFull, type is the full class name. An exception stops the
	/// write without rethrowing, and keys written before it stay in the writer.
	/// </summary>
	public void WriteReflect(BattleBuffWriter writer)
	{
		try{
			Type buffType = this.GetType();
			writer["type"] = buffType.FullName;
			JSONNode fields = JSONNode.Parse("{}");
			var infos = buffType.GetFields();
			foreach(var info in infos){
				fields[info.Name] = new JSONData(Convert.ToString(info.GetValue(this)));
			}
			writer["fields"] = fields;
		}
		catch{
		}
	}

	public virtual void Read(BattleBuffReader reader)
	{
	}

	/// <summary>
	/// The icon is shown only on the first activation, tracked by readyDisplayed. A deactivation
	/// after that rebuilds the pet's icon list. The requested state is stored in isEffect and
	/// returned.
	/// </summary>
	public virtual bool ActiveBuff(bool active = true)
	{
		if(active && !readyDisplayed)
		{
			readyDisplayed = true;
			pet.ShowBuff(this, "");
		}
		if(readyDisplayed && !active)
			pet.rebuildBuffIcons();
		return isEffect = active;
	}

	public virtual void LetsDestroyBlocks(List<Block> stack, int combo = 0, bool isTrigger=false)
	{
	}
	
	public virtual void DestroyBlocksFinished() 
	{
	}

	public virtual void WhenAddBuff(Status_Buff buff)
	{
	}

	public virtual void WhenAcceptBuff(Status_Buff other)
	{
	}

	public virtual void WhenMoveStart()
	{
	}

	public virtual void WhenMoveEnd()
	{
	}

	public virtual void WhenRoundEnd()
	{
	}

	public virtual void BeforeRemove()
	{
	}

	/// <summary>
	/// The pet argument is not used here; every call increments the counter, whichever pet acted.
	/// </summary>
	public virtual void AfterPetAction(Pet pet)
	{
		petActionCount++;
	}

	public virtual void BeforePetAction(Pet pet)
	{
	}

	public virtual void AfterSkill()
	{
	}

	public virtual void BeforeAttackFlow()
	{
	}

	public virtual void AfterAttackEnd()
	{
	}

	public virtual void AfterAttackFlow()
	{
	}

	public virtual int BeforeAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
	{
		return 0;
	}

	public virtual int AfterAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
	{
		return 0;
	}
	
	public virtual int BeforeCriticalDamage(Pet attacker, Pet hitter)
	{
		return 0;
	}

	public virtual int AfterCriticalDamage(Pet attacker, Pet hitter, int damage, float criticalMultiplier, bool isSkill)
	{
		return 0;
	}
	
	public virtual int AfterBlockDamage(Pet attacker, Pet hitter, int damage, float blockMultiplier, bool isSkill)
	{
		return 0;
	}

	public virtual int AfterCriticaled(Pet attacker, Pet hitter, int damage, float criticalMultiplier, bool isSkill)
	{
		return 0;
	}

	public virtual int AfterBlocked(Pet attacker, Pet hitter, int damage, float blockMultiplier, bool isSkill)
	{
		return 0;
	}

	/// <summary>
	/// For a hitAndRemove effect, any attack by the owner deactivates it and sets isEnd, so it
	/// lasts for a single hit.
	/// </summary>
	public virtual void AfterAttack(Pet attacker, bool isSkill)
	{
		if (hitAndRemove) {
			ActiveBuff (false);
			isEnd = true;
		}
	}

	public virtual void SomeoneDead(Pet who) {
	}

	public virtual void BeforeReflect(Pet pet, ref int damage) {
	}

	public virtual void AfterReflect(Pet pet, int damage) {
	}

	/// <summary>
	/// Player pets are healed through healOnPlayer and all others through healOnPet.
	/// </summary>
	public virtual void GiveHeal(Pet who, int heal) {
		if(who.IsPlayer)
		{
			core.healOnPlayer(heal, who);
		}
		else 
		{
			core.healOnPet(heal, who, true, true);
		}
	}

	/// <summary>
	/// Does nothing for a null target or for zero or negative damage. Otherwise it applies and
	/// displays the damage with this effect's pet as the source and adds it to the battle's damage
	/// total. Against an enemy in a guild boss battle it also reports the hit to the boss, and then
	/// runs the lose check.
	/// </summary>
	public virtual void GiveDamage(Pet who, int damage) {
		if(who != null && damage > 0)
		{
			core.damageOnPet(pet, who, damage, true, true);
			core.displayDamage(who, damage, true, false, false, false);

			core.Mode.damageInBattle.Value += damage;

			if(core.IsGuildBoss && who.IsEnemy) {
				var jsonDamage = core.Boss_DamageJson(who, damage, false);
				core.Boss_Damage(jsonDamage);
			}

			core.CheckLose();
		}
	}

	/// <summary>
	/// Light of darkness attack.
	/// </summary>
	/// <param name="who">Who.</param>
	/// <param name="damage">Damage.</param>
	public virtual void DarkAttack(Pet who, int damage) {
		// 축석일때는 스킵.
		if (core.Mode.isEasterRound) {
			return;
		}

		// Play and god-skill casting stay locked while the effect animates; the callback unlocks
		// them and only then applies the damage, so the hit lands after the effect finishes.
		core._canPlay = false;
		core.canCastGodSkill = false;
		core.Effect_DarkAttack(who.IsPlayer, delegate() {
			core._canPlay = true;
			core.canCastGodSkill = true;
			GiveDamage(who, damage);
		});
	}

	public virtual int BeforeHeal(Pet pet, int heal) {
		return 0;
	}

	public virtual int AfterHeal(Pet pet, int heal) {
		return 0;
	}

	/// <summary>
	/// A negative cd means use the pet's current cooldown. Player pets update their battle icon,
	/// except in quick PVP mode, and always recheck skill readiness. Other pets update the turn
	/// label only when they have a skill.
	/// </summary>
	protected virtual void UpdatePetCD(int cd=-1) {
		if(cd < 0) cd = pet.GetSkillCD();
		if(pet.IsPlayer)
		{
			// 퀵배틀일땐 스킵
			if (!core.m_IsQuickPVPMode) {
				pet.battleIcon.SetSkillCDValue(cd, pet.GetSkillMaxCD(true));
			}

			core.checkPlayerPetsSkillReady(pet);
		}
		else 
		{
			if (pet.runtimeSkill.HasSkill)
			{
				pet._skillTurnLabel.text = cd.ToString();
			}
		}
	}

	/// <summary>
	/// Turns value v in unit u into a delta on factor. Unit 1 is a percent: v 10 on factor 200
	/// gives 20. Unit 2 is a multiplier where only the part above 1 counts: v 1.5 on 200 gives 100.
	/// Unit 3 is a flat v. Any other unit gives 0.
	/// </summary>
	public virtual float CalcVU(float v, int u, float factor) {
		if(u == 1)
		{
			return (factor * v / 100);
		}
		else if(u == 2) 
		{
			return (factor * (v - 1));
		}
		else if(u == 3)
		{
			return v;
		}
		return 0;
	}

	/// <summary>
	/// Same as CalcVU except unit 2 returns the whole product: v 1.5 on factor 200 gives 300
	/// instead of 100.
	/// </summary>
	public virtual float CalcVUHeal(float v, int u, float factor) {
		if(u == 1)
		{
			return (factor * v / 100);
		}
		else if(u == 2) 
		{
			return (factor * v);
		}
		else if(u == 3)
		{
			return v;
		}
		return 0;
	}

	/// <summary>
	/// Formats v with the localized percent, multiple or constant template for units 1 to 3; any
	/// other unit gives an empty string.
	/// </summary>
	public virtual string DescVU(float v, int u) {
		string desc = string.Empty;
		if(u == 1)
		{
			desc = Localization.Format("buff_percent",v);
		}
		else if(u == 2) 
		{
			desc = Localization.Format("buff_multiple",v);
		}
		else if(u == 3)
		{
			desc = Localization.Format("buff_constpoint",v);
		}
		return desc;
	}

	/// <summary>
	/// Only Round and Move units produce text; every other unit gives an empty string.
	/// </summary>
	public virtual string UnitVU(int v, SkillConditionUnit u) {
		string desc = string.Empty;
		if(u == SkillConditionUnit.Round)
		{
			desc = Localization.Format("unit_round",v);
		}
		else if(u == SkillConditionUnit.Move) 
		{
			desc = Localization.Format("unit_move",v);
		}
		return desc;
	}
}

/// <summary>
/// Changes the pet's maximum skill cooldown by incCD through GetCD. Activating it clamps the
/// current cooldown to the new maximum.
/// </summary>
[Serializable]
public class Status_MaxCD : Status_Buff
{
	public int incCD = 0;
	/// <summary>
	/// The clamp runs only when the base activation returns true; the return value here is false
	/// whether or not the buff was activated.
	/// </summary>
	public override bool ActiveBuff(bool active)
	{
		if(base.ActiveBuff(active)) {
			CheckOver();
		}
		return false;
	}
	public override void WriteFull(BattleBuffWriter writer) {
		base.WriteFull(writer);
		writer["cd"] = new JSONData(incCD);
	}
	/// <summary>
	/// If the current cooldown is above the maximum it is lowered to it, for example 7 with a
	/// maximum of 5 becomes 5. The value is then written back and shown.
	/// </summary>
	public void CheckOver() {
		int cd = pet.GetSkillCD();
		int max = pet.GetSkillMaxCD(true);
		if(cd > max) cd = max;
		pet.SetSkillCD(cd);
		UpdatePetCD(cd);
	}
	/// <summary>
	/// Adds incCD to the cooldown passed in: 5 with incCD -2 gives 3.
	/// </summary>
	public virtual int GetCD(int cd)
	{
		return cd + incCD;
	}
	public override string GetDescription()
	{
		// The sign is written explicitly: -2 gives "-2", 3 gives "+3" and 0 gives "+0".
		string increaseCDText = (incCD < 0 ? "-" : "+") + Mathf.Abs (incCD);
		return Localization.Format ("buff_cd_add", increaseCDText);
	}
}

/// <summary>
/// Effect with a remaining count in unit when. Moves and rounds tick it down through the end hooks,
/// skipping the first one, and reaching zero ends the effect.
/// </summary>
[Serializable]
public abstract class StatusLimit : Status_Buff
{
	public SkillConditionUnit when;
	public SecretInt remain = 1;

	/// <summary>
	/// Only Round, Count, Wave and Move have remaining-count text; Battle returns empty before the
	/// switch, and every other unit also returns empty.
	/// </summary>
	public override string GetTurnRemain ()
	{
		if(when == SkillConditionUnit.Battle)
			return string.Empty; // 전투로 지급시 스크립트에서 안보여짐!

		switch(when){
		case SkillConditionUnit.Unknown:
			break;
		case SkillConditionUnit.Round:
			return Localization.Format("buff_remain_round", GetRemain());
		case SkillConditionUnit.Time:
			break;
		case SkillConditionUnit.BlockCount:
			break;
		case SkillConditionUnit.PetCount:
			break;
		case SkillConditionUnit.Point:
			break;
		case SkillConditionUnit.Count:
			return Localization.Format("buff_remain_times", GetRemain());
		case SkillConditionUnit.Wave:
			return Localization.Format("buff_remain_wave", GetRemain());
		case SkillConditionUnit.Battle:
			break;
		case SkillConditionUnit.Move:
			return Localization.Format("buff_remain_move", GetRemain());
		default:
			break;
		}
		return string.Empty;
	}

	/// <summary>
	/// The int is cast straight to SkillConditionUnit without a range check.
	/// </summary>
	public void SetTiming(int v, int u)
	{
		SetTiming(v, (SkillConditionUnit)u);
	}

	public void SetTiming(int v, SkillConditionUnit u)
	{
		this.when = u;
		SetRemain(v);
	}

	public virtual int GetRemain()
	{
		return remain;
	}

	/// <summary>
	/// Takes effect only for non-passive or limited-passive effects, so plain passives never count
	/// down. Negative values are stored as 0, and reaching 0 marks the effect ended, turns it off
	/// and deactivates it.
	/// </summary>
	public virtual void SetRemain(int remain)
	{
		if(!isPassive || isLimitedPassive){
			if(remain < 0) remain = 0;
			this.remain.Value = remain;
			if(remain <= 0){
				isEnd = true;
				isEffect = false;
				ActiveBuff(false);
			}
		}
	}

	public override void WhenMoveStart()
	{
		base.WhenMoveStart();
	}

	public override void WhenMoveEnd()
	{
		base.WhenMoveEnd();
		// With remain 2 in moves, the first move end only clears FirstMove, the second sets 1 and
		// the third sets 0 and ends the effect.
		if(when == SkillConditionUnit.Move && !FirstMove)
		{
			int r = GetRemain() - 1;
			if(r < 0) r = 0;
			SetRemain(r);
		}
		FirstMove = false;
	}

	public override void WhenRoundEnd()
	{
		base.WhenRoundEnd();
		// Rounds follow the same rule as moves: the round the effect arrives in is not counted.
		if(when == SkillConditionUnit.Round && !FirstRound)
		{
			int r = GetRemain() - 1;
			if(r < 0) r = 0;
			SetRemain(r);
		}
		FirstRound = false;
	}
}

/// <summary>
/// Adds extra moves, or removes them when extra is negative.
/// </summary>
[Serializable]
public class Status_Move : StatusLimit
{
	public SecretInt extra = 0;

	public override void Setup(CoreGameSystem core, Pet pet, bool passive)
	{
		base.Setup(core, pet, passive);
		// Zero extra counts as negative, and the icon follows the sign of extra rather than the
		// result of checkIsPositive.
		isPositive = extra > 0;
		isNegative = !isPositive;
		defaultIcon = isPositive ? "s3" : "s4";
	}

	public override string GetIcon()
	{
		if(isPositive)
			return "s3";
		else
			return "s4";
	}

	public int GetExtraMove()
	{
		return extra;
	}
	
	public override string GetDescription()
	{
		if(extra > 0)
			return Localization.Format("buff_move_inc", extra);
		else
			return Localization.Format("buff_move_dec", extra);
	}

	public override void WriteFull(BattleBuffWriter writer) {
		base.WriteFull(writer);
		writer["move"] = new JSONData(GetExtraMove());
	}
}

[Serializable]
public class Status_Combo : StatusLimit
{
	public int eachCombo = 1;
	protected string defaultIcon = "s1";

	public virtual void BuffCombo(int combo)
	{
	}
}

/// <summary>
/// Overrides the block type of a pet; the base class returns the type it is given.
/// </summary>
[Serializable]
public class StatusPetProperty : StatusLimit
{
	public virtual BlockType GetProperty(Pet pet, BlockType type)
	{
		return type;
	}

	/// <summary>
	/// Always reports the fixed property, whatever type or pet is passed in. checkIsPositive
	/// returns false, so it is flagged negative.
	/// </summary>
	[Serializable]
	public class Replace : StatusPetProperty
	{
		public BlockType property;

		public override bool checkIsPositive()
		{
			return false;
		}

		public override BlockType GetProperty(Pet pet, BlockType type)
		{
			return property;
		}

		public override string GetDescription()
		{
			return Localization.Format("buff_rune_change", Block.GetBlockName(property));
		}

		public override string GetIcon()
		{
			return "s4";
		}

		public override void WriteFull(BattleBuffWriter writer)
		{
			base.WriteFull(writer);
			writer["p"] = new JSONData((int)property);
		}
	}
}
[Serializable]
public class StatusHPMax : StatusLimit
{
	public float extraPercent;

	/// <summary>
	/// extraPercent is applied as a fraction: 0.2 on a maximum of 1000 gives 200.
	/// </summary>
	internal float GetExtraHP(float max)
	{
		return max * extraPercent;
	}

	public override string GetDescription()
	{
		return string.Format(Localization.Get("buff_hp") + Localization.Get("buff_inc") + Localization.Get("buff_percent"), extraPercent);
	}

	protected string defaultIcon = "s3";
}

[Serializable]
public class BuffAbility : StatusLimit
{
	public BuffAbility ()
	{
		affectId = 9;
	}

	/// <summary>
	/// Values start at 1, matching the integer written under "which".
	/// </summary>
	public enum Which
	{
		Attack = 1,
		HP,
		Recovery,
		All,
		MaxHP,
	}
	public Which whichAbility = Which.Attack;
	public SecretFloat v = 0f;
	public SecretInt u = 1;

	public override bool checkIsPositive()
	{
		return v > 0f;
	}

	/// <summary>
	/// Returns a delta for Attack or All only, computed with CalcVU; for other abilities it gives
	/// 0.
	/// </summary>
	public virtual float GetAttack(float atk, BlockType blk = BlockType.ANY_COLOR)
	{
		if(whichAbility == Which.All || whichAbility == Which.Attack) {
			return CalcVU(v, u, atk);
		}
		return 0;
	}

	public virtual void ForceAttack(ref float atk, BlockType blk = BlockType.ANY_COLOR)
	{
	}

	public virtual float GetHp(float hp)
	{
		if(whichAbility == Which.All || whichAbility == Which.HP) {
			return CalcVU(v, u, hp);
		}
		return 0;
	}
	
	public virtual float GetRecovery(float heal)
	{
		if(whichAbility == Which.All || whichAbility == Which.Recovery) {
			return CalcVU(v, u, heal);
		}
		return 0;
	}
	
	public virtual void ForceRecovery(ref float heal)
	{
	}

	/// <summary>
	/// Only Attack, HP and Recovery have names; All and MaxHP give an empty string.
	/// </summary>
	public static string AbilityName(Which what)
	{
		switch(what){
		case Which.Attack: return Localization.Get("buff_atk");
		case Which.HP: return Localization.Get("buff_hp");
		case Which.Recovery: return Localization.Get("buff_rev");
		}
		return string.Empty;
	}

	public override string GetDescription()
	{
		string ab = AbilityName(whichAbility);
		string incdec = string.Empty;

		// Both flags agreeing means they were never set consistently, so they are rebuilt from the
		// sign of v. A v of 0 ends up negative.
		if(isPositive == isNegative){
			isPositive = v.Value.CompareTo(0) > 0;
			isNegative = !isPositive;
		}

		if(isPositive)
		{
			incdec = Localization.Get("buff_inc");
		}
		if(isNegative)
		{
			incdec = Localization.Get("buff_dec");
		}
		return ab + incdec + DescVU((float)v, (int)u);
	}

	/// <summary>
	/// Forces the positive flags and the s1 icon whatever the sign of v.
	/// </summary>
	[Serializable]
	public class Up : BuffAbility
	{
		public override void Setup(CoreGameSystem core, Pet pet, bool passive)
		{
			base.Setup(core, pet, passive);
			this.showOnDetail = true;
			isPositive = true;
			isNegative = false;
			defaultIcon = "s1";
		}
	}

	[Serializable]
	public class Down : BuffAbility
	{
		/// <summary>
		/// Forces the negative flags and the s2 icon, and the getters below negate the base delta.
		/// A positive v therefore lowers the stat: v 10 in percent on attack 200 gives -20.
		/// </summary>
		public override void Setup(CoreGameSystem core, Pet pet, bool passive)
		{
			base.Setup(core, pet, passive);
			this.showOnDetail = true;
			isPositive = false;
			isNegative = true;
			defaultIcon = "s2";
		}
		public override string GetIcon()
		{
			return "s2";
		}

		public override float GetAttack(float atk, BlockType blk = BlockType.ANY_COLOR)
		{
			return base.GetAttack(atk, blk) * -1;
		}

		public override float GetHp(float hp)
		{
			return base.GetHp(hp) * -1;
		}
		
		public override float GetRecovery(float heal)
		{
			return base.GetRecovery(heal) * -1;
		}
	}

	public override void WriteFull(BattleBuffWriter writer) {
		base.WriteFull(writer);
		writer["which"] = new JSONData(((int)whichAbility));
		// v is written with at least one decimal and at most three: 2 gives "2.0" and 0.12345
		// gives "0.123".
		writer["v"] = new JSONData(v.Value.ToString("0.0##"));
		writer["u"] = new JSONData(u.Value);
	}
}

[Serializable]
public abstract class TransAbility : StatusLimit
{
	/// <summary>
	/// Only Attack, HP and Recovery are handled by Calc; with All or MaxHP as the source nothing is
	/// read, so nothing moves.
	/// </summary>
	public BuffAbility.Which from, to;

	public class Transfer : TransAbility
	{
		/// <summary>
		/// Moves the whole source stat into the target and zeroes the source: atk 100 and hp 500
		/// moved from Attack to HP give atk 0 and hp 600. With from equal to to, the stat is zeroed
		/// and then added back, so it is unchanged.
		/// </summary>
		public override void Calc(BattleAbility ability)
		{
			base.Calc(ability);

			float fromAbility = 0;
			switch(this.from){
			case BuffAbility.Which.Attack: fromAbility = ability.atk; ability.atk = 0; break;
			case BuffAbility.Which.HP: fromAbility = ability.hp; ability.hp = 0; break;
			case BuffAbility.Which.Recovery: fromAbility = ability.rhp; ability.rhp = 0; break;
			}
			switch(this.to){
			case BuffAbility.Which.Attack: ability.atk += fromAbility; break;
			case BuffAbility.Which.HP: ability.hp += fromAbility; break;
			case BuffAbility.Which.Recovery: ability.rhp += fromAbility; break;
			}
		}

		public override string GetDescription()
		{
			return Localization.Format("buff_ability_transfer", BuffAbility.AbilityName(from), BuffAbility.AbilityName(to));
		}
	}

	public class Swap : TransAbility
	{
		public override void Calc(BattleAbility ability)
		{
			base.Calc(ability);

			// Both values are read before either is written; writing first would copy one value
			// into both stats. atk 100 and hp 500 become atk 500 and hp 100.
			float fromAbility = 0;
			float toAbility = 0;

			switch(this.from){
			case BuffAbility.Which.Attack: fromAbility = ability.atk; break;
			case BuffAbility.Which.HP: fromAbility = ability.hp; break;
			case BuffAbility.Which.Recovery: fromAbility = ability.rhp; break;
			}
			switch(this.to){
			case BuffAbility.Which.Attack: toAbility = ability.atk; break;
			case BuffAbility.Which.HP: toAbility = ability.hp; break;
			case BuffAbility.Which.Recovery: toAbility = ability.rhp; break;
			}
			switch(this.from){
			case BuffAbility.Which.Attack: ability.atk = toAbility; break;
			case BuffAbility.Which.HP: ability.hp = toAbility; break;
			case BuffAbility.Which.Recovery: ability.rhp = toAbility; break;
			}
			switch(this.to){
			case BuffAbility.Which.Attack: ability.atk = fromAbility; break;
			case BuffAbility.Which.HP: ability.hp = fromAbility; break;
			case BuffAbility.Which.Recovery: ability.rhp = fromAbility; break;
			}
		}

		public override string GetDescription()
		{
			return Localization.Format("buff_ability_swap", BuffAbility.AbilityName(from), BuffAbility.AbilityName(to));
		}
	}

	public class Stacked : TransAbility
	{
		/// <summary>
		/// Adds the source stat to the target without clearing the source: atk 100 and hp 500
		/// stacked from Attack to HP give atk 100 and hp 600.
		/// </summary>
		public override void Calc(BattleAbility ability)
		{
			base.Calc(ability);

			float fromAbility = 0;

			switch(this.from){
			case BuffAbility.Which.Attack: fromAbility = ability.atk; break;
			case BuffAbility.Which.HP: fromAbility = ability.hp; break;
			case BuffAbility.Which.Recovery: fromAbility = ability.rhp; break;
			}
			switch(this.to){
			case BuffAbility.Which.Attack: ability.atk += fromAbility; break;
			case BuffAbility.Which.HP: ability.hp += fromAbility; break;
			case BuffAbility.Which.Recovery: ability.rhp += fromAbility; break;
			}
		}

		public override string GetDescription()
		{
			return Localization.Format("buff_ability_stack", BuffAbility.AbilityName(from), BuffAbility.AbilityName(to));
		}
	}

	public class Comparer : IComparer<TransAbility>
	{
		/// <summary>
		/// Sorts Transfer ahead of Swap; every other pair compares equal, which leaves their
		/// relative order to the sort.
		/// </summary>
		public int Compare(TransAbility x, TransAbility y)
		{
			if(x is Transfer && y is Swap)
				return -1;
			if(x is Swap && y is Transfer)
				return 1;
			return 0;
		}
	}

	/// <summary>
	/// Every stat transfer is flagged positive regardless of passive state.
	/// </summary>
	public override void Setup(CoreGameSystem core, Pet pet, bool passive)
	{
		base.Setup(core, pet, passive);
		isPositive = true;
		isNegative = false;
		defaultIcon = "s1";
	}

	public virtual void Calc(BattleAbility ability)
	{
	}

	public override void WriteFull(BattleBuffWriter writer) {
		base.WriteFull(writer);
		writer["f"] = new JSONData(((int)from));
		writer["t"] = new JSONData(((int)to));
	}
}

[Serializable]
public class BuffAttack : BuffAbility
{
	public BuffAttack()
	{
		whichAbility = Which.Attack;
	}

	public BlockType block = BlockType.ANY_COLOR;

	/// <summary>
	/// Left at ANY_COLOR, the bonus goes through the base calculation for every color; otherwise it
	/// does so only when blk matches block.
	/// </summary>
	public override float GetAttack(float atk, BlockType blk = BlockType.ANY_COLOR)
	{
		if(block != BlockType.ANY_COLOR) {
			if(block != blk)
				return 0;
		}
		return base.GetAttack(atk, blk);
	}

	public override void WriteFull(BattleBuffWriter writer) {
		base.WriteFull(writer);
		writer["r"] = new JSONData(((int)block));
	}
}

[Serializable]
public class BuffHeal : BuffAbility
{
	/// <summary>
	/// whichAbility is forced to Recovery after base Setup, so only GetRecovery yields a nonzero
	/// delta.
	/// </summary>
	public override void Setup(CoreGameSystem core, Pet pet, bool passive)
	{
		base.Setup(core, pet, passive);
		whichAbility = Which.Recovery;
	}

	/// <summary>
	/// Positive regardless of v; Down resets the flags after this.
	/// </summary>
	public override bool checkIsPositive()
	{
		return true;
	}

	public class Up : BuffHeal
	{
		public override void Setup(CoreGameSystem core, Pet pet, bool passive)
		{
			base.Setup(core, pet, passive);
			isPositive = true;
			isNegative = false;
		}

		public override float GetRecovery(float heal)
		{
			return base.GetRecovery(heal);
		}
	}

	public class Down : BuffHeal
	{
		public override void Setup(CoreGameSystem core, Pet pet, bool passive)
		{
			base.Setup(core, pet, passive);
			isPositive = false;
			isNegative = true;
		}

		/// <summary>
		/// Negates the base delta: v 10 in percent on a heal of 300 gives -30.
		/// </summary>
		public override float GetRecovery(float heal)
		{
			return -base.GetRecovery(heal);
		}
	}
}

/// <summary>
/// Changes the damage dealt to victims that pass the core's type check on p and clan check on c.
/// Subclasses set the sign flags and limit the change to normal attacks or to skills.
/// </summary>
[Serializable]
public abstract class BuffAttackDamage : StatusLimit
{
	public SecretFloat v = 0;
	public SecretInt u = 1;
	public SecretInt p = 0;
	public SecretInt c = 0;

	/// <summary>
	/// Returns the CalcVU delta on damage only when both checks pass, otherwise 0. For glyph
	/// effects the passive effect is shown each time it applies.
	/// </summary>
	public virtual float GetAttack(Pet victim, float damage, bool isSkill = false)
	{
		if(core.SC_FindTypePet(victim, p) && core.SC_FindClanPet(victim, c))
		{
			if (isGlyphEffect) {
				core.ShowPassiveEffect (pet);
			}

			return CalcVU(v, u, damage);
		}
		return 0;
	}

	public override string GetDescription()
	{
		// The rune name is used only when p is above 0 and the clan name only when c is above 0;
		// otherwise that slot is empty.
		return Localization.Format("buff_to_pet", p > 0 ? Pet.GetRuneName(p) : string.Empty, c > 0 ? Pet.GetClanName(c) : string.Empty) +  Localization.Get("buff_atkdmg");
	}

	public override void WriteFull(BattleBuffWriter writer) {
		base.WriteFull(writer);
		writer["p"] = new JSONData((int)p);
		writer["c"] = new JSONData((int)c);
		writer["v"] = new JSONData(v.Value.ToString("0.0##"));
		writer["u"] = new JSONData((int)u);
	}

	[Serializable]
	public class NormalUp : Up
	{
		/// <summary>
		/// Skill damage gets no change; normal attacks go through the type and clan checks.
		/// </summary>
		public override float GetAttack(Pet victim, float damage, bool isSkill = false)
		{
			if(isSkill)
				return 0;
			return base.GetAttack(victim, damage, isSkill);
		}

		public override void Setup(CoreGameSystem core, Pet pet, bool passive)
		{
			base.Setup(core, pet, passive);
			isPositive = true;
			isNegative = false;
			defaultIcon = "s1";
		}

		public override string GetDescription()
		{
			return base.GetDescription();
		}
	}

	[Serializable]
	public class SkillUp : Up
	{
		/// <summary>
		/// Only skill damage goes through the checks; normal attacks get 0.
		/// </summary>
		public override float GetAttack(Pet victim, float damage, bool isSkill = false)
		{
			if(isSkill == false)
				return 0;
			return base.GetAttack(victim, damage, isSkill);
		}

		public override void Setup(CoreGameSystem core, Pet pet, bool passive)
		{
			base.Setup(core, pet, passive);
			isPositive = true;
			isNegative = false;
			defaultIcon = "s1";
		}

		public override string GetDescription()
		{
			return base.GetDescription();
		}
	}

	[Serializable]
	public class Up : BuffAttackDamage
	{
		public override void Setup(CoreGameSystem core, Pet pet, bool passive)
		{
			base.Setup(core, pet, passive);
			isPositive = true;
			isNegative = false;
			defaultIcon = "s1";
		}

		public override string GetDescription()
		{
			return base.GetDescription() + Localization.Get("buff_inc") + DescVU(v, u);
		}
	}

	[Serializable]
	public class Down : BuffAttackDamage
	{
		/// <summary>
		/// The sign is not applied in GetAttack, which still returns the base delta; only the
		/// flags, icon and description mark it as a decrease.
		/// </summary>
		public override void Setup(CoreGameSystem core, Pet pet, bool passive)
		{
			base.Setup(core, pet, passive);
			isPositive = false;
			isNegative = true;
			defaultIcon = "s2";
		}

		public override string GetDescription()
		{
			return base.GetDescription() + Localization.Get("buff_dec") + DescVU(v, u);
		}
	}
}
}
