/*
 * Applies the buffs produced by a batch of skill effect properties to their target pets, then
 * refreshes the battle display. For each numeric property, checkAffectProperties builds a callback
 * that filters every buff through immunity and counter checks before handing it to AddBuff.
 * AddBuff adjusts a limited buff's duration, activates it and redraws icons. When a player pet
 * casts outside PVP, enemies carrying a mirror buff also receive fresh copies of listed buffs,
 * built by CopyLimitedBuff. Afterwards every team pet's cooldown and element display is refreshed,
 * JustAdd flags are cleared, collected buff icons pick sounds, and control may return to
 * GAME_PLAYING.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class CoreGameSystem : MonoBehaviour {
    /// <summary>
    /// Attaches an already built buff to pet and finishes its setup; null pet or buff is ignored.
    /// Non-passive buffs are always shown. The sender is dereferenced for limited buffs and outside
    /// PVP, so it must be non-null there. A limited buff's remain grows by the sender's kizuna
    /// boost and by every BuffEffectExtend the sender holds: remain 2 with two extends of cdExtend
    /// 1 each ends at 4.
    /// </summary>
    public void AddBuff(Pet sender, Pet pet, GameEngine_Pet.Skill.Status_Buff buff, bool showBuff = true, bool isPassive = false) {
        if ((pet == null) || (buff == null)) {
            return;
        }
        buff.Setup(this, pet, isPassive);
        pet.AddBuff(buff, showBuff || !isPassive, true);
        if (buff is GameEngine_Pet.Skill.StatusLimit) {
            GameEngine_Pet.Skill.StatusLimit buff2 = buff as GameEngine_Pet.Skill.StatusLimit;
            if (sender.kizunaOpen) {
                buff2.remain = (SecretInt)(((int)buff2.remain) + ((int)KizunaAffect.AffectSkill.GetBoost<KizunaAffect.AffectSkill.BuffTiming>(sender, (int)buff2.remain)));
            }
        }
        if (buff is GameEngine_Pet.Skill.StatusLimit) {
            foreach (GameEngine_Pet.Skill.BuffEffectExtend extend in sender.GetAllBuffs<GameEngine_Pet.Skill.BuffEffectExtend>(true, true, true)) {
                GameEngine_Pet.Skill.StatusLimit buff3 = buff as GameEngine_Pet.Skill.StatusLimit;
                buff3.remain = (SecretInt)(((int)buff3.remain) + extend.cdExtend);
            }
        }
        // Property-changing buffs alter the pet's element, so it is recalculated right away.
        if (buff is GameEngine_Pet.Skill.StatusPetProperty) {
            pet.GetProperty(true);
        }
        if (buff is GameEngine_Pet.Skill.BuffHidden) {
            (buff as GameEngine_Pet.Skill.BuffHidden).Hide();
        }
        // Passive buffs, and buffs whose isEffect is false, are attached without being activated.
        if (!isPassive && (buff.isEffect != false)) {
            buff.ActiveBuff(buff.isEffect);
        }
        // Outside PVP, FirstMove and FirstRound start true only for buffs cast by an enemy pet.
        if (IsPVP) {
            buff.FirstMove = buff.FirstRound = false;
        } else {
            buff.FirstMove = buff.FirstRound = sender.IsEnemy;
        }
        pet.rebuildBuffIcons();
    }

    /// <summary>
    /// Lists the affect IDs that mirror-buff enemies copy; any other ID returns false.
    /// </summary>
    private bool IsCopyableBuff(GameEngine_Pet.Skill.Status_Buff buff) {
        return (buff.affectId == 9) || (buff.affectId == 12) || (buff.affectId == 23) || (buff.affectId == 24) || (buff.affectId == 25) || (buff.affectId == 26) || (buff.affectId == 33) || (buff.affectId == 34) || (buff.affectId == 35) || (buff.affectId == 36) || (buff.affectId == 57) || (buff.affectId == 70) || (buff.affectId == 138) || (buff.affectId == 137) || (buff.affectId == 136) || (buff.affectId == 135) || (buff.affectId == 134) || (buff.affectId == 100) || (buff.affectId == 98) || (buff.affectId == 101) || (buff.affectId == 99) || (buff.affectId == 118) || (buff.affectId == 119) || (buff.affectId == 117) || (buff.affectId == 120);
    }

    /// <summary>
    /// Builds a fresh limited buff on copycat with the same affect ID, values and timing as buff.
    /// Buff205 stores v as a fraction, so it is scaled back up: v 0.3 becomes 30. Any other buff
    /// type yields null, which the caller skips.
    /// </summary>
    private GameEngine_Pet.Skill.StatusLimit CopyLimitedBuff(GameEngine_Pet.Skill.Status_Buff buff, Pet sender, Pet copycat) {
        GameEngine_Pet.Skill.StatusLimit limit = null;
        if (buff is GameEngine_Pet.Skill.BuffAttackDamage) {
            GameEngine_Pet.Skill.BuffAttackDamage buff2 = buff as GameEngine_Pet.Skill.BuffAttackDamage;
            limit = BuffFromID(sender, copycat, buff.affectId, (float)buff2.v, (int)buff2.u);
            limit.SetTiming(buff2.GetRemain(), buff2.when);
            return limit;
        }
        if (buff is GameEngine_Pet.Skill.BuffSelfDamage) {
            GameEngine_Pet.Skill.BuffSelfDamage damage2 = buff as GameEngine_Pet.Skill.BuffSelfDamage;
            limit = BuffFromID(sender, copycat, buff.affectId, (float)damage2.v, (int)damage2.u);
            limit.SetTiming(damage2.GetRemain(), damage2.when);
            return limit;
        }
        if (buff is GameEngine_Pet.Skill.Buff205) {
            GameEngine_Pet.Skill.Buff205 buff3 = buff as GameEngine_Pet.Skill.Buff205;
            limit = BuffFromID(sender, copycat, buff.affectId, ((float)buff3.v) * 100f, (int)buff3.u);
            limit.SetTiming(buff3.GetRemain(), buff3.when);
            return limit;
        }
        if (buff is GameEngine_Pet.Skill.BuffAbility) {
            GameEngine_Pet.Skill.BuffAbility buff4 = buff as GameEngine_Pet.Skill.BuffAbility;
            limit = BuffFromID(sender, copycat, buff.affectId, (float)buff4.v, (int)buff4.u);
            limit.SetTiming(buff4.GetRemain(), buff4.when);
            return limit;
        }
        if (buff is GameEngine_Pet.Skill.BuffSelfDamageFromClan) {
            GameEngine_Pet.Skill.BuffSelfDamageFromClan clan = buff as GameEngine_Pet.Skill.BuffSelfDamageFromClan;
            limit = BuffFromID(sender, copycat, buff.affectId, (float)clan.v, (int)clan.u);
            limit.SetTiming(clan.GetRemain(), clan.when);
        }
        return limit;
    }

    /// <summary>
    /// Applies every effect property in order and collects sound icons for non-passive buffs. Each
    /// nested overload call is ORed into value, which decides the final game-state change.
    /// </summary>
    protected void checkAffectProperties(Pet sender, List<GameEngine_Pet.Skill.EffectProperty_v2> properties, bool showBuff = true, bool isPassive = false) {
        bool value = true;
        List<string> buffSound = new List<string>();
        int num = 0;
        // Refreshes one pet's cooldown readout, skill readiness and element icon. It runs for the
        // whole team once all properties are applied.
        Action<Pet> action = delegate (Pet pet) {
            int skillCD = pet.GetSkillCD();
            int maxCD = pet.GetSkillMaxCD(true);
            // Player pets, and every pet in PVP, use the battle icon. Other pets that have a skill
            // show the cooldown number on their turn label.
            if (pet.IsPlayer || this.IsPVP) {
                if (pet.battleIcon != null) {
                    pet.battleIcon.SetSkillCDValue(skillCD, maxCD);
                }
                this.checkPlayerPetsSkillReady(pet);
            } else if (pet.runtimeSkill.HasSkill) {
                pet._skillTurnLabel.text = skillCD.ToString();
            }
            BlockType type = pet.GetProperty(true);
            if (pet.battleIcon != null) {
                pet.battleIcon.SetProperty(type);
            }
            if (pet.hpBarProperty != null) {
                pet.hpBarProperty.spriteName = Pet.GetPropertySpriteName(type);
            }
        };
        // Stays empty unless a player pet casts outside PVP, so no buffs are mirrored otherwise.
        // The query is evaluated lazily, so liveness and mirror buffs are checked each time it is
        // enumerated.
        IEnumerable<Pet> petWithBuffMirror = new List<Pet>();
        if (sender.IsPlayer && !this.IsPVP) {
            petWithBuffMirror = Extensions.Where<Pet>(this._enemyPets, x => (x != null) && (x.IsAlive() && x.AnyBuff<GameEngine_Pet.Skill.BuffMirrorBuff>(true, true, true, null)));
        }

        foreach (GameEngine_Pet.Skill.EffectProperty_v2 pp in properties) {
            // Properties whose type ID is not an integer are skipped entirely. num is declared
            // outside the loop, so action2 reads whatever the latest TryParse stored.
            if (int.TryParse(pp.Type.ID, out num)) {
                if ((!isPassive && (affectLog != null))) {
                    // Only active, not passive, effects are written to the affect log.
                    affectLog.Add(new SimpleJSON.JSONData(pp.Type.ID));
                }
                Action<Pet, GameEngine_Pet.Skill.Status_Buff> action2 = delegate (Pet pet, GameEngine_Pet.Skill.Status_Buff buff) {
                    bool usedPlaymakerBuff = true;
                    if ((pet != null) && (buff != null)) {
                        // Only a buff without its own affect ID takes the numeric type ID.
                        if (buff.affectId <= 0) {
                            buff.affectId = num;
                        }
                        buff.id = pp.Type.ID;
                        bool flag2 = false;
                        // A target's Buff447 whose immuneBuffId matches, and whose skillActive
                        // reports true, blocks the buff. The first such match shows the immune
                        // text and stops the search, and the buff is never attached.
                        foreach (GameEngine_Pet.Skill.Buff447 buff2 in pet.GetAllBuffs<GameEngine_Pet.Skill.Buff447>(true, true, true)) {
                            if (buff2.immuneBuffId == buff.affectId) {
                                flag2 |= buff2.skillActive();
                                if (flag2) {
                                    this.displayBuffText(Localization.Get("immune"), pet, 0f);
                                    break;
                                }
                            }
                        }
                        if (flag2) {
                            return;
                        }
                        bool countered = false;
                        bool flag3 = false;
                        // Every counter buff is polled, so each CounterSuccess call runs even
                        // after one succeeds. Any success marks the buff as countered, and a glyph
                        // counter also triggers the passive effect display.
                        foreach (GameEngine_Pet.Skill.CounterBuff buff3 in pet.GetAllBuffs<GameEngine_Pet.Skill.CounterBuff>(true, true, true)) {
                            if (buff3.CounterSuccess()) {
                                flag3 |= buff3.isGlyphEffect;
                                countered |= usedPlaymakerBuff;
                            }
                        }
                        buff.Setup(this, pet, isPassive);
                        // Positive buffs ignore counters and land on the target. Countered
                        // negative buffs are turned back onto the sender.
                        if (!countered || buff.isPositive) {
                            this.AddBuff(sender, pet, buff, showBuff, isPassive);
                            if (this.IsCopyableBuff(buff)) {
                                using (IEnumerator<Pet> enumerator3 = petWithBuffMirror.GetEnumerator()) {
                                    while (enumerator3.MoveNext()) {
                                        Pet current = enumerator3.Current;
                                        // Skips mirror pets that already hold this affect from
                                        // this sender, so repeated casts do not stack copies.
                                        if (!current.HaveCasterAndAffect(sender, buff.affectId)) {
                                            GameEngine_Pet.Skill.StatusLimit limit = this.CopyLimitedBuff(buff, sender, current);
                                            if (limit != null) {
                                                this.AddBuff(sender, current, limit, showBuff, isPassive);
                                            }
                                        }
                                    }
                                }
                            }
                        } else {
                            if (flag3) {
                                this.ShowPassiveEffect(pet);
                            }
                            // The reflected buff is re-owned by the sender before AddBuff sets it
                            // up on the sender.
                            buff.pet = sender;
                            this.AddBuff(sender, sender, buff, showBuff, isPassive);
                        }
                        if (!isPassive) {
                            // Passive buffs add no sound.
                            buffSound.Add(buff.GetIcon());
                        }
                    }
                };
                value |= this.checkAffectProperties(sender, pp, isPassive, action2, false);
            }
        }
        // Display refresh runs once, after all properties, over the team returned by GetTeam.
        using (IEnumerator<Pet> enumerator2 = GetTeam(true, true, true).GetEnumerator()) {
            while (enumerator2.MoveNext()) {
                action(enumerator2.Current);
            }
        }
        using (IEnumerator<Pet> enumerator4 = GetTeam(true, true, true).GetEnumerator()) {
            while (enumerator4.MoveNext()) {
                // Clears JustAdd on the team's buffs so they count as newly added only during this
                // call.
                foreach (GameEngine_Pet.Skill.Status_Buff buff in enumerator4.Current.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(false, true, false)) {
                    buff.JustAdd = false;
                }
            }
        }
        if (((buffSound.Count > 0) && m_PlaySndPVPMode)) {
            List<string> list2 = new List<string>();
            // Duplicates are removed so each icon's sound plays once, even when several buffs
            // share it.
            list2.AddUnqiue<string>(buffSound);
            using (List<string>.Enumerator enumerator5 = list2.GetEnumerator()) {
                while (enumerator5.MoveNext()) {
                    string current = enumerator5.Current;
                    if (!string.IsNullOrEmpty(current)) {
                        string str2;
                        // Icon names are compared in lower case. Icons other than s1 to s4 play
                        // nothing.
                        switch (str2 = current.ToLower()) {
                            case "s1":
                                SoundManger.PlaySound(SoundManger.SoundEffectType.battle_buff01);
                                break;

                            case "s2":
                                SoundManger.PlaySound(SoundManger.SoundEffectType.battle_debuff01);
                                break;

                            case "s3":
                                SoundManger.PlaySound(SoundManger.SoundEffectType.battle_buff02);
                                break;

                            case "s4":
                                SoundManger.PlaySound(SoundManger.SoundEffectType.battle_debuff02);
                                break;
                        }
                    }
                }
            }
        }
        // Play returns to GAME_PLAYING only when value is false, the effect is not passive and the
        // sender is not an enemy. In co-op it also has to be this player's turn.
        if (!(value || isPassive || sender.IsEnemy)) {
            if (((!this.IsCoopBattle || this.coopIsMyTurn))) {
                this.changeGameState(CoreGameSystem.GameState.GAME_PLAYING);
            }
        }
    }


}
