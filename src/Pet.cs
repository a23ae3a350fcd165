/*
 * The battle pet: the component on a pet's battle object. It carries the pet's data (PetData, and
 * GodData for the team's god), its battle abilities (Ability plus the separately kept god, guild,
 * bond and data snapshots), its buffs (actives added during battle, passives from skills and
 * glyphs, and the buffs of its fusion skill), the skill and attack cooldowns, and the state the
 * battle code reads back (side, entry round, hidden, targets hit this move). Buffs reshape the
 * numbers: GetAbility applies every BuffAbility, GetProperty every StatusPetProperty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameEngine_Pet;
using GameEngine_Pet.Skill;
using UnityEngine;

public class Pet : MonoBehaviour
{
    public delegate void OnFinished(Pet pet);

    /// <summary>
    /// The pet's active skill at run time: its cooldown counts down per move and extra CD from
    /// glyphs, bonds and buffs shortens or lengthens the maximum.
    /// </summary>
    public class RuntimeSkill
    {
        public SkillInfo_v2 skill;
        public SecretInt cd = 0;
        public SecretInt extraCD = 0;

        public bool HasSkill
        {
            get { return skill != null; }
        }

        public bool IsSkillReady()
        {
            return HasSkill && (int)cd <= 0;
        }

        public int MaxCD
        {
            get { return skill == null ? 0 : Mathf.Max(0, (int)skill.cdMax + (int)extraCD); }
        }

        public void AddExtraCD(int value)
        {
            extraCD.Value = (int)extraCD + value;
            if ((int)cd > MaxCD)
                cd.Value = MaxCD;
        }
    }

    /// <summary>
    /// Control states: set while a negative buff of that kind holds the pet (negative), or while
    /// the pet is immune to it (negativeImmune).
    /// </summary>
    public class NegativeState
    {
        public bool Burning;
        public bool Poisoned;
        public bool Plagued;
        public bool Corruption;
        public bool Darkening;
        public bool Gravity;
        public bool Paralysis;
        public bool Silenced;
        public bool Sleep;
        public bool Taunt;
        public bool IceSeal;
        public bool Restrict;
        public bool Restrict2;

        public void Clear()
        {
            Burning = Poisoned = Plagued = Corruption = Darkening = Gravity = false;
            Paralysis = Silenced = Sleep = Taunt = IceSeal = Restrict = Restrict2 = false;
        }
    }

    [NonSerialized] public CoreGameSystem core;
    public int listIndex;
    public int _tag;
    public int petEntryRound;
    public int petEntryMove;

    [NonSerialized] public PetIconController_v2 battleIcon;
    public GameObject HPBarObject;
    public UISprite hpBarProperty;
    public UISprite _hpBarGuage;
    public UILabel _turnLabel;
    public UILabel _skillTurnLabel;
    public TargetMarker targetMarker;
    public OnFinished Finish;

    public BattleAbility Ability = new BattleAbility();
    public BattleAbility GodAbility = new BattleAbility();
    public PetAbility DataAbility = new PetAbility();
    public PetAbility BaseAbility = new PetAbility();
    public PetAbility GuildAbility = new PetAbility();
    public PetAbility BubbyAbility = new PetAbility();

    public SecretInt AttackCD = 1;
    public SecretInt KeepingDamage = 0;
    public SecretInt DestroyedRune = 0;
    public int attackRune;
    public BlockType displayRune = BlockType.NONE;

    public RuntimeSkill runtimeSkill = new RuntimeSkill();
    public NegativeState negative = new NegativeState();
    public NegativeState negativeImmune = new NegativeState();

    public List<Status_Buff> buffActives = new List<Status_Buff>();
    public List<Status_Buff> buffPassive = new List<Status_Buff>();
    public List<Status_Buff> buffFusion = new List<Status_Buff>();
    public List<DelayedSkill> delaySkill = new List<DelayedSkill>();
    public List<Kizuna.Battle> kizuna = new List<Kizuna.Battle>();
    public bool kizunaOpen;

    public List<float> baseExtra = new List<float>();
    public List<float> buffExtra = new List<float>();
    public Dictionary<Pet, DamageContainer> AttackOnTarget = new Dictionary<Pet, DamageContainer>();
    public Dictionary<string, float> attackList = new Dictionary<string, float>();
    public CurrentRoundAttack CurrentNormalAttack;
    public CurrentRoundAttack CurrentSkillAttack;
    public List<Pet> skill150Targets;
    public BattleSkillWriter skillWriter;

    public bool IsHidden;
    public bool showEffectAfterMoveIn;
    public bool deadWithBoooom;
    public bool wtfJesus;
    public string animationState = string.Empty;
    public bool withEntryAnimation;
    /// <summary>Set while the pet's death animation plays.</summary>
    public bool isDyingAnimating;
    /// <summary>Set while the hit the pet takes is an area attack.</summary>
    public bool AOE;
    public PetSound soundManager = new PetSound();

    /// <summary>The pet's voices, played through the shared SoundManger voice source.</summary>
    public class PetSound
    {
        public void Voice(string path)
        {
            SoundManger.Instance.PlayVoice(path);
        }
    }

    protected bool isEnemy;
    protected PetSerializedData_v2 petData;
    protected GodSerializedData godData;

    public bool IsEnemy
    {
        get { return isEnemy; }
    }

    public bool IsPlayer
    {
        get { return !isEnemy; }
    }

    public bool IsGod
    {
        get { return petData != null && petData.IsGodPet; }
    }

    /// <summary>
    /// Setting the data builds the battle abilities from its stats (HP full) and takes over its
    /// attack cooldown and active skill.
    /// </summary>
    public PetSerializedData_v2 PetData
    {
        get { return petData; }
        set
        {
            petData = value;
            if (value == null)
                return;
            Ability = new BattleAbility();
            Ability.hpMax = (int)value.FullHP;
            Ability.hp = (int)value.CurrentHP;
            Ability.atk = (int)value.Attack;
            Ability.rhp = (int)value.RecoveryHP;
            AttackCD.Value = (int)value.AttackCD;
            runtimeSkill = new RuntimeSkill();
            if (value.ActiveSkills.Count > 0)
            {
                runtimeSkill.skill = value.ActiveSkills[0];
                runtimeSkill.cd.Value = (int)value.ActiveSkills[0].cd;
            }
        }
    }

    public GodSerializedData GodData
    {
        get { return godData; }
        set { godData = value; }
    }

    public void setIsEnemy(bool enemy)
    {
        isEnemy = enemy;
    }

    // ---- abilities ----

    /// <summary>
    /// Own ability plus the god's share, then the effective ability buffs: each BuffAbility adds
    /// its share of the base values (attack for the given element), then the forced values, then
    /// the stat transfers and swaps (transfers first).
    /// </summary>
    public BattleAbility GetAbility(BlockType property = BlockType.ANY_COLOR)
    {
        BattleAbility total = Ability + GodAbility;
        float atk = total.atk, hpMax = total.hpMax, rhp = total.rhp;
        List<BuffAbility> buffs = GetAllBuffs<BuffAbility>().Where(b => b.isEffect && !b.isEnd).ToList();
        foreach (BuffAbility buff in buffs)
        {
            total.atk += buff.GetAttack(atk, property);
            float hp = buff.GetHp(hpMax);
            total.hpMax += hp;
            total.hp += hp;
            total.rhp += buff.GetRecovery(rhp);
        }
        foreach (BuffAbility buff in buffs)
        {
            buff.ForceAttack(ref total.atk, property);
            buff.ForceRecovery(ref total.rhp);
        }
        List<TransAbility> trans = GetAllBuffs<TransAbility>().Where(b => b.isEffect && !b.isEnd).ToList();
        trans.Sort(new TransAbility.Comparer());
        foreach (TransAbility buff in trans)
            buff.Calc(total);
        return total;
    }

    public float GetHP()
    {
        return Ability.hp;
    }

    public void setHP(float hp)
    {
        Ability.hp = Mathf.Clamp(hp, 0f, Mathf.Max(hp, GetMaxHP(true)));
    }

    public float GetMaxHP(bool withBuff = false)
    {
        return withBuff ? GetAbility().hpMax : Ability.hpMax + GodAbility.hpMax;
    }

    public float GetAttack(bool withBuff = false, BlockType property = BlockType.ANY_COLOR)
    {
        return withBuff ? GetAbility(property).atk : Ability.atk + GodAbility.atk;
    }

    public float GetRHP(bool withBuff = false)
    {
        return withBuff ? GetAbility().rhp : Ability.rhp + GodAbility.rhp;
    }

    public bool IsDead()
    {
        return Ability.hp <= 0f;
    }

    public bool IsAlive()
    {
        return !IsDead();
    }

    public bool InBattle()
    {
        return gameObject.activeInHierarchy && !IsHidden && IsAlive();
    }

    /// <summary>
    /// The pet's element: its first property, changed by property buffs when withBuff is set.
    /// The result is kept as displayRune.
    /// </summary>
    public BlockType GetProperty(bool withBuff = false)
    {
        BlockType type = BlockType.NONE;
        if (petData != null && petData.PropertyList != null && petData.PropertyList.Count > 0)
            type = (BlockType)petData.PropertyList[0].ID;
        if (withBuff)
        {
            foreach (StatusPetProperty buff in GetAllBuffs<StatusPetProperty>())
            {
                if (buff.isEffect)
                    type = buff.GetProperty(this, type);
            }
        }
        displayRune = type;
        return type;
    }

    public PetClan GetClan()
    {
        if (petData != null && petData.ClanList != null && petData.ClanList.Count > 0)
            return petData.ClanList[0];
        return new PetClan(0, string.Empty);
    }

    // ---- skill cooldown ----

    /// <summary>The turns until the active skill is ready; a pet without one is never ready (99, a skill's unset cooldown).</summary>
    public int GetSkillCD()
    {
        return runtimeSkill.HasSkill ? Mathf.Max(0, (int)runtimeSkill.cd) : 99;
    }

    public int GetSkillMaxCD(bool withBuff = true)
    {
        return runtimeSkill.MaxCD;
    }

    public void SetSkillCD(int cd)
    {
        runtimeSkill.cd.Value = Mathf.Clamp(cd, 0, Mathf.Max(cd, 0));
    }

    /// <summary>
    /// Delays (positive) or hastens (negative) the skill; the cooldown never drops below zero
    /// and, when capped, never rises above the maximum. Returns the new cooldown.
    /// </summary>
    public int IncSkillCD(int value, bool capAtMax = true)
    {
        int cd = GetSkillCD() + value;
        if (capAtMax)
            cd = Mathf.Min(cd, GetSkillMaxCD(true));
        SetSkillCD(Mathf.Max(0, cd));
        return GetSkillCD();
    }

    public void RestoreSkillCD()
    {
        SetSkillCD(GetSkillMaxCD(true));
    }

    // ---- buffs ----

    public List<T> GetAllBuffs<T>(bool withAppendBuff = true, bool withPassiveSkillBuff = true, bool withFusionSkillBuff = true) where T : class
    {
        List<T> list = new List<T>();
        if (withAppendBuff)
            list.AddRange(buffActives.OfType<T>());
        if (withPassiveSkillBuff)
            list.AddRange(buffPassive.OfType<T>());
        if (withFusionSkillBuff)
            list.AddRange(buffFusion.OfType<T>());
        return list;
    }

    /// <summary>
    /// pets false leaves out the buffs that come from the pet's own skills (passive and fusion).
    /// </summary>
    public List<T> GetAllBuffs<T>(bool pets) where T : class
    {
        return GetAllBuffs<T>(true, pets, pets);
    }

    public bool AnyBuff<T>(bool withAppendBuff = true, bool withPassiveSkillBuff = true, bool withFusionSkillBuff = true, Func<T, bool> where = null) where T : class
    {
        List<T> list = GetAllBuffs<T>(withAppendBuff, withPassiveSkillBuff, withFusionSkillBuff);
        return where == null ? list.Count > 0 : list.Any(where);
    }

    public bool AnyBuff<T>(bool hasIt) where T : class
    {
        return GetAllBuffs<T>().Count > 0 == hasIt;
    }

    public bool HaveCasterAndAffect(Pet caster, int affectId)
    {
        return buffActives.Any(b => b.buffCaster == caster && b.affectId == affectId);
    }

    /// <summary>
    /// Passive buffs go to the passive list, others to the active list; every held buff hears of
    /// the new one, and it is shown when asked.
    /// </summary>
    public void AddBuff(Status_Buff buff, bool show = true, bool notify = true)
    {
        if (buff == null)
            return;
        buff.pet = this;
        if (notify)
        {
            foreach (Status_Buff other in GetAllBuffs<Status_Buff>())
                other.WhenAddBuff(buff);
        }
        if (buff.isPassive)
            buffPassive.Add(buff);
        else
            buffActives.Add(buff);
        buff.JustAdd = true;
        CheckBuffStatus();
        if (show)
            ShowBuff(buff, string.Empty);
    }

    public void AddBuffPassive(Status_Buff buff)
    {
        if (buff == null)
            return;
        buff.pet = this;
        buffPassive.Add(buff);
        CheckBuffStatus();
    }

    public void RemoveBuff(Status_Buff buff)
    {
        if (buffActives.Remove(buff) || buffPassive.Remove(buff) || buffFusion.Remove(buff))
        {
            CheckBuffStatus();
            rebuildBuffIcons();
        }
    }

    /// <summary>
    /// Takes ended buffs off the pet, then each hears BeforeRemove once. They leave the lists
    /// first, so a hook that ends its partner and calls this again (Buff75) finds only the partner.
    /// </summary>
    public void RemoveEndedBuffs()
    {
        List<Status_Buff> ended = buffActives.Where(b => b.isEnd).ToList();
        ended.AddRange(buffPassive.Where(b => b.isEnd && !b.dontRemove));
        if (ended.Count == 0)
            return;
        buffActives.RemoveAll(b => b.isEnd);
        buffPassive.RemoveAll(b => b.isEnd && !b.dontRemove);
        foreach (Status_Buff buff in ended)
            buff.BeforeRemove();
        CheckBuffStatus();
        rebuildBuffIcons();
    }

    /// <summary>
    /// Takes off every removable control debuff (the ones that stop the pet acting) and returns them.
    /// </summary>
    public List<BuffNegative> RemoveControlBuffs()
    {
        List<BuffNegative> removed = buffActives.OfType<BuffNegative>().Where(b => BuffNegative.IsControlBuff(b)).ToList();
        foreach (BuffNegative buff in removed)
            buffActives.Remove(buff);
        CheckBuffStatus();
        rebuildBuffIcons();
        return removed;
    }

    /// <summary>
    /// Recomputes the control states from the effective buffs the pet holds: control debuffs
    /// and damage over time set negative, their positive counterparts set negativeImmune.
    /// </summary>
    public void CheckBuffStatus()
    {
        negative.Clear();
        negativeImmune.Clear();
        foreach (Status_Buff buff in GetAllBuffs<Status_Buff>())
        {
            if (!buff.isEffect || buff.isEnd)
                continue;
            negative.Burning |= buff is DOT.Burn;
            negative.Poisoned |= buff is DOT.Poison;
            negative.Plagued |= buff is DOT.Plague;
            negative.Corruption |= buff is BuffNegative.Corruption;
            negative.Darkening |= buff is BuffNegative.Darkness;
            negative.Gravity |= buff is BuffNegative.Gravity;
            negative.Paralysis |= buff is BuffNegative.Paralysis;
            negative.Silenced |= buff is BuffNegative.Silence;
            negative.Sleep |= buff is BuffNegative.Sleep;
            negative.Taunt |= buff is BuffNegative.Taunt;
            negative.IceSeal |= buff is BuffNegative.IceSeal;
            negative.Restrict |= buff is BuffNegative.Restrict;
            negative.Restrict2 |= buff is BuffNegative.Restrict2;
            negativeImmune.Burning |= buff is BuffPositive.Burn;
            negativeImmune.Poisoned |= buff is BuffPositive.Poison;
            negativeImmune.Darkening |= buff is BuffPositive.Darkness;
            negativeImmune.Paralysis |= buff is BuffPositive.Paralysis;
            negativeImmune.Silenced |= buff is BuffPositive.Silence;
            negativeImmune.Taunt |= buff is BuffPositive.Taunt;
            negativeImmune.Restrict |= buff is BuffPositive.Restrict;
            // Skill ids pair 31/32 (corruption) and 1050/1051 (sleep) with BuffPositive.Sleep.
            negativeImmune.Sleep |= buff is BuffPositive.Sleep;
            negativeImmune.Corruption |= buff is BuffPositive.Sleep;
        }
    }

    public void ShowBuff(Status_Buff buff, string text)
    {
        if (buff == null)
            return;
        buff.readyDisplayed = true;
        if (core != null && !string.IsNullOrEmpty(text))
            core.displayBuffText(text, this, 0f);
        rebuildBuffIcons();
    }

    /// <summary>
    /// The icons of the buffs shown on the pet: the effective, displayed buffs in order.
    /// </summary>
    public List<Status_Buff> ShownBuffs
    {
        get { return GetAllBuffs<Status_Buff>().Where(b => b.isEffect && !b.isEnd && b.readyDisplayed && b.showOnDetail).ToList(); }
    }

    public void rebuildBuffIcons()
    {
        shownBuffIcons.Clear();
        foreach (Status_Buff buff in ShownBuffs)
            shownBuffIcons.Add(buff.GetIcon());
    }

    public List<string> shownBuffIcons = new List<string>();

    // ---- animation ----

    public bool HasEntryAnimation()
    {
        return withEntryAnimation;
    }

    /// <summary>
    /// The entry (slide-in) animation; it keeps only its state, so it ends at once: back to idle,
    /// and a boss's entry lets the board play again.
    /// </summary>
    public void EntryPlay()
    {
        animationState = "entry";
        IdlePlay();
        if (core != null && core.isBossEntry && petData != null && petData.IsBoss)
            core.BossEntryFinished();
    }

    public void IdlePlay()
    {
        animationState = "idle";
    }

    public void AttackedPlay(Pet attacker, BlockType rune, bool critical)
    {
        animationState = "hurt";
        if (Finish != null)
            Finish(this);
        animationState = "idle";
    }

    // ---- names ----

    public static string GetRuneName(int rune)
    {
        return Block.GetRuneName(rune);
    }

    public static string GetClanName(int clan)
    {
        return Localization.Get("pet_clan_" + clan);
    }

    public static string GetPropertySpriteName(BlockType type)
    {
        switch (type)
        {
            case BlockType.COLOR_RED: return "UI_Sort_Fire";
            case BlockType.COLOR_BLUE: return "UI_Sort_Water";
            case BlockType.COLOR_GREEN: return "UI_Sort_Wind";
            case BlockType.COLOR_YELLOW: return "UI_Sort_Earth";
            case BlockType.COLOR_DARK: return "UI_Sort_Dark";
        }
        return string.Empty;
    }

    /// <summary>
    /// c is a clan id; 0 or less means any clan.
    /// </summary>
    public static bool IsTargetClan(int clan, int c)
    {
        return c <= 0 || clan == c;
    }

    /// <summary>
    /// p is a rune id as skills give it: 0, 5 or 7 any element, 1-4 and 51-54 that element,
    /// 37-40 every element but one (water, fire, wind, storm).
    /// </summary>
    public static bool IsTargetProperty(BlockType property, int p)
    {
        switch (p)
        {
            case 0:
            case 5:
            case 7:
                return true;
            case 37: return property != BlockType.COLOR_BLUE;
            case 38: return property != BlockType.COLOR_RED;
            case 39: return property != BlockType.COLOR_GREEN;
            case 40: return property != BlockType.COLOR_YELLOW;
        }
        return (int)property == (p > 50 ? p - 50 : p);
    }
}
