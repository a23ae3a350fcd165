/*
 * Handles the damage side of a battle. It decides whether the enemy side is defeated, caching the
 * answer in allEnemyDead and checkAllEnemyDead. It turns a pet's normal attack or skill into a
 * CurrentRoundAttack, where x is the base value, y the damage kind and z the rune.
 * calculateFinalDamage then resolves that attack against one target into a DamageContainer.
 * chainAttackTargetIndex is seeded by skill type 439 in calculateCurrentSkillDamage and advanced
 * per hit in calculateFinalDamage. The file also drives enemy puzzle blocks (types 411 and 401),
 * where Spine animation events route through Event to deal damage and shake the screen. It ends
 * with the disconnect and timeout quit flows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Capmon.Battle;
using Spine.Unity;
using UnityEngine;

public partial class CoreGameSystem : MonoBehaviour
{
	/// <summary>
	/// Once computed, the result stays cached until checkAgain is passed. While reviving it returns
	/// false without setting the cache. Outside PVP, an enemy counts as remaining if it is alive
	/// and in battle, or if it is dead but has wtfJesus set.
	/// </summary>
	public bool isAllEnemyDead(bool checkAgain = false)
	{
		if (this.reviving)
		{
			return false;
		}
		if (this.checkAllEnemyDead && !checkAgain)
		{
			return this.allEnemyDead;
		}
		if (this.IsPVPBattle)
		{
			this.allEnemyDead = this.currentMode.IsEnemyDead;
		}
		else
		{
			int num = 0;
			// Records whether any living enemy is hidden, which is the only case where the second
			// pass below runs.
			bool flag = false;
			foreach (Pet pet in this.GetEnemyTeam(false))
			{
				if (pet.IsAlive())
				{
					flag |= pet.IsHidden;
					if (pet.InBattle())
					{
						num++;
					}
				}
				else if (pet.wtfJesus)
				{
					num++;
				}
			}
			// Runs only when nothing was counted but a hidden pet is alive. Each BuffHidden on
			// each hidden pet is told AllMemberDie, and then hidden pets that are in battle are
			// counted again. For example, if the only survivor is hidden and still in battle, it
			// brings num to 1 and the side is not dead.
			if (num <= 0 && flag)
			{
				foreach (Pet pet2 in this.GetEnemyTeam(true))
				{
					if (pet2.IsHidden)
					{
						List<GameEngine_Pet.Skill.BuffHidden> allBuffs = pet2.GetAllBuffs<GameEngine_Pet.Skill.BuffHidden>(true, true, true);
						using (List<GameEngine_Pet.Skill.BuffHidden>.Enumerator enumerator3 = allBuffs.GetEnumerator())
						{
							while (enumerator3.MoveNext())
							{
								GameEngine_Pet.Skill.BuffHidden buffHidden = enumerator3.Current;
								buffHidden.AllMemberDie();
							}
						}
						if (pet2.InBattle())
						{
							num++;
						}
					}
				}
			}
			this.allEnemyDead = (num <= 0);
		}
		this.checkAllEnemyDead = true;
		return this.allEnemyDead;
	}

	/// <summary>
	/// Resolves one hit of an attack on targetPet. Passive triggers run first, then skill effects
	/// adjust the base, then buffs are summed and the element factor, damage sharing, the minimum
	/// of 1, crit, block and flat bonus are applied, in that order. The extra damage from effect
	/// 169 is carried separately in num2 as the container's last value.
	/// </summary>
	protected DamageContainer calculateFinalDamage(CurrentRoundAttack currentRoundAttack, Pet targetPet, Pet sender)
	{
		float num = 0f;
		float num2 = 0f;
		bool flag = true;
		bool isCritDamage = false;
		bool isDamageBlocked = false;
		float criticalMultiply = 0f;
		float blockDamageReduction = 0f;
		if (sender != null && targetPet != null)
		{
			// Gathers the sender's pet passives and its god passive. A condition of type
			// TARGET_PROPERTY_PET that passes SCC107, or of type ATTACK_EXCLUDE_PET that passes
			// SCC103, applies that property's affects to the sender. This happens before any buff
			// is read, so those affects can feed the buff sums below.
			List<GameEngine_Pet.Skill.SkillInfo_v2> list = new List<GameEngine_Pet.Skill.SkillInfo_v2>();
			if (sender.PetData != null && sender.PetData.PassiveSkills != null)
			{
				list.AddRange(sender.PetData.PassiveSkills);
			}
			if (sender.GodData != null && sender.GodData.PassiveSkill != null)
			{
				list.Add(sender.GodData.PassiveSkill);
			}
			using (List<GameEngine_Pet.Skill.SkillInfo_v2>.Enumerator enumerator = list.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					GameEngine_Pet.Skill.SkillInfo_v2 skillInfo = enumerator.Current;
					using (List<GameEngine_Pet.Skill.SkillProperty_v2>.Enumerator enumerator2 = skillInfo.Properties.GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							GameEngine_Pet.Skill.SkillProperty_v2 skillProperty = enumerator2.Current;
							using (List<GameEngine_Pet.Skill.EffectProperty_v2>.Enumerator enumerator3 = skillProperty.Conditions.GetEnumerator())
							{
								while (enumerator3.MoveNext())
								{
									GameEngine_Pet.Skill.EffectProperty_v2 condition = enumerator3.Current;
									if (condition.Type.ID == EPetSkill.SKILL_TYPE_TARGET_PROPERTY_PET && this.SCC107(condition, targetPet))
									{
										this.checkAffectProperties(sender, skillProperty.Affects, true, false);
									}
									if (condition.Type.ID == EPetSkill.SKILL_TYPE_ATTACK_EXCLUDE_PET && this.SCC103(condition, targetPet))
									{
										this.checkAffectProperties(sender, skillProperty.Affects, true, false);
									}
								}
							}
						}
					}
				}
			}
			float num3 = (float)currentRoundAttack.x;
			// Both lists are cleared on every call, so they hold only this hit's extra and buff
			// contributions.
			sender.baseExtra.Clear();
			sender.buffExtra.Clear();
			// Effect 124 may override this rune. The override only reaches attackRune and the
			// guild buff calculation, because the value is reset from z before the element factor
			// is applied.
			BlockType value = (BlockType)currentRoundAttack.z.Value;
			BlockType p = targetPet.GetProperty(true);
			bool isSkillAttack = currentRoundAttack.isSkillAttack;
			bool flag2 = false;
			float num4 = 0f;
			// Effect 124 overrides the rune and adds SDC124 damage. Effect 169 adds extra damage
			// to both num3 and num2. Effect 439 replaces num3 with per-target chain damage. Effect
			// 441 switches to percent-of-HP mode with an optional cap.
			if (isSkillAttack && currentRoundAttack.skill != null)
			{
				List<float> list2 = new List<float>();
				GameEngine_Pet.Skill.SkillInfo_v2 skill = currentRoundAttack.skill;
				foreach (GameEngine_Pet.Skill.EffectProperty_v2 effectProperty in this.ListSkillAffects(skill))
				{
					string id;
					if ((id = effectProperty.Type.ID) != null)
					{
						if (!(id == "124"))
						{
							if (!(id == "169"))
							{
								if (id == "439")
								{
									// The index is clamped at 0. calculateCurrentSkillDamage seeds
									// it to 1 minus the primary target count. With 3 primary
									// targets it starts at -2, so the three primary hits use entry
									// 0 (-2, -1, 0), and the next hit, at index 1, uses entry 1.
									float attackPower = this.PP_WhereV(effectProperty, Math.Max(0, this.chainAttackTargetIndex), 1f);
									int atkType = this.PP_WhereU(effectProperty, 1, 2);
									num3 = this.SDC_Damage(sender, attackPower, atkType, GameEngine_Pet.Skill.BuffAbility.Which.Attack);
									if (sender.kizunaOpen)
									{
										num3 += KizunaAffect.AffectSkill.GetBoost<KizunaAffect.AffectSkill.DamageUp>(sender, num3);
									}
									this.chainAttackTargetIndex++;
								}
								else if (id == "441")
								{
									flag2 = true;
									// Entry 1 of the effect is the cap on percent damage. A value
									// of 0 or less means no cap.
									num4 = this.PP_WhereV(effectProperty, 1, 0f);
								}
							}
							else
							{
								float num5 = this.SDC169_ExtraDamage(sender, effectProperty, targetPet);
								num2 += num5;
								list2.Add(num5);
							}
						}
						else
						{
							value = this.SDC_Rune(sender, effectProperty, 2);
							list2.Add(this.SDC124_Damage(sender, effectProperty, targetPet));
						}
					}
				}
				sender.baseExtra.AddRange(list2);
				// For example, a base of 100 with 30 from effect 124 and 20 from effect 169 gives
				// num3 = 150 and num2 = 20.
				num3 += list2.Sum();
			}
			// A NoDamageReduce buff on the sender stops this attack from debuffing the target.
			currentRoundAttack.couldTargetDeBuff &= !sender.AnyBuff<GameEngine_Pet.Skill.BuffPositive.NoDamageReduce>(true, true, true, null);
			// A y of 3 treats num3 as a percentage of the target's HP. With 441 the first GetHP
			// value is used and capped by num4. For example, 2000 × 10 / 100 = 200, and a cap of
			// 150 gives 150. Otherwise the second value is used.
			if (currentRoundAttack.y == 3)
			{
				int num6;
				int num7;
				this.GetHP(targetPet, out num6, out num7);
				if (flag2)
				{
					num = (float)num6 * num3 / 100f;
					if (num4 > 0f)
					{
						num = Mathf.Min(num, num4);
					}
				}
				else
				{
					num = (float)num7 * num3 / 100f;
				}
			}
			else
			{
				num = num3;
			}
			sender.attackRune = (int)value;
			// Hits with y of 3 never crit and are never blocked. The multiplier adds critDamage /
			// 100 to the config base, so a base of 1.5 with critDamage 50 gives 2.0.
			isCritDamage = (this.IsCritDamage(sender) && currentRoundAttack.y != 3);
			criticalMultiply = Config.pvpCritMultiplier + sender.Ability.critDamage / 100f;
			isDamageBlocked = (this.IsDamageBlocked(targetPet) && currentRoundAttack.y != 3);
			// The reduction is applied as num × (1 − reduction), so a reduction of 0.3 leaves 70%.
			blockDamageReduction = Config.pvpBlockDamageReduction + targetPet.Ability.blockPercent / 100f;
			if (flag)
			{
				List<float> damageBuff = new List<float>();
				List<float> second = new List<float>();
				// Conditional buffs are updated against this target before the buff sums read
				// them.
				sender.GetAllBuffs<GameEngine_Pet.Skill.ConditionActivateBuff>(true, true, true).ForEach(delegate (GameEngine_Pet.Skill.ConditionActivateBuff c)
				{
					c.UpdateCondition(targetPet);
				});
				// The BeforeCriticalDamage hooks run only on a crit, and before the buff sums.
				if (isCritDamage)
				{
					sender.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true).ForEach(delegate (GameEngine_Pet.Skill.Status_Buff buff)
					{
						buff.BeforeCriticalDamage(sender, targetPet);
					});
				}
				// Pet and guild buff contributions are computed from num3, the skill-adjusted
				// base, and are then added to num.
				this.PetBuffDamageCalculate(ref damageBuff, sender, targetPet, num3, currentRoundAttack);
				this.GuildBuffDamageCalculate(ref damageBuff, sender, targetPet, num3, value);
				// The extra damage gets its own pet and guild buff contributions, which are added
				// back into num2.
				if (num2 > 0f)
				{
					this.PetBuffDamageCalculate(ref second, sender, targetPet, num2, currentRoundAttack);
					this.GuildBuffDamageCalculate(ref second, sender, targetPet, num2, value);
					num2 += second.Sum();
				}
				sender.buffExtra.AddRange(damageBuff);
				num += damageBuff.Sum();
				// Restores the attack's own rune, so the element factor ignores the override from
				// effect 124.
				value = (BlockType)currentRoundAttack.z.Value;
				if (num.CompareTo(0f) < 0)
				{
					num = 0f;
				}
				// The element factor applies only to positive damage with y of 0, and it scales
				// num2 as well. PVP uses its own factor table.
				if (num.CompareTo(0f) > 0 && currentRoundAttack.y == 0)
				{
					float num8 = BlockFactor.DamageFactor(value, p);
					if (this.IsPVP)
					{
						num8 = BlockFactor.PVPDamageFactor(value, p);
					}
					num *= num8;
					num2 *= num8;
				}
				// Splits damage evenly across the sender's AttackOnTarget list, so 300 across 3
				// targets gives 100 each.
				if (Config.attackShareDamage)
				{
					num /= (float)(sender.AttackOnTarget.Count);
				}
			}
		}
		// Clamps to at least 1, then applies the crit multiplier and the block reduction. For
		// normal attacks it then adds flat additionalDamage, and finally floors the result. For
		// example, 0.4 → 1, × 2.0 → 2, × 0.7 → 1.4, + 5 → 6.4, which floors to 6.
		if (flag)
		{
			if (num.CompareTo(1f) < 0)
			{
				num = 1f;
			}
			if (isCritDamage)
			{
				num *= criticalMultiply;
			}
			if (isDamageBlocked)
			{
				num *= 1f - blockDamageReduction;
			}
			if (!currentRoundAttack.isSkillAttack)
			{
				num += sender.Ability.additionalDamage;
			}
			return new DamageContainer(Mathf.FloorToInt(num), isCritDamage, criticalMultiply, isDamageBlocked, blockDamageReduction, num2);
		}
		return DamageContainer.Empty();
	}

	/// <summary>
	/// Skipped in quick PVP. The prefab is spawned as a child one unit above the pet and is
	/// destroyed after one second.
	/// </summary>
	public void ShowPassiveEffect(Pet pet)
	{
		if (this.m_IsQuickPVPMode)
		{
			return;
		}
		if (this.prefabPassivefEffect != null && pet != null)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.prefabPassivefEffect, pet.transform);
			gameObject.transform.localPosition = Vector3.up;
			UnityEngine.Object.Destroy(gameObject, 1f);
		}
	}

	/// <summary>
	/// The crit chance is the higher of the pet's critRate and the highest crit rate among its
	/// Status_Buffs. It is compared against a roll from _arcR drawn with the crit key.
	/// </summary>
	private bool IsCritDamage(Pet pet)
	{
		int a = Mathf.Max(
			pet.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(true, true, true).Select((GameEngine_Pet.Skill.Status_Buff x) => x.GetCriticalRate()).ToArray<int>()
		);
		return this._arcR.Next(100, RandomTable.RT_KEY_CRIT) < Mathf.Max(pet.Ability.critRate, a);
	}

	/// <summary>
	/// The block check rolls from _arcR with the block key against the target's blockRate.
	/// </summary>
	private bool IsDamageBlocked(Pet pet)
	{
		return this._arcR.Next(100, RandomTable.RT_KEY_BLOCK) < pet.Ability.blockRate;
	}

	/// <summary>
	/// Starts from the configured combo multiple. Each BlockComboMultiple buff adds its own share,
	/// computed from the combo count and that base.
	/// </summary>
	public float GetComboMultiple(int combo)
	{
		float num = Config.comboDamageMultiple;
		float num2 = 0f;
		List<BlockComboMultiple> allBuffs = this.GetAllBuffs<BlockComboMultiple>(true, false, true, true, true, true);
		using (List<BlockComboMultiple>.Enumerator enumerator = allBuffs.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				BlockComboMultiple blockComboMultiple = enumerator.Current;
				num2 += blockComboMultiple.GetComboMultiple(combo, num);
			}
		}
		return num + num2;
	}

	/// <summary>
	/// A darkened pet misses when the roll is below 50 out of 100. A miss returns x 0 and y 1 with
	/// the pet's rune. Otherwise attack plus KeepingDamage gets guild buffs, and the dark-pet
	/// factor applies to non-enemy dark pets outside PVP. Player pets also get the combo formula.
	/// </summary>
	protected CurrentRoundAttack calculateCurrentTurnNormalDamage(Pet pet)
	{
		BlockType property = pet.GetProperty(true);
		if (pet.negative.Darkening && this._arcR.Next(100, RandomTable.RT_KEY_MISS) < 50)
		{
			return new CurrentRoundAttack
			{
				x = 
				{
					Value = 0f
				},
				y = 
				{
					Value = 1
				},
				z = 
				{
					Value = (int)property
				}
			};
		}
		float attack = pet.GetAttack(true, property);
		attack += (float)pet.KeepingDamage;
		this.GuildBuffTurnCalculate(ref attack, pet);
		if (!this.IsPVPBattle && !pet.IsEnemy && property == BlockType.COLOR_DARK)
		{
			attack *= ECoreGame.DARK_PET_DAMAGE_FACTOR;
		}
		if (pet.IsPlayer)
		{
			int num = (int)this.Mode.combo;
			float comboMultiple = this.GetComboMultiple(num);
			attack = BattleFormula.CalculatePetDamage((float)pet.DestroyedRune, attack, num, comboMultiple);
		}
		float num2 = 0f;
		// Adds the x of the pet's stored CurrentNormalAttack when one is set. The total is then
		// floored at 1.
		if (pet.CurrentNormalAttack != null)
		{
			num2 = (float)pet.CurrentNormalAttack.x;
		}
		return new CurrentRoundAttack
		{
			x =
			{
				Value = Mathf.Max(attack + num2, 1f)
			},
			y =
			{
				Value = 0
			},
			z =
			{
				Value = (int)property
			},
			isSkillAttack = false
		};
	}

	/// <summary>
	/// Flattens every affect of every non-null property into one list, in order. Affects that are
	/// null or have no Type are skipped.
	/// </summary>
	protected List<GameEngine_Pet.Skill.EffectProperty_v2> ListSkillAffects(GameEngine_Pet.Skill.SkillInfo_v2 skill)
	{
		List<GameEngine_Pet.Skill.EffectProperty_v2> list = new List<GameEngine_Pet.Skill.EffectProperty_v2>();
		foreach (GameEngine_Pet.Skill.SkillProperty_v2 skillProperty in skill.Properties.ExceptNull<GameEngine_Pet.Skill.SkillProperty_v2>())
		{
			foreach (GameEngine_Pet.Skill.EffectProperty_v2 effectProperty in skillProperty.Affects)
			{
				if (effectProperty != null && effectProperty.Type != null)
				{
					list.Add(effectProperty);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Returns null, with an empty target list, when sender or skill is missing. Each recognised
	/// affect type sets the rune, adds its targets without duplicates and adds to the damage total.
	/// A later affect overwrites the rune set by an earlier one. The four flags become the attack's
	/// buff permissions.
	/// </summary>
	protected CurrentRoundAttack calculateCurrentSkillDamage(Pet sender, GameEngine_Pet.Skill.SkillInfo_v2 skill, out List<Pet> targets)
	{
		targets = new List<Pet>();
		if (sender == null || skill == null)
		{
			return null;
		}
		float num = 0f;
		BlockType value = sender.GetProperty(true);
		BlockType value2 = BlockType.NONE;
		PetDamageType value3 = PetDamageType.Normal;
		bool flag = true;
		bool flag2 = true;
		bool flag3 = true;
		bool flag4 = true;
		bool flag5 = true;
		using (IEnumerator<GameEngine_Pet.Skill.SkillProperty_v2> enumerator = skill.Properties.ExceptNull<GameEngine_Pet.Skill.SkillProperty_v2>().GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GameEngine_Pet.Skill.SkillProperty_v2 skillProperty = enumerator.Current;
				using (List<GameEngine_Pet.Skill.EffectProperty_v2>.Enumerator enumerator2 = skillProperty.Affects.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						GameEngine_Pet.Skill.EffectProperty_v2 effectProperty = enumerator2.Current;
						if (effectProperty != null && effectProperty.Type != null)
						{
							switch (effectProperty.Type.ID)
							{
								case "1":
									value = this.SDC_Rune(sender, effectProperty, 0);
									targets.AddUnqiue(this.SDC1_Target(sender, effectProperty));
									num += this.SDC1(sender, effectProperty);
									break;
								case "3":
									{
										value = this.SDC_Rune(sender, effectProperty, 0);
										targets.AddUnqiue(this.SDC3_Target(sender, effectProperty));
										int num2 = this.SDC3_Devote(sender, effectProperty);
										num += (float)this.SDC3_Damage(sender, effectProperty, num2);
										break;
									}
								case "4":
									{
										value = this.SDC_Rune(sender, effectProperty, 0);
										List<Pet> list = this.SDC4_Target(sender, effectProperty);
										targets.AddUnqiue(list);
										using (List<Pet>.Enumerator enumerator3 = list.GetEnumerator())
										{
											while (enumerator3.MoveNext())
											{
												Pet targetPet = enumerator3.Current;
												num += (float)this.SDC4_Damage(sender, effectProperty, targetPet);
											}
										}
										// Entry 1 of the effect caps the running total, including
										// damage from earlier affects. A total of 800 with a cap
										// of 500 becomes 500. A cap of 0 or less is ignored.
										int num3 = (int)this.PP_WhereV(effectProperty, 1, 0f);
										if (num3 > 0 && num3 < num)
										{
											num = (float)num3;
										}
										value3 = PetDamageType.Pure;
										break;
									}
								case "5":
									value = this.SDC_Rune(sender, effectProperty, 0);
									targets.AddUnqiue(this.SDC5_Target(sender, effectProperty));
									num += this.SDC5_Damage(sender, effectProperty);
									flag5 = false;
									break;
								case "15":
									{
										value = this.SDC_Rune(sender, effectProperty, 0);
										List<Pet> list2 = this.SDC15_Target(sender, effectProperty);
										targets.AddUnqiue(list2);
										using (List<Pet>.Enumerator enumerator4 = list2.GetEnumerator())
										{
											while (enumerator4.MoveNext())
											{
												Pet targetPet2 = enumerator4.Current;
												num += (float)this.SDC15_Damage(sender, effectProperty, targetPet2);
											}
										}
										value3 = PetDamageType.Pure;
										break;
									}
								// Stores the targets on the sender. Only opposing pets become
								// targets, and each one replaces num instead of adding to it, so
								// the last opposing pet's value is kept.
								case "150":
									sender.skill150Targets = this.SDC150_Target(sender, effectProperty);
									value3 = PetDamageType.Percent;
									foreach (Pet pet in sender.skill150Targets)
									{
										if (sender.IsPlayer != pet.IsPlayer)
										{
											targets.Add(pet);
											num = this.SDC150_Damage(sender, effectProperty, pet);
										}
									}
									break;
								case "200":
									{
										value = this.SDC_Rune(sender, effectProperty, 0);
										targets.AddUnqiue(this.SDC200_Target(sender, effectProperty));
										int num4 = this.SDC200_Devote(sender, effectProperty);
										num += this.SDC200_Damage(sender, effectProperty, num4);
										flag5 = false;
										break;
									}
								case "201":
									value = this.SDC_Rune(sender, effectProperty, 0);
									targets.AddUnqiue(this.SDC201_Target(sender, effectProperty));
									num += this.SDC201(sender, effectProperty);
									break;
								case "203":
									{
										value = this.SDC_Rune(sender, effectProperty, 0);
										targets.AddUnqiue(this.SDC203_Target(sender, effectProperty));
										int num5 = this.SDC203_Devote(sender, effectProperty);
										num += this.SDC203_Damage(sender, effectProperty, num5);
										break;
									}
								case "204":
									{
										value = this.SDC_Rune(sender, effectProperty, 0);
										targets.AddUnqiue(this.SDC204_Target(sender, effectProperty));
										int num6 = this.SDC204_Devote(sender, effectProperty);
										num += this.SDC204_Damage(sender, effectProperty, num6);
										break;
									}
								case "217":
									value = this.SDC_Rune(sender, effectProperty, 0);
									targets.AddUnqiue(this.SDC217_Target(sender, effectProperty));
									num += this.SDC217_Damage(sender, effectProperty);
									flag5 = false;
									break;
								case "71":
									value = this.SDC_Rune(sender, effectProperty, 1);
									targets.AddUnqiue(this.SDC71_Target(sender, effectProperty));
									num += this.SDC71_Damage(sender, effectProperty);
									break;
								case "123":
									value = this.SDC_Rune(sender, effectProperty, 1);
									targets.AddUnqiue(this.SDC123_Target(sender, effectProperty));
									num += this.SDC123_Damage(sender, effectProperty);
									break;
								case "124":
									value = this.SDC_Rune(sender, effectProperty, 0);
									targets.AddUnqiue(this.SDC124_Target(sender, effectProperty));
									num += this.SDC124_Damage(sender, effectProperty);
									break;
								case "128":
									value = this.SDC_Rune(sender, effectProperty, 1);
									targets.AddUnqiue(this.SC_FindTargets(sender, effectProperty, true, false, false));
									num += this.SDC128_Damage(sender, effectProperty);
									break;
								case "152":
									{
										value = this.SDC_Rune(sender, effectProperty, 1);
										List<Pet> list3 = new List<Pet>();
										float num7;
										this.SDC152_Damage(sender, effectProperty, out list3, out num7);
										targets.AddUnqiue(list3);
										num += num7;
										flag5 = false;
										break;
									}
								case "164":
									{
										value = this.SDC_Rune(sender, effectProperty, 1);
										List<Pet> list4 = new List<Pet>();
										float num8;
										this.SDC164_Damage(sender, effectProperty, out list4, out num8);
										targets.AddUnqiue(list4);
										num += num8;
										break;
									}
								case "166":
									{
										List<Pet> list5 = new List<Pet>();
										float num9;
										this.SDC166_Damage(sender, effectProperty, out list5, out num9);
										// Only this type sets the secondary rune, which becomes
										// z2.
										value2 = this.SDC_Rune(sender, effectProperty, 2);
										targets.AddUnqiue(list5);
										num += num9;
										break;
									}
								case "169":
									targets.AddUnqiue(this.SC_FindTargets(sender, this.PP_WhereF(effectProperty, 0, 2), this.PP_WhereM(effectProperty, 0, 1), 0, 0, true, false, false, false, null));
									num += this.SDC_Damage(sender, this.PP_WhereV(effectProperty, 0, 0f), this.PP_WhereU(effectProperty, 0, 0), GameEngine_Pet.Skill.BuffAbility.Which.Attack);
									value = this.SDC_Rune(sender, effectProperty, 0);
									break;
								case "433":
									value = this.SDC_Rune(sender, effectProperty, 0);
									targets.AddUnqiue(this.SDC433_Target(sender, effectProperty));
									num += this.SDC433_Damage(sender, effectProperty);
									this.AddBuff(sender, sender, this.SDC433_Effect(sender, effectProperty), true, false);
									break;
								case "439":
									{
										List<Pet> list6 = this.SC_FindTargets(sender, this.PP_WhereF(effectProperty, 0, 2), this.PP_WhereM(effectProperty, 0, 1), this.PP_WhereP(effectProperty, 0, 0), this.PP_WhereC(effectProperty, 0, 0), true, false, false, false, null);
										targets.AddUnqiue(list6);
										targets.AddUnqiue(this.SC_FindTargets(sender, this.PP_WhereF(effectProperty, 1, 2), this.PP_WhereM(effectProperty, 1, 1), this.PP_WhereP(effectProperty, 2, 0), this.PP_WhereC(effectProperty, 1, 0), true, true, false, false, list6));
										// Seeds the chain index that calculateFinalDamage uses to
										// pick per-target damage entries. The second lookup is
										// passed list6. num is replaced by the sender's ability
										// value, and calculateFinalDamage computes the per-hit
										// damage later.
										this.chainAttackTargetIndex = 1 - list6.Count<Pet>();
										num = this.SC_PetAbility(sender, 1, true);
										value = this.SDC_Rune(sender, effectProperty, 1);
										break;
									}
								case "441":
									{
										List<Pet> collection = this.SC_FindTargets(sender, this.PP_WhereF(effectProperty, 0, 2), this.PP_WhereM(effectProperty, 0, 1), this.PP_WhereP(effectProperty, 0, 0), this.PP_WhereC(effectProperty, 0, 0), true, false, false, false, null);
										targets.AddUnqiue(collection);
										// Percent damage with no rune. All four buff permissions
										// and the kizuna boost are turned off.
										num = this.PP_WhereV(effectProperty, 0, 0f);
										value3 = PetDamageType.Percent;
										value = BlockType.NONE;
										flag = false;
										flag2 = false;
										flag3 = false;
										flag4 = false;
										flag5 = false;
										break;
									}
							}
						}
					}
				}
			}
		}
		if (sender.kizunaOpen && flag)
		{
			num += KizunaAffect.AffectSkill.GetBoost<KizunaAffect.AffectSkill.DamageUp>(sender, num);
		}
		// The total is floored with a minimum of 1, so 0.7 becomes 1.
		int num13 = Mathf.FloorToInt(num);
		if (num13 < 1)
		{
			num13 = 1;
		}
		CurrentRoundAttack currentRoundAttack = new CurrentRoundAttack
		{
			x = 
			{
				Value = num13
			},
			y = 
			{
				Value = (int)value3
			},
			z = 
			{
				Value = (int)value
			},
			z2 = 
			{
				Value = (int)value2
			},
			isSkillAttack = true,
			skill = skill
		};
		currentRoundAttack.targets.AddUnqiue(targets);
		currentRoundAttack.couldSelfBuff = flag2;
		currentRoundAttack.couldSelfDeBuff = flag3;
		currentRoundAttack.couldTargetBuff = flag4;
		currentRoundAttack.couldTargetDeBuff = flag5;
		// The buff mask packs the permissions: 1 for self buff, 2 for self debuff, 4 for target
		// buff and 8 for target debuff. All allowed except target debuff gives 7.
		if (sender.skillWriter != null)
		{
			sender.skillWriter.attack.Add(new BattleSkillWriter.Attack
			{
				damage = num13,
				type = value3,
				rune = value,
				targets = new List<string>(from p in targets
										   select p.PetData.SerialId),
				buff = ((!flag2) ? 0 : 1) | ((!flag3) ? 0 : 2) | ((!flag4) ? 0 : 4) | ((!flag5) ? 0 : 8)
			});
		}
		return currentRoundAttack;
	}

	/// <summary>
	/// Acts only on type 411. It plays Destroy on track 3 and removes the skeleton's parent object
	/// when track 3 ends. At DestructiontLevel 1 it attaches the IceLockLV1 prefab looping Idle,
	/// with its events sent to Event.
	/// </summary>
	private void destructEnemyBlock(EnemyBlock b)
	{
		if (b._type == 411)
		{
			Utility.Log("destructEnemyBlock ICE_BLOCK destructEnemyBlock ICE_BLOCK destructEnemyBlock ICE_BLOCK destructEnemyBlock ICE_BLOCK");
			SkeletonAnimation skeleltonAnim = b.gameObject.GetComponentInChildren<SkeletonAnimation>();
			if (skeleltonAnim)
			{
				skeleltonAnim.state.SetAnimation(3, "Destroy", false);
				skeleltonAnim.state.End += delegate(Spine.TrackEntry entry)
				{
					if (entry.TrackIndex == 3)
					{
						Destroy(skeleltonAnim.gameObject.transform.parent.gameObject);
					}
				};
			}
			if (b.DestructiontLevel == 1)
			{
				GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PuzzleGame/Blocks/IceLockLV1") as GameObject);
				gameObject.transform.parent = b.gameObject.transform;
				gameObject.transform.localScale = Vector3.one;
				gameObject.transform.localPosition = Vector3.zero;
				SkeletonAnimation componentInChildren = gameObject.GetComponentInChildren<SkeletonAnimation>();
				if (componentInChildren)
				{
					componentInChildren.state.SetAnimation(0, "Idle", true);
					componentInChildren.state.Event += this.Event;
				}
			}
		}
	}

	/// <summary>
	/// A type 411 block is cleared and replaced by the type stored in CustomInfo root_type. Above
	/// 400 and above 200 it becomes a special block, otherwise a new color block. Every other type
	/// goes through destroyBlock.
	/// </summary>
	private void destroyEnemyBlock(EnemyBlock b)
	{
		if (b._type == 411)
		{
			b._sprite.spriteName = null;
			BlockType blockType = (BlockType)b.CustomInfo["root_type"];
			if ((int)blockType > 400)
			{
				this.replaceWithSpecialBlockType(blockType, b, false, 1f);
				// After replacement, the block now at the same tile is destroyed at once.
				if (blockType == BlockType.DEATH_BLOCK)
				{
					(this._tiles[b.x, b.y] as EnemyBlock).DestroyThisBlock();
				}
			}
			else if ((int)blockType > 200)
			{
				this.replaceWithSpecialBlockType(blockType, b, false, 1f);
			}
			else
			{
				this.replaceWithBlock(this.pushNewColorBlock((int)blockType, false), b, false, 1f, false);
			}
		}
		else
		{
			this.destroyBlock(b);
		}
	}

	/// <summary>
	/// Only type 401 has an effect here.
	/// </summary>
	private void triggerEnemyBlockEffect(EnemyBlock b)
	{
		if (!b.isEnemyBlock())
		{
			return;
		}
		if (b._type == 401)
		{
			base.StartCoroutine(this.deathBlockEffect(b));
		}
	}

	/// <summary>
	/// Scales a copy of the block's sprite up, destroys the block, then flies the copy up while
	/// shrinking and removes it. Next it hides the enemy HP bars and plays the grim reaper cast on
	/// the death track. Damage comes from that animation's CriticalHit event through Event. When
	/// the animation ends, the board is refilled, the bars return and game over starts if the
	/// player is dead.
	/// </summary>
	private IEnumerator deathBlockEffect(EnemyBlock b)
	{
		UnityEngine.GameObject ddWW = new UnityEngine.GameObject();
		UISprite spr = ddWW.AddComponent<UISprite>();
		spr.atlas = b._sprite.atlas;
		spr.spriteName = b.spriteName;
		spr.width = 100;
		spr.height = 100;
		ddWW.transform.parent = this._drawAfter.transform;
		ddWW.transform.localScale = Vector3.one;
		ddWW.transform.localPosition = b.gameObject.transform.localPosition;
		TweenScale.Begin(ddWW, 0.5f, new Vector3(3f, 3f, 3f));
		SoundManger.PlaySound("skull.mp3");
		this.destroyBlock(b);
		// This waits 0.75 seconds.
		yield return new WaitForSeconds(0.5f * 3 / 2);
		TweenPosition.Begin(ddWW, 0.25f, new Vector3(0f, 260f, 0f));
		TweenScale.Begin(ddWW, 0.25f, new Vector3(0.1f, 0.1f, 0.1f));
		yield return new WaitForSeconds(0.25f);
		Destroy(ddWW);

		foreach (Pet p in this._enemyPets)
		{
			if (p != null)
			{
				p._hpBarGuage.gameObject.transform.parent.gameObject.SetActive(false);
			}
		}

		GameObject effectObject = Instantiate(this.prefabGrimReaper);
		effectObject.transform.parent = this._drawAfter.transform;
		effectObject.transform.localPosition = new Vector3(0f, 0f, -1000f);
		effectObject.transform.localScale = Vector3.one;
		SkeletonAnimation component = effectObject.GetComponentInChildren<SkeletonAnimation>();
		if (component)
		{
			component.state.SetAnimation(CoreGameSystem.EnemyBlock_Death_PlayAnimationTrackIndex, "SkillCast", false);
			component.state.Event += this.Event;
			component.state.End += delegate (Spine.TrackEntry entry)
			{
				Destroy(effectObject);

				this._top_field.GetComponent<Field>().resumeDarkPlay();
				this.FillBlocks(true);

				foreach (Pet p in this._enemyPets)
				{
					if (p != null)
					{
						p._hpBarGuage.gameObject.transform.parent.gameObject.SetActive(true);
					}
				}

				if (this.currentMode.IsPlayerDead)
				{
					base.StartCoroutine(this.GameOver(SocketReason.LoseDeath, this.currentMode.HasEaster, false));
				}
			};
		}
		// darkPlay is started as soon as the reaper animation is set up. The End handler later
		// calls resumeDarkPlay to undo it.
		this._top_field.GetComponent<Field>().darkPlay();
		yield break;
	}

	/// <summary>
	/// Handles Spine events. CriticalHit hurts the player only on the death-block track. Shake sets
	/// a 1.5 duration and a range that doubles from 12 for Int 0 to 192 for Int 4, and any other
	/// Int keeps the previous range. PlaySound plays the event's string.
	/// </summary>
	private void Event(Spine.TrackEntry entry, Spine.Event e)
	{
		if (e.Data.Name == "CriticalHit")
		{
			if (entry.TrackIndex == CoreGameSystem.EnemyBlock_Death_PlayAnimationTrackIndex)
			{
				// The damage is 35% of the player's max HP, so 10000 gives 3500. Every player pet
				// plays a dark hit.
				float num = (float)(this.currentMode.GetPlayerHPMax(true) * 0.35);
				foreach (Pet pet in this._playerPets)
				{
					pet.AttackedPlay(null, BlockType.COLOR_DARK, false);
				}
				this.damageOnPlayer(num);
				return;
			}
		}
		else
		{
			if (e.Data.Name == "Shake")
			{
				this._pShakingScreen = 1.5f;
				if (e.Int == 0)
				{
					this._pShakeRange = 12f;
					return;
				}
				if (e.Int == 1)
				{
					this._pShakeRange = 24f;
					return;
				}
				if (e.Int == 2)
				{
					this._pShakeRange = 48f;
					return;
				}
				if (e.Int == 3)
				{
					this._pShakeRange = 96f;
					return;
				}
				if (e.Int == 4)
				{
					this._pShakeRange = 192f;
					return;
				}
			}
			else
			{
				if (e.Data.Name == "PlaySound")
				{
					SoundManger.PlaySound(e.String);
					return;
				}
			}
		}
	}

	/// <summary>
	/// The showAlertDisconnect guard allows only one alert. Play stops at once. On confirm, it
	/// re-initialises the main scene if a loading screen is showing, otherwise it runs GameOver
	/// with LoseDisconnect, passing !forceQuit and forceQuit.
	/// </summary>
	public virtual void ForceQuitGame(bool hostQuit = false, bool forceQuit = false)
	{
		if (this.showAlertDisconnect)
		{
			return;
		}
		string quitGameMessage = this.GetQuitGameMessage(hostQuit);
		this.showAlertDisconnect = true;
		this._canPlay = false;
		this.showMsgBox = Utility.ShowAlertMessageBox(string.Empty, quitGameMessage, string.Empty, delegate
		{
			if (SceneLoading.isShowLoading)
			{
				this.initMainSceneAndUnloadCaches();
			}
			else
			{
				base.StartCoroutine(this.GameOver(SocketReason.LoseDisconnect, !forceQuit, forceQuit));
			}
		}, NGUIText.Alignment.Center, 0);
		this.showMsgBox.TouchBlocker(true);
		this.changeGameState(GameState.GAME_WORKING);
	}

	/// <summary>
	/// The host-quit text is used only when hostQuit is set and this client is not the host.
	/// Otherwise the disconnect text is used.
	/// </summary>
	protected virtual string GetQuitGameMessage(bool hostQuit = false)
	{
		string arg = string.Empty;
		if (hostQuit && !this.isHost)
		{
			arg = Localization.Get("coop_battle_hostquit");
		}
		else
		{
			arg = Localization.Get("coop_battle_discon");
		}
		return arg;
	}

	/// <summary>
	/// Starts the TimeoutGameOver coroutine on this component.
	/// </summary>
	public void TimeoutQuitGame()
	{
		base.StartCoroutine(this.TimeoutGameOver());
	}
}
