/*
 * Applies skill conditions and skill effects to pets in battle and attaches the resulting buffs.
 * checkConditionProperties tests a list of conditions and returns true only if every one passes.
 * checkAffectProperties walks a skill's effect list and hands each buff it builds to a closure.
 * That closure checks immunity and counters, then calls AddBuff, and may copy the buff onto
 * enemies carrying a mirror buff. After all effects are applied it refreshes each pet's skill
 * cooldown and property display, clears the just-added flag on buffs and plays buff sounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameEngine_Pet.Skill;
using UnityEngine;


public partial class CoreGameSystem : MonoBehaviour {
    /// <summary>
    /// Conditions are combined with AND and the loop stops at the first failure, so an empty list
    /// returns true. A condition whose type matches no branch leaves activeBuff false and fails the
    /// whole check.
    /// </summary>
    protected bool checkConditionProperties(Pet sender,List<EffectProperty_v2> conditions, int unitId = 0)
    {
        bool result = true;
        SkillConditionUnit u = (SkillConditionUnit)unitId;
        foreach (EffectProperty_v2 pp in conditions)
        {
            bool activeBuff = false;
            // This branch passes when the unit is Passive or matches the condition's unit, and
            // only if fewer matching pets are on stage than the threshold. For example, with a
            // threshold of 3 and two matching pets, 2 < 3 passes.
            if (pp.Type.ID == EPetSkill.SKILL_TYPE_CHARS_ON_STAGE)
            {
                activeBuff |= u == SkillConditionUnit.Passive;
                activeBuff |= unitId == pp.AffectUnits[0].ID;

                if (activeBuff)
                {
                    // A faction ID of 1 selects the sender's own side; any other value selects the
                    // opposing side.
                    List<Pet> petList = pp.AffectFactions[0].ID == 1 ? (sender.IsEnemy ? _enemyPets : _playerPets) : (sender.IsEnemy ? _playerPets : _enemyPets);
                    int bt = CoreGameHelper.BlockTypeIntFromPropertyId(pp.AffectPropertys[0].ID);
                    int count = 0;
                    foreach (Pet pet in petList)
                    {
                        // A block type of 5 or more counts every pet in the list; a lower value
                        // counts only pets whose current property equals it.
                        if (bt >= 5 || bt == (int)pet.GetProperty(true))
                            count++;
                    }
                    activeBuff &= count < pp.AffectValues[0].Value;
                }
            }
            else if (pp.Type.ID == EPetSkill.SKILL_TYPE_ROUND_PET_STATUS)
            {
                // This branch needs a positive unitId that equals the condition's first affect
                // unit.
                if (unitId > 0 && unitId == pp.AffectUnits[0].ID)
                    activeBuff = true;
            }
            else if (pp.Type.ID == "31")
            {
                if (unitId > 0 && unitId == 4)
                    activeBuff = true;
            }
            else if (pp.Type.ID == EPetSkill.SKILL_TYPE_ACTION_DEL_GLYPH)
            {
                activeBuff = SCC101(pp, u);
            }
            else if (pp.Type.ID == EPetSkill.SKILL_TYPE_TEAM_PROPERTY)
            {
                activeBuff = SCC102(pp, u);
            }
            else if (pp.Type.ID == EPetSkill.SKILL_TYPE_COMBO_IN_ROUND)
            {
                activeBuff = SCC105(pp, u);
            }
            else if (pp.Type.ID == EPetSkill.SKILL_TYPE_BLOCK_DEL_COUNT_ONCE)
            {
                activeBuff = SCC108(pp, u);
            }
            else if (pp.Type.ID == EPetSkill.SKILL_TYPE_GLYPH_DEL_EVERY)
            {
                // SCC109 returns a number, and the condition passes when that number is above
                // zero.
                activeBuff = SCC109(pp, u) > 0;
            }
            else if (pp.Type.ID == EPetSkill.SKILL_TYPE_GLYPH_DEL_ONCE)
            {
                activeBuff = SCC110(pp, u);
            }
            else if (pp.Type.ID == EPetSkill.SKILL_TYPE_BLOCK_DEL_2_PROP)
            {
                activeBuff = SCC111(pp, u);
            }
            else if (pp.Type.ID == EPetSkill.SKILL_TYPE_BLOCK_DEL_4_PROP)
            {
                activeBuff = SCC112(pp, u);
            }

            // result starts true, and the first false value drops it for good.
            result &= activeBuff;

            //只要有一项不符合条件，就可以退出
            if (!result)
                break;
        }

        return result;
    }

    /// <summary>
    /// Returns early when the target or the buff is null. Otherwise it requires a non-null sender,
    /// which it reads for kizuna, cd extension and turn flags.
    /// </summary>
    public void AddBuff(Pet sender, Pet pet, Status_Buff buff, bool showBuff = true, bool isPassive = false)
    {
        if (pet == null || buff == null)
            return;

        buff.Setup(this, pet, isPassive);
        // A buff that is not passive is always shown, whatever showBuff says.
        pet.AddBuff(buff, showBuff || !isPassive, true);

        if (buff is StatusLimit)
        {
            StatusLimit lt = buff as StatusLimit;

            if (sender.kizunaOpen == true)
            {
                // The kizuna boost is added before the cd extensions below, so the extensions
                // stack on top of it. For example, a remain of 2 with a boost of 1 and two
                // extensions of 1 each ends at 5.
                lt.remain = (SecretInt)((int)lt.remain + (int)KizunaAffect.AffectSkill.GetBoost<KizunaAffect.AffectSkill.BuffTiming>(sender, (int)lt.remain));
            }
        }

        //擴展回合計數
        if (buff is StatusLimit)
        {
            StatusLimit lt = buff as StatusLimit;
            // Each extension buff on the sender, not on the target, adds its cdExtend to the new
            // buff's remaining turns.
            List<BuffEffectExtend> extendList = sender.GetAllBuffs<BuffEffectExtend>(true, true, true);
            foreach (BuffEffectExtend _ext in extendList)
            {
                lt.remain = lt.remain + _ext.cdExtend;
            }
        }

        if (buff is StatusPetProperty)
        {
            // The returned property is discarded here; the call is kept only for what
            // GetProperty(true) does inside Pet.
            pet.GetProperty(true);
        }

        if (buff is BuffHidden)
        {
            (buff as BuffHidden).Hide();
        }

        //不是被动触发的，就要尝试立即生效
        if (!isPassive && buff.isEffect)
        {
            //true表示现在生效
            buff.ActiveBuff(buff.isEffect);
        }

        if(IsPVP)
        {
            // In PVP both flags are always cleared. Otherwise they follow the side that cast the
            // buff, so buffs cast by enemies start flagged.
            buff.FirstMove = buff.FirstRound = false;
        }
        else
        {
            buff.FirstMove = buff.FirstRound = sender.IsEnemy;
        }

        // Icons are rebuilt last so they reflect the final remain and activation state.
        pet.rebuildBuffIcons();
    }

    private bool IsCopyableBuff(Status_Buff buff)
    {
        // This is a fixed whitelist of affect IDs that mirror-buff holders are allowed to copy.
        return buff.affectId == 9 || buff.affectId == 12 || buff.affectId == 23 || buff.affectId == 24
            || buff.affectId == 25 || buff.affectId == 26 || buff.affectId == 33 || buff.affectId == 34
            || buff.affectId == 35 || buff.affectId == 36 || buff.affectId == 57 || buff.affectId == 70
            || buff.affectId == 138 || buff.affectId == 137 || buff.affectId == 136 || buff.affectId == 135
            || buff.affectId == 134 || buff.affectId == 100 || buff.affectId == 98 || buff.affectId == 101
            || buff.affectId == 99 || buff.affectId == 118 || buff.affectId == 119 || buff.affectId == 117
            || buff.affectId == 120;
    }

    /// <summary>
    /// Returns null for any buff type without a branch below, and callers skip a null result. The
    /// first matching type check wins. Each copy keeps the original's remaining turns and trigger
    /// timing.
    /// </summary>
    private StatusLimit CopyLimitedBuff(Status_Buff buff, Pet sender, Pet copycat)
    {
        StatusLimit copiedBuff = null;

        //攻击附加(攻击造成的效果)
        if (buff is BuffAttackDamage)
        {
            BuffAttackDamage _buff = buff as BuffAttackDamage;
            copiedBuff = BuffFromID(sender, copycat, buff.affectId, (float)_buff.v, (int)_buff.u);
            copiedBuff.SetTiming(_buff.GetRemain(), _buff.when);
        }
        //受到伤害时
        else if (buff is BuffSelfDamage)
        {
            BuffSelfDamage _buff = buff as BuffSelfDamage;
            copiedBuff = BuffFromID(sender, copycat, buff.affectId, (float)_buff.v, (int)_buff.u);
            copiedBuff.SetTiming(_buff.GetRemain(), _buff.when);
        }
        else if (buff is Buff205)
        {
            Buff205 _buff = buff as Buff205;
            // Unlike the other branches, this one passes v times 100 to BuffFromID.
            copiedBuff = BuffFromID(sender, copycat, buff.affectId, (float)_buff.v * 100.0f, (int)_buff.u);
            copiedBuff.SetTiming(_buff.GetRemain(), _buff.when);
        }
        else if (buff is BuffAbility)
        {
            BuffAbility _buff = buff as BuffAbility;
            copiedBuff = BuffFromID(sender, copycat, buff.affectId, (float)_buff.v, (int)_buff.u);
            copiedBuff.SetTiming(_buff.GetRemain(), _buff.when);
        }
        else if (buff is BuffSelfDamageFromClan)
        {
            BuffSelfDamageFromClan _buff = buff as BuffSelfDamageFromClan;
            copiedBuff = BuffFromID(sender, copycat, buff.affectId, (float)_buff.v, (int)_buff.u);
            copiedBuff.SetTiming(_buff.GetRemain(), _buff.when);
        }

        return copiedBuff;
    }
    
    /// <summary>
    /// 检查处理技能效果，可能多段
    /// </summary>
    protected void checkAffectProperties(Pet sender, List<EffectProperty_v2> properties, bool showBuff = true, bool isPassive = false)
    {
        bool inActiveBuffCount = true;

        List<string> buffSound = new List<string>();
        int affectId = 0;

        // Player pets, and every pet in PVP, get their battle icon cooldown and skill readiness
        // refreshed. Enemy pets that have a skill only get their turn label text updated.
        Action<Pet> RefreshBuffControl = (pet) =>
        {
            int skillCD = pet.GetSkillCD();
            int coolDown = pet.GetSkillMaxCD(true);
            if (pet.IsPlayer || IsPVP)
            {
                if (pet.battleIcon != null)
                    pet.battleIcon.SetSkillCDValue(skillCD, coolDown);
                checkPlayerPetsSkillReady(pet);
            }
            else if (pet.runtimeSkill.HasSkill)
            {
                //直接刷新当前技能剩余回合数
                pet._skillTurnLabel.text = skillCD.ToString();
            }

            //刷新立绘上的属性字符串
            BlockType bt = pet.GetProperty(true);
            if (pet.battleIcon != null)
            {
                pet.battleIcon.SetProperty(bt);
            }
            //刷新血量的属性方块
            if (pet.hpBarProperty != null)
            {
                pet.hpBarProperty.spriteName = Pet.GetPropertySpriteName(bt);
            }
        };

        // This stays empty in PVP or when the sender is not a player, so no copying happens in
        // those cases.
        IEnumerable<Pet> petWithBuffMirror = new List<Pet>();

        //list=>身上挂了反射Buff的敌人列表
        //自己放技能的时候，自己是玩家
        if (!IsPVP && sender.IsPlayer)
        {
            // The Where query runs again each time it is enumerated, so aliveness and mirror buffs
            // are checked fresh for every copy loop.
            petWithBuffMirror = _enemyPets.Where(x =>
            {
                return x != null && x.IsAlive() && x.AnyBuff<BuffMirrorBuff>();
            });
        }

        foreach (EffectProperty_v2 pp in properties)
        {
            // Effect types whose ID is not an integer are skipped completely.
            if (int.TryParse(pp.Type.ID, out affectId))
            {
                if (!isPassive)
                {
                    if (affectLog != null)
                    {
                        affectLog.Add(new SimpleJSON.JSONData(pp.Type.ID));
                    }
                }

                // The closure reads the shared affectId variable when it runs, so it sees the
                // current property's ID only while it runs inside this iteration's call.
                Action<Pet, Status_Buff> updateBuff = (pet, buff) =>
                {
                    if (pet != null && buff != null)
                    {
                        // An affect ID already set on the buff is kept; only a zero or negative
                        // one is replaced by the effect type.
                        if (buff.affectId <= 0)
                        {
                            buff.affectId = affectId;
                        }
                        buff.id = pp.Type.ID;

                        bool immune = false;

                        // An active immunity buff matching the affect ID shows the immune text,
                        // and the buff is then dropped without being applied anywhere.
                        foreach (Buff447 _b in pet.GetAllBuffs<Buff447>())
                        {
                            if (_b.immuneBuffId == buff.affectId)
                            {
                                immune |= _b.skillActive();
                                if (immune)
                                {
                                    displayBuffText(Localization.Get("immune"), pet);
                                    break;
                                }
                            }
                        }

                        if (immune)
                        {
                            return;
                        }

                        bool success = false;
                        bool glyphEffectBuff = false;

                        // The loop does not stop at the first success, so CounterSuccess is called
                        // on every counter buff the pet holds.
                        foreach (CounterBuff _b in pet.GetAllBuffs<CounterBuff>())
                        {
                            if (_b.CounterSuccess())
                            {
                                glyphEffectBuff |= _b.isGlyphEffect;
                                success |= true;
                            }
                        }

                        buff.Setup(this, pet, isPassive);

                        // Positive buffs are never countered. A countered negative buff is sent
                        // back onto the sender.
                        if (!success || buff.isPositive)
                        {
                            AddBuff(sender, pet, buff, showBuff, isPassive);

                            if (IsCopyableBuff(buff))
                            {
                                foreach (var cc in petWithBuffMirror)
                                {
                                    //这里仅阻止Sender（我方）在目标（敌人）身上放两个Buff
                                    if (!cc.HaveCasterAndAffect(sender, buff.affectId))
                                    {
                                        var copied = CopyLimitedBuff(buff, sender, cc);

                                        if (copied != null)
                                            AddBuff(sender, cc, copied, showBuff, isPassive);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (glyphEffectBuff)
                            {
                                ShowPassiveEffect(pet);
                            }
                            //Buff可能是new的，需要重新变更
                            buff.pet = sender;
                            AddBuff(sender, sender, buff, showBuff, isPassive);
                        }
                        if (!isPassive)
                        {
                            // Icon names recorded here pick the sounds played once all effects are
                            // applied.
                            buffSound.Add(buff.GetIcon());
                        }
                    }
                };

                inActiveBuffCount |= checkAffectProperties(sender, pp, isPassive, updateBuff, false);

            }
        }

        // The refresh runs after all effects, so each pet is redrawn once however many buffs it
        // received.
        foreach (Pet pet in GetTeam(true, true, true))
        {
            RefreshBuffControl(pet);
        }

        //去掉刚添加的标记
        foreach (var pet in GetTeam(true, true, true))
        {
            // The just-added flag is cleared on every team's buffs only after all effects for this
            // skill have been applied.
            foreach (var b in pet.GetAllBuffs<Status_Buff>(false, true, false))
                b.JustAdd = false;
        }

        if (buffSound.Count > 0)
        {
            if (m_PlaySndPVPMode)
            {
                var exists = new List<string>();
                // Repeated icon names are merged so each sound plays at most once per call.
                exists.AddUnqiue(buffSound);
                foreach (string item in exists)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        // Matching ignores case, and any icon name other than s1 to s4 plays no
                        // sound.
                        switch (item.ToLower())
                        {
                            case "s1": //buff音效		
                                SoundManger.PlaySound(SoundManger.SoundEffectType.battle_buff01);
                                break;
                            case "s2": //debuff音效		
                                SoundManger.PlaySound(SoundManger.SoundEffectType.battle_debuff01);
                                break;
                            case "s3": //hp上升音效		
                                SoundManger.PlaySound(SoundManger.SoundEffectType.battle_buff02);
                                break;
                            case "s4": //hp下降音效		
                                SoundManger.PlaySound(SoundManger.SoundEffectType.battle_debuff02);
                                break;
                        }
                    }
                }
            }
        }

        if (!inActiveBuffCount && !isPassive && !sender.IsEnemy)
        {
            // In a coop battle the game returns to the playing state only on this client's turn.
            if(!IsCoopBattle || coopIsMyTurn)
                changeGameState(GameState.GAME_PLAYING);
        }
    }
}
