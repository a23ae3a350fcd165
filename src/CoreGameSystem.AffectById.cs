/*
 * Turns one skill-effect record into game effects by matching its type ID string and calling the
 * helper for that ID. Most cases follow one of two forms. In the first, a one-argument overload
 * (or SC_FindTargets) yields the targets, and a per-target overload builds a buff that is handed
 * to the caller's addBuff callback. In the second, a buff is built for the sender alone. Several
 * cases skip when the trigger is passive and the buff is already present. Some cases apply their
 * effect inside the helper, or return the helper's result at once and bypass the shared logging
 * step. Every case that leaves the switch normally, including an unmatched ID, records the ID on
 * the sender's skillWriter when one exists, then returns true.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameDataEditor;
using GameEngine_Pet;
using GameEngine_Pet.Skill;
using GameEngine_Pet.TierItem;
using UniRx;

public partial class CoreGameSystem : MonoBehaviour {
	/// <summary>
	/// Returns false only when case 30's check fails, or when one of the direct-return IDs (32, 33,
	/// 34, 136, 137, 412) gets false from its helper. Every other path returns true. addBuff
	/// receives each (target, buff) pair, and the caller decides what adding means. isGlyphBuff is
	/// read only by the cases that set showEffectAfterMoveIn.
	/// </summary>
	protected bool checkAffectProperties(Pet sender, GameEngine_Pet.Skill.EffectProperty_v2 pp, bool isPassive, System.Action<Pet, Status_Buff> addBuff, bool isGlyphBuff = false) {
		var addBuffFunc = addBuff;
		// The ID is compared as a string. An ID matching no case falls straight through to the
		// skillWriter logging and still returns true.
		var id = pp.Type.ID;
		switch (id) {
			// SAC2(sender, pp) yields the targets, and SAC2(sender, pp, target) builds one buff
			// per target. Many cases below repeat this two-overload form under their own number.
			case "2": { // 牽制
				foreach (var target in SAC2(sender, pp)) {
					// When the trigger is passive, a target already holding Buff2 (as tested with
					// flags true, false, true) is skipped, so it does not get a second one. Active
					// triggers add unconditionally.
					if (isPassive && target.AnyBuff<Buff2>(true, false, true)) continue;
					addBuffFunc(target, SAC2(sender, pp, target));
				}
				break;
			}

			case "6": { // 封印
				foreach (var target in SAC6(sender, pp)) {
					// Each target's Buff423 list is scanned, and the first one whose skillActive()
					// is true makes the target immune. Immunity shows the passive effect only when
					// that buff is a glyph effect, always shows the localized immune text, and
					// stops the scan.
					var isLocked = false;
					foreach (var immune in target.GetAllBuffs<Buff423>()) {
						isLocked |= immune.skillActive();
						if (isLocked) {
							if (immune.isGlyphEffect) {
								ShowPassiveEffect(target);
							}
							displayBuffText(Localization.Get("immune"), target);
							break;
						}
					}
					if (isLocked) continue;
					// This overload receives the system itself and applies the effect directly.
					// The addBuff callback is never used for this ID.
					SAC6(this, sender, pp, target);
				}
				break;
			}

			case "9" : { // 造成傷害
				// The two extra true arguments select a different target search from the plain
				// SC_FindTargets(sender, pp) overload. The buff comes from SAC10, the same builder
				// used by IDs 10, 61 and 90.
				foreach (var target in SC_FindTargets(sender, pp, true, true)) {
					addBuffFunc(target, SAC10(sender, pp, target));
				}
				break;
			}

			// IDs 61, 10 and 90 share one body. When PP_WhereS(pp) returns 139, targets are found
			// with the same two-flag search as case 9; any other value uses the plain search.
			// Cases 442, 448 and 449 branch on 139 in the same way.
			case "61":
			case "10":
			case "90": {
				// Destroy Block Skill (139)
				if (PP_WhereS(pp) == 139) {
					foreach (var target in SC_FindTargets(sender, pp, true, true)) {
						addBuffFunc(target, SAC10(sender, pp, target));
					}
				} else {
					foreach (var target in SC_FindTargets(sender, pp)) {
						addBuffFunc(target, SAC10(sender, pp, target));
					}
				}
				// This is set once after the loop, even when no target was found, and only for
				// glyph-sourced calls.
				if (isGlyphBuff) sender.showEffectAfterMoveIn = true;
				break;
			}

			case "11" : { // 傷害吸收
				// SAC11 may return null for a target. That target is then skipped instead of being
				// passed to the callback. Cases 14, 18 and 113 use the same guard.
				foreach (var target in SAC11(sender, pp)) {
					var buff = SAC11(sender, pp, target);
					if (buff != null) addBuffFunc(target, buff);
				}
				break;
			}

			case "12": { // 減少迴避
				// This buff is always placed on the sender, with no target search.
				addBuffFunc(sender, SAC12(sender, pp));
				break;
			}

			case "13": {
				addBuffFunc(sender, SAC13(sender, pp));
				break;
			}

			case "14": {
				foreach (var target in SAC14(sender, pp)) {
					var buff = SAC14(sender, pp, target);
					if (buff != null) addBuffFunc(target, buff);
				}
				break;
			}

			case "17": { // 無效化狀態異常
				// A null result means nothing is added, but the ID is still logged after the
				// switch.
				var buff = SAC17(sender, pp);
				if (buff == null) break;
				addBuffFunc(sender, buff);
				break;
			}

			case "18": { // 無效化攻擊/方塊類型沒用的
				foreach (var target in SAC18(sender, pp)) {
					var buff = SAC18(sender, pp, target);
					if (buff != null) addBuffFunc(target, buff);
				}
				break;
			}

			case "19": { // 封印1
				// The passive guard here tests the sender for BuffBlockExchange.Buff19, not a type
				// named after the ID.
				if (isPassive && sender.AnyBuff<BuffBlockExchange.Buff19>(true, false, true)) break;
				addBuffFunc(sender, SAC19(sender, pp));
				break;
			}

			case "20": { // 回合苦痛
				foreach (var target in SAC20(sender, pp)) {
					addBuffFunc(target, SAC20(sender, pp, target));
				}
				break;
			}

			case "21": { // 遺言回合苦痛
				foreach (var target in SAC21(sender, pp)) {
					addBuffFunc(target, SAC21(sender, pp, target));
				}
				break;
			}

			case "22": { // 移動鎖定
				addBuffFunc(sender, SAC22(sender, pp));
				break;
			}

			case "23": {
				foreach (var target in SAC23(sender, pp)) {
					addBuffFunc(target, SAC23(sender, pp, target));
				}
				break;
			}

			case "24": { // 重置回合
				foreach (var target in SAC24(sender, pp)) {
					addBuffFunc(target, SAC24(sender, pp, target));
				}
				break;
			}

			case "25": { // 被攻擊加攻擊，方塊類型沒用的
				foreach (var target in SAC25(sender, pp)) {
					addBuffFunc(target, SAC25(sender, pp, target));
				}
				break;
			}

			case "26": { // 弱點攻擊，傷害類型沒用的
				foreach (var target in SAC26(sender, pp)) {
					addBuffFunc(target, SAC26(sender, pp, target));
				}
				break;
			}

			case "27": { // 武器攻擊
				addBuffFunc(sender, SAC27(sender, pp));
				break;
			}

			case "28": { // 型態攻擊
				// SAC27 is called, so IDs 27 and 28 produce their buff from the same builder.
				addBuffFunc(sender, SAC27(sender, pp)); // skill27
				break;
			}

			case "29": { // 型態攻擊
				addBuffFunc(sender, SAC29(sender, pp));
				break;
			}

			case "30": {
				// SAC30 returns a bool rather than a buff. When it is false, the method returns
				// false at once and the ID is not logged. When it is true, the method breaks to
				// the normal logging and returns true.
				if (!SAC30(sender, pp)) return false; // 20DMG Defence
				break;
			}

			case "31": { // Renew
				var buff = SAC31(sender, pp);
				if (buff == null) break;
				addBuffFunc(sender, buff);
				break;
			}

			// These three IDs return their helper's result directly. No skillWriter entry is
			// recorded for them, whatever the result.
			case "32": return SAC32(sender, pp);
			case "33": return SAC33(sender, pp);
			case "34": return SAC34(sender, pp);

			case "35": { // Reduce Dmg of Color
				addBuffFunc(sender, SAC35(sender, pp));
				break;
			}

			case "36": {
				foreach (var target in SAC36(sender, pp)) {
					addBuffFunc(target, SAC36(sender, pp, target));
				}
				break;
			}

			case "37": {
				foreach (var target in SAC37(sender, pp)) {
					addBuffFunc(target, SAC37(sender, pp, target));
				}
				break;
			}

			case "38": {
				foreach (var target in SAC38(sender, pp)) {
					// Targets come from SAC38, but each buff is built by SAC37, as in case 37.
					addBuffFunc(target, SAC37(sender, pp, target));
				}
				break;
			}

			case "39": {
				foreach (var target in SAC39(sender, pp)) {
					// Each target receives two buffs per pass, the A buff first and then the B
					// buff.
					addBuffFunc(target, SAC39A(sender, pp, target));
					addBuffFunc(target, SAC39B(sender, pp, target));
				}
			} break;

			case "40": {
				foreach (var target in SAC40(sender, pp)) {
					// The per-target overload applies the effect itself and returns nothing to
					// add. Cases 41, 51, 63, 213, 216 and 443 to 445 work the same way.
					SAC40(sender, pp, target);
				}
				break;
			}

			case "41": {
				foreach (var target in SAC41(sender, pp)) {
					SAC41(sender, pp, target);
				}
				break;
			}

			case "42": {
				addBuffFunc(sender, SAC42(sender, pp));
				break;
			}

			case "43": { // 移動調整(相同方向)
				foreach (var target in SAC43(sender, pp)) {
					addBuffFunc(target, SAC43(sender, pp, target));
				}
				break;
			}

			case "44": { // 方塊位置情報增加
				foreach (var target in SAC44(sender, pp)) {
					addBuffFunc(target, SAC44(sender, pp, target));
				}
				break;
			}

			case "45": { // 神回復
				// A player sender uses _godPet and any other sender uses _enemyGodPet. When the
				// chosen pet is null, nothing is applied, though the ID is still logged. The
				// chosen pet is passed into every buff.
				var oppositeGod = sender.IsPlayer ? _godPet : _enemyGodPet;
				if (oppositeGod == null) break;
				foreach (var target in SAC45(sender, pp)) {
					if (isPassive && target.AnyBuff<Buff45>(true, false, true)) continue;
					addBuffFunc(target, SAC45(sender, pp, target, oppositeGod));
				}
				break;
			}

			case "46": { // 广域ダメージ戦神補正無効
				// The two-argument SAC46 is a bool gate. Targets do not come from pp but from the
				// fixed search SC_FindTargets(sender, 1, 2), which cases 47 and 209 also use.
				if (!SAC46(sender, pp)) break;
				var targets = SC_FindTargets(sender, 1, 2);
				foreach (var target in targets) {
					addBuffFunc(target, SAC46(sender, pp, target));
				}
				break;
			}

			case "47": { // 広域ダメージ開始時間遅刻
				// This applies only while Mode.moveRound is below 1. For example, moveRound 0 adds
				// the buffs and moveRound 1 skips them.
				if (Mode.moveRound >= 1) break;
				var targets = SC_FindTargets(sender, 1, 2);
				foreach (var target in targets) {
					addBuffFunc(target, SAC47(sender, pp, target));
				}
				break;
			}

			case "50": { // 連鎖回復, skill140 removed
				// Heal power is computed once and shared by all targets. With kizunaOpen, the
				// boost computed from that power is added. For example, a power of 100 with a
				// boost of 20 heals each target by 120.
				var targets = SAC50(sender, pp);
				if (targets.Count > 0) {
					var power = SAC50Heal(sender, pp);
					if (sender.kizunaOpen) power += KizunaAffect.AffectSkill.GetBoost<KizunaAffect.AffectSkill.Heal>(sender, power);
					foreach (var target in targets) {
						if (target.IsEnemy) {
							// Enemy targets are healed through healOnPet with both flags true. All
							// others go through healOnPlayer.
							healOnPet(power, target, true, true);
						} else {
							healOnPlayer(power, target);
						}
						// Only an active trigger removes each healed target's 140 buff.
						if (!isPassive) Remove140(target);
					}
					// This runs once after every heal, and only when at least one target was
					// found.
					WillDeadThisRound();
				}
				break;
			}

			case "51": { // 広域攻撃遂行（挑発）
				foreach (var target in SAC51(sender, pp)) {
					SAC51(sender, pp, target);
				}
				break;
			}

			case "52": { // 戦神補正無効
				addBuffFunc(sender, SAC52(sender, pp));
				break;
			}

			case "62": { // firmDef
				// From here on, many cases get their targets from SC_FindTargets(sender, pp)
				// instead of an ID-specific overload. The per-target builder still takes the
				// target.
				foreach (var target in SC_FindTargets(sender, pp)) {
					addBuffFunc(target, SAC62(sender, pp, target));
				}
				break;
			}

			case "63": { // breakBarrier
				foreach (var target in SC_FindTargets(sender, pp)) {
					SAC63(sender, pp, target);
				}
				break;
			}

			case "64": { // restrictDivine
				// AffectValues[0] is read as a percentage and clamped to 0..1. For example, 40
				// gives 0.4, 150 gives 1 and -20 gives 0. pp.AffectValues must have at least one
				// entry, or the indexing throws.
				var checkPercent = Mathf.Clamp01(((float) pp.AffectValues[0].Value) / 100f);; // 0 ~ 1
				var isHigher = true; // default
				if (sender.IsPlayer) {
					// Which side's percent is tested depends on the sender and on
					// AffectFactions[1].ID, which requires at least two faction entries. For a
					// player sender, ID 2 tests the enemy percent and any other ID tests the
					// player percent; the mapping is mirrored for other senders. CompareTo >= 0
					// means an equal value counts as higher. For example, 0.4 against 0.4 chooses
					// SAC64A.
					isHigher = (pp.AffectFactions[1].ID != 2 ? Mode.GetPlayerPercent() : Mode.GetEnemyPercent()).CompareTo(checkPercent) >= 0;
				} else {
					isHigher = (pp.AffectFactions[1].ID != 2 ? Mode.GetEnemyPercent() : Mode.GetPlayerPercent()).CompareTo(checkPercent) >= 0;
				}
				foreach (var target in SC_FindTargets(sender, pp)) {
					// isHigher is fixed before the loop, so every target gets the same variant, A
					// or B.
					if (isHigher) {
						addBuffFunc(target, SAC64A(sender, pp, target));
					} else {
						addBuffFunc(target, SAC64B(sender, pp, target));
					}
				}
				break;
			}

			case "66": { // dmg received
				foreach (var target in SC_FindTargets(sender, pp)) {
					addBuffFunc(target, SAC66(sender, pp, target));
				}
				break;
			}

			case "67": { // 移動中廻避%up
				foreach (var target in SC_FindTargets(sender, pp)) {
					addBuffFunc(target, SAC67(sender, pp, target));
				}
				break;
			}

			case "68": { // 移動中廻避%up
				foreach (var target in SC_FindTargets(sender, pp)) {
					addBuffFunc(target, SAC68(sender, pp, target));
				}
				break;
			}

			case "69": { // 移動中廻避%up
				foreach (var target in SC_FindTargets(sender, pp)) {
					addBuffFunc(target, SAC69(sender, pp, target));
				}
				break;
			}

			case "70": { // dmg dealt (physical, bullet etc)
				foreach (var target in SC_FindTargets(sender, pp)) {
					addBuffFunc(target, SAC70(sender, pp, target));
				}
				break;
			}

			case "72": {
				// Unlike the passive guards, this check runs on every trigger and uses the flags
				// false, true, true. Any matching Buff72 on the sender blocks a new one.
				if (sender.AnyBuff<Buff72>(false, true, true)) break;
				addBuffFunc(sender, SAC72(sender, pp));
				break;
			}

			case "73": {
				foreach (var target in SC_FindTargets(sender, pp)) {
					// SAC73 is given no target. It is called once per found target with the same
					// arguments.
					addBuffFunc(target, SAC73(sender, pp));
				}
				break;
			}

			case "74": {
				// This passive guard recurs in many self-buff cases below. A passive trigger is
				// skipped when the sender already holds that buff type (flags true, false, true),
				// while an active trigger always adds.
				if (isPassive && sender.AnyBuff<Buff74>(true, false, true)) break;
				addBuffFunc(sender, SAC74(sender, pp));
				break;
			}

			case "75": { // 周りの衰弱
				foreach (var target in SC_FindTargets(sender, pp)) {
					// Two buffs are built with the roles of sender and target swapped, and they
					// are linked through their other fields before either is added. The sender
					// gets one buff per target, so three targets put three buffs on the sender.
					// Case 440 follows the same pattern.
					var self = SAC75(sender, pp, target);
					var targetBuff = SAC75(target, pp, sender);
					self.other = targetBuff;
					targetBuff.other = self;
					addBuffFunc(sender, self);
					addBuffFunc(target, targetBuff);
				}
				break;
			}

			case "76": { // ターゲット衰弱　ターゲットが見つからなかったら失敗かつ大団結はであることのスキル
				// Targets are the team from GetTeam(sender.IsPlayer, sender.IsEnemy), not a search
				// driven by pp. Case 155 uses the same source.
				foreach (var target in GetTeam(sender.IsPlayer, sender.IsEnemy)) {
					addBuffFunc(target, SAC76(sender, pp, target));
				}
				break;
			}

			case "77": {
				if (isPassive && sender.AnyBuff<Buff77>(true, false, true)) break;
				addBuffFunc(sender, SAC77(sender, pp));
				break;
			}

			case "78": {
				foreach (var target in SC_FindTargets(sender, pp)) {
					addBuffFunc(target, SAC78(sender, pp, target));
				}
				break;
			}

			case "79": { // unlucky buff
				if (isPassive && sender.AnyBuff<Buff79>(true, false, true)) break;
				addBuffFunc(sender, SAC79(sender, pp));
				break;
			}

			case "80": { // lucky buff
				if (isPassive && sender.AnyBuff<Buff80>(true, false, true)) break;
				addBuffFunc(sender, SAC80(sender, pp));
				break;
			}

			case "81": { // 残り回数攻撃計算(Passive)
				if (isPassive && sender.AnyBuff<Buff81>(true, false, true)) break;
				addBuffFunc(sender, SAC81(sender, pp));
				break;
			}

			case "82": { // 残り回数攻撃計算
				if (isPassive && sender.AnyBuff<Buff82>(true, false, true)) break;
				addBuffFunc(sender, SAC82(sender, pp));
				break;
			}

			case "83": { // 残り回数攻撃計算
				if (isPassive && sender.AnyBuff<Buff83>(true, false, true)) break;
				addBuffFunc(sender, SAC83(sender, pp));
				break;
			}

			case "84": { // 残り回数攻撃計算
				if (isPassive && sender.AnyBuff<Buff84>(true, false, true)) break;
				addBuffFunc(sender, SAC84(sender, pp));
				break;
			}

			case "85": { // 残り回数攻撃計算
				if (isPassive && sender.AnyBuff<Buff85>(true, false, true)) break;
				addBuffFunc(sender, SAC85(sender, pp));
				break;
			}

			case "86": { // 残り回数攻撃計算
				if (isPassive && sender.AnyBuff<Buff86>(true, false, true)) break;
				addBuffFunc(sender, SAC86(sender, pp));
				break;
			}

			case "87": {
				if (isPassive && sender.AnyBuff<Buff87>(true, false, true)) break;
				addBuffFunc(sender, SAC87(sender, pp));
				break;
			}

			case "88": {
				if (isPassive && sender.AnyBuff<Buff88>(true, false, true)) break;
				addBuffFunc(sender, SAC88(sender, pp));
				break;
			}

			case "89": {
				foreach (var target in SAC89(sender, pp)) {
					addBuffFunc(target, SAC89(sender, pp, target));
				}
				break;
			}

			case "91": {
				if (isPassive && sender.AnyBuff<Buff91>(true, false, true)) break;
				addBuffFunc(sender, SAC91(sender, pp));
				break;
			}

			case "92": {
				if (isPassive && sender.AnyBuff<Buff92>(true, false, true)) break;
				addBuffFunc(sender, SAC92(sender, pp));
				break;
			}

			case "93": {
				if (isPassive && sender.AnyBuff<Buff93>(true, false, true)) break;
				addBuffFunc(sender, SAC93(sender, pp));
				break;
			}

			case "94": {
				if (isPassive && sender.AnyBuff<Buff94>(true, false, true)) break;
				addBuffFunc(sender, SAC94(sender, pp));
				break;
			}

			case "95": {
				if (isPassive && sender.AnyBuff<Buff95>(true, false, true)) break;
				addBuffFunc(sender, SAC95(sender, pp));
				break;
			}

			case "96": {
				if (isPassive && sender.AnyBuff<Buff96>(true, false, true)) break;
				addBuffFunc(sender, SAC96(sender, pp));
				break;
			}

			case "97": {
				foreach (var target in SC_FindTargets(sender, pp)) {
					addBuffFunc(target, SAC97(sender, pp, target));
				}
				break;
			}

			case "98": {
				foreach (var target in SC_FindTargets(sender, pp)) {
					addBuffFunc(target, SAC98(sender, pp, target));
				}
				break;
			}

			case "99": {
				if (isPassive && sender.AnyBuff<Buff99>(true, false, true)) break;
				addBuffFunc(sender, SAC99(sender, pp));
				break;
			}

			case "106": {
				addBuffFunc(sender, SAC106(sender, pp));
				break;
			}

			case "113": {
				// A null buff for a target is skipped.
				foreach (var target in SAC113(sender, pp)) {
					var buff = SAC113(sender, pp, target);
					if (buff != null) addBuffFunc(target, buff);
				}
				break;
			}

			case "114": {
				var buff = SAC114(sender, pp);
				addBuffFunc(sender, buff);
				// The two flags are set on the buff after it has been passed to the callback.
				buff.FirstMove = buff.FirstRound = true;
				break;
			}

			case "115": {
				// The value is floored before use. For example, 2.7 adds 2 and -1.5 adds -2 to
				// each target's skill cooldown.
				var value = Mathf.FloorToInt((float) pp.AffectValues[0].Value);
				foreach (var target in SAC115(sender, pp)) {
					target.IncSkillCD(value);
				}
				break;
			}
			case "116":
			case "2015": {
				// IDs 116 and 2015 share this body. A null buff adds nothing. Otherwise core,
				// isPassive and FirstRound are set before the buff is handed to the callback.
				var buff = SAC116(sender, pp);
				if (buff == null) break;
				buff.core = this;
				buff.isPassive = isPassive;
				buff.FirstRound = false;

				if (sender.IsPlayer) {
					// For player senders only, the remaining move count is raised by buff.extra
					// truncated to int. For example, 5 remaining with an extra of 2.9 sets 7.
					// Enemy senders leave the move count unchanged.
					var temp = MoveGetRemain();
					temp += (int) buff.extra;
					MoveSetRemain(temp, true);
				}
				
				addBuffFunc(sender, buff);
				break;
			}

			case "118": {
				// The floored value is made non-negative and then passed negated, so cooldowns
				// only move down. For example, -2.5 floors to -3, becomes 3, and is passed as -3
				// with false.
				var value = Mathf.Abs(Mathf.FloorToInt((float) pp.AffectValues[0].Value));
				foreach (var target in SAC118(sender, pp)) {
					target.IncSkillCD(-value, false);
				}
				break;
			}

			case "121": { // Damage to target for each Buff on target.
				addBuffFunc(sender, SAC121(sender, pp));
				break;
			}

			case "122": {
				foreach (var target in SAC122(sender, pp)) {
					addBuffFunc(target, SAC122(sender, pp, target));
				}
				break;
			}

			case "123": {
				foreach (var target in SAC123(sender, pp)) {
					addBuffFunc(target, SAC123(sender, pp, target));
				}
				break;
			}

			case "126": {
				foreach (var target in SC_FindTargets(sender, pp)) {
					addBuffFunc(target, SAC126(sender, pp, target));
				}
				break;
			}

			case "127": {
				foreach (var target in SC_FindTargets(sender, pp)) {
					// The passive skip is per target and tests for BuffNegative.IceSeal. SAC127 is
					// built without the target.
					if (isPassive && target.AnyBuff<BuffNegative.IceSeal>(true, false, true)) continue;
					addBuffFunc(target, SAC127(sender, pp));
				}
				break;
			}

			case "128": {
				// Targets are the current skill attack's target list. When the sender has no
				// current skill attack, nothing is applied, but the ID is still logged.
				if (sender.CurrentSkillAttack == null) break;
				foreach (var target in sender.CurrentSkillAttack.targets) {
					addBuffFunc(target, SAC128(sender, pp, target));
				}
				break;
			}

			case "129": {
				foreach (var target in SC_FindTargets(sender, pp)) {
					addBuffFunc(target, SAC129(sender, pp, target));
				}
				break;
			}

			case "130": {
				if (isPassive && sender.AnyBuff<Buff130>(true, false, true)) break;
				addBuffFunc(sender, SAC130(sender, pp));
				break;
			}

			case "131": {
				if (isPassive && sender.AnyBuff<Buff131>(true, false, true)) break;
				addBuffFunc(sender, SAC131(sender, pp));
				break;
			}

			case "132": {
				if (isPassive && sender.AnyBuff<Buff132>(true, false, true)) break;
				addBuffFunc(sender, SAC132(sender, pp));
				break;
			}

			case "133": {
				if (isPassive && sender.AnyBuff<Buff133>(true, false, true)) break;
				addBuffFunc(sender, SAC133(sender, pp));
				break;
			}

			case "134": {
				if (isPassive && sender.AnyBuff<Buff134>(true, false, true)) break;
				addBuffFunc(sender, SAC134(sender, pp));
				break;
			}

			case "136": return SAC136(sender, pp);
			case "137": return SAC137(sender, pp);

			case "138": {
				if (isPassive && sender.AnyBuff<Buff138>(true, false, true)) break;
				addBuffFunc(sender, SAC138(sender, pp));
				break;
			}

			case "140": {
				foreach (var target in SC_FindTargets(sender, pp)) {
					addBuffFunc(target, SAC140(sender, pp, target));
				}
				break;
			}

			case "141": { // 付与している状態異常(special_xxx, enemy or player, count, delay, maxCount)
				// The S value at the default position names a buff type. The whole case runs only
				// if some buff from this system's GetAllBuffs (all six flags true) has exactly
				// that runtime type. Because GetType() is compared, a subclass does not match.
				var v = PP_WhereS(pp);
				var type = BuffTypeFromID(v);
				var has = false;
				foreach (var b in this.GetAllBuffs<Status_Buff>(true, true, true, true, true, true)) {
					if (b.GetType() != type)continue;
					has = true;
					break;
				}
				if (!has) break;

				// Delay and count are read with argument 3 and are shared by every buff built
				// below.
				int delay = (int) PP_WhereV(pp, 3, 1f); // turn
				int count = PP_WhereU(pp, 3, 4);

				for (int i = 0; i < 3; ++i) {
					// Entry i reads S with i + 1, but F, M, P, C, V and U with i. Entries whose S
					// is zero, negative or 999 are skipped. For example, S values {5, 0, 999}
					// build buffs only for the first entry.
					v = PP_WhereS(pp, i + 1);
					if (v <= 0 || v == 999) continue;
					var f = PP_WhereF(pp, i, 1);
					var m = PP_WhereM(pp, i, 2);
					var p = PP_WhereP(pp, i, 0);
					var c = PP_WhereC(pp, i, 0);

					var mapping = PP_WhereV(pp, i, 1f);
					var val = PP_WhereU(pp, i, 1);

					foreach (var target in SC_FindTargets(sender, f, m, p, c)) {
						// Each buff is made by BuffFromID from that entry's S, V and U values, and
						// is timed before being passed on.
						var buff = BuffFromID(sender, target, v, mapping, val);
						buff.SetTiming(delay, count);
						addBuffFunc(target, buff);
					}
				}
				break;
			}

			case "142": { // シールド破壊時、回復（少しHPを回復します）
				if (isPassive && sender.AnyBuff<Buff142>(true, false, true)) break;
				addBuffFunc(sender, SAC142(sender, pp));
				break;
			}

			case "143": { // 行動ゲージ減少(行動不全の代わり)
				if (isPassive && sender.AnyBuff<Buff143>(true, false, true)) break;
				addBuffFunc(sender, SAC143(sender, pp));
				break;
			}

			case "145": { // MoneyBracelet Skill
				if (isPassive && sender.AnyBuff<Buff145>(true, false, true)) break;
				addBuffFunc(sender, SAC145(sender, pp));
				break;
			}

			case "147": { // StatusMukouka
				if (isPassive && sender.AnyBuff<Buff147>(true, false, true)) break;
				addBuffFunc(sender, SAC147(sender, pp));
				break;
			}

			case "149": { // Reactiont by Pet type.
				foreach (var target in SAC149(sender, pp)) { // type + attack type
					if (isPassive && target.AnyBuff<Buff149>(true, false, true)) continue;
					addBuffFunc(target, SAC149(sender, pp, target));
				}
				break;
			}

			case "150": { // SDC150, BDC150の連鎖回復
				// Only stored targets on the sender's own side are healed.
				if (sender.skill150Targets != null) {
					foreach (var target in sender.skill150Targets) {
						if (sender.IsPlayer == target.IsPlayer) SDC150_Heal(sender, pp, target);
					}
				}
				// The stored list is cleared even when it was already null, so each list is used
				// by at most one trigger.
				sender.skill150Targets = null;
				break;
			}

			case "151": {
				if (isPassive && sender.AnyBuff<Buff151>(true, false, true)) break;
				addBuffFunc(sender, SAC151(sender, pp));
				break;
			}

			case "159": { // BDC150
				if (isPassive && sender.AnyBuff<Buff159>(true, false, true)) break;
				addBuffFunc(sender, SAC159(sender, pp));
				break;
			}

			case "153":
			case "158": { // Firebrand attached when damaged.
				if (isPassive && sender.AnyBuff<Buff153>(true, false, true)) break;
				// IDs 153 and 158 share the Buff153 passive guard. The third argument is true only
				// for 158.
				addBuffFunc(sender, SAC153(sender, pp, pp.Type.ID.Equals("158")));
				break;
			}

			case "154": { // Firebrand.
				if (isPassive && sender.AnyBuff<Buff154>(true, false, true)) break;
				try {
					Pet target = null;
					// A passive trigger buffs the sender itself. Otherwise the first result of
					// SC_FindEnemies is used. If that list is empty, the indexing throws, the
					// empty catch swallows the exception, and nothing is added.
					if (isPassive) target = sender;
					else target = SC_FindEnemies(sender, 2, 1)[0];

					addBuffFunc(target, SAC154(sender, pp));
				} catch { }
				break;
			}

			case "155": { // Firebrand.
				foreach (var target in GetTeam(sender.IsPlayer, sender.IsEnemy)) {
					if (isPassive && target.AnyBuff<Buff155>(true, false, true)) continue;
					addBuffFunc(target, SAC155(sender, pp));
				}
				break;
			}

			case "156": { // Firebrand.
				addBuffFunc(sender, SAC156(sender, pp));
				break;
			}

			case "157": { // Absorb SP Attack to HP
				addBuffFunc(sender, SAC157(sender, pp));
				break;
			}

			case "160": { // ADC150
				// The bool overload gates the whole case, after which the usual target and
				// per-target overloads run.
				if (!SAC160Any(sender, pp)) break;
				foreach (var target in SAC160(sender, pp)) {
					addBuffFunc(target, SAC160(sender, pp, target));
				}
				break;
			}

			case "162": {
				// One roll is made per trigger using the key "Buff162". That single outcome drives
				// both the target selection and every buff built.
				var success = _arcR.NextSuccess("Buff162", 100, PP_WhereV(pp, 0, 50f));
				foreach (var target in SAC162(sender, pp, success)) {
					addBuffFunc(target, SAC162(sender, pp, target, success));
				}
				break;
			}

			case "163": {
				foreach (var target in SAC163(sender, pp)) {
					addBuffFunc(target, SAC163(sender, pp, target));
				}
				break;
			}

			case "168": {
				foreach (var target in SAC168(sender, pp)) {
					// This overload yields any number of buffs for a target, and each one is
					// passed to the callback separately.
					foreach (var buff in SAC168(sender, pp, target)) {
						addBuffFunc(target, buff);
					}
				}
				break;
			}

			case "170": { // Can't move while suffending Unmovable skill.
				foreach (var target in SAC170(sender, pp)) {
					addBuffFunc(target, SAC170(sender, pp, target));
				}
				break;
			}

			case "171": { // Block Skill Buf
				foreach (var target in SAC171(sender, pp)) {
					addBuffFunc(target, SAC171(sender, pp, target));
				}
				break;
			}

			case "172": { // Dodge.
				foreach (var target in SAC172(sender, pp)) {
					addBuffFunc(target, SAC172(sender, pp, target));
				}
				break;
			}

			case "202": { // Apply Negative/Positive Status to Enemies.
				foreach (var target in SAC202(sender, pp)) {
					addBuffFunc(target, SAC202(sender, pp, target));
				}
				break;
			}

			case "205": {
				foreach (var target in SAC205(sender, pp)) {
					addBuffFunc(target, SAC205(sender, pp, target));
				}
				break;
			}

			case "206": { // Healing from remaining sp.
				// This follows the heal logic of case 50 but applies to the sender alone.
				// WillDeadThisRound runs even when the trigger is passive.
				var power = SAC206(sender, pp);
				if (sender.kizunaOpen) power += KizunaAffect.AffectSkill.GetBoost<KizunaAffect.AffectSkill.Heal>(sender, power);
				if (sender.IsEnemy) {
					healOnPet(power, sender, true, true);
				} else {
					healOnPlayer(power, sender);
				}

				// for triggered moveBuff... Remove skill 140(Continuous Healing) Buff
				if (!isPassive) Remove140(sender);
				WillDeadThisRound();
				break;
			}

			case "207": { // Stun by Dodge.
				foreach (var target in SAC207(sender, pp)) {
					addBuffFunc(target, SAC207(sender, pp, target));
				}
				break;
			}

			case "208": { // Heal by Clear Lost
				foreach (var target in SAC208(sender, pp)) {
					// CheckOver runs on a buff only after that buff has been handed to the
					// callback.
					var buff = SAC208(sender, pp, target);
					if (buff != null) {
						addBuffFunc(target, buff);
						buff.CheckOver();
					}
				}
				break;
			}

			case "209": {
				foreach (var target in SC_FindTargets(sender, 1, 2)) {
					addBuffFunc(target, SAC209(sender, pp, target));
				}
				break;
			}

			case "210": { // ClearChainLink:: Clear Moved Blocks on Enemy. 
				addBuffFunc(sender, SAC210(sender, pp));
				break;
			}

			case "211": {
				var buff = SAC211(sender, pp);
				if (buff == null) break;
				addBuffFunc(sender, buff);
				break;
			}

			case "212": { // Renew
				var buff = SAC212(sender, pp);
				if (buff == null) break;
				addBuffFunc(sender, buff);
				break;
			}

			case "213": { // 集中排除, 37
				foreach (var target in SAC213(sender, pp)) {
					SAC213(sender, pp, target);
				}
				break;
			}

			case "214": {
				foreach (var target in SAC214(sender, pp)) {
					addBuffFunc(target, SAC214(sender, pp, target));
				}
				break;
			}

			case "215": {
				foreach (var target in SC_FindTargets(sender, pp)) {
					addBuffFunc(target, SAC215(sender, pp, target));
				}
				break;
			}

			case "216": {
				foreach (var target in SAC216(sender, pp)) {
					SAC216(sender, pp, target);
				}
				break;
			}

			case "401": { // PAS
				addBuffFunc(sender, SAC401(sender, pp));
				break;
			}

			case "402": { // PAS
				addBuffFunc(sender, SAC402(sender, pp));
				break;
			}

			case "403": { // PAS
				addBuffFunc(sender, SAC403(sender, pp));
				break;
			}

			case "404": {
				addBuffFunc(sender, SAC404(sender, pp));
				break;
			}

			case "405": {
				addBuffFunc(sender, SAC405(sender, pp));
				break;
			}

			case "406": {
				addBuffFunc(sender, SAC406(sender, pp));
				break;
			}

			case "407": {
				addBuffFunc(sender, SAC407(sender, pp));
				break;
			}

			case "408": {
				// Cases 408 to 432 build their buff from pp alone, or from pp with the sender as
				// second argument. Note the argument order is reversed from the earlier helpers.
				addBuffFunc(sender, SAC408(pp)); // Battle
				break;
			}

			case "409": {
				addBuffFunc(sender, SAC409(pp)); // Battle Start
				break;
			}

			case "410": {
				addBuffFunc(sender, SAC410(pp)); // Battle Start
				break;
			}

			case "411": {
				// A null buff skips adding, as do the other null guards in this range.
				var buff = SAC411(pp, sender); // Battle Start
				if (buff == null) break;
				addBuffFunc(sender, buff);
				break;
			}

			case "412": {
				// The ID is returned directly, so the helper's result becomes the method's result
				// and nothing is logged.
				return SAC412(pp, sender); // Battle Start
			}

			case "413": {
				addBuffFunc(sender, SAC413(pp, sender)); // Battle Start
				break;
			}

			case "414": {
				addBuffFunc(sender, SAC414(pp, sender)); // Battle Start
				break;
			}

			case "415": {
				addBuffFunc(sender, SAC415(pp, sender)); // Battle Start
				break;
			}

			case "416": {
				addBuffFunc(sender, SAC416(pp, sender)); // Battle Start
				break;
			}

			case "417": {
				addBuffFunc(sender, SAC417(pp, sender)); // Battle Start
				break;
			}

			case "418": {
				addBuffFunc(sender, SAC418(pp, sender)); // Battle Start
				break;
			}

			case "419": {
				addBuffFunc(sender, SAC419(pp, sender));
				break;
			}

			case "420": {
				addBuffFunc(sender, SAC420(pp, sender));
				break;
			}

			case "421": {
				addBuffFunc(sender, SAC421(pp, sender));
				break;
			}

			case "422": {
				addBuffFunc(sender, SAC422(pp)); // battle start
				break;
			}

			case "423": {
				addBuffFunc(sender, SAC423(pp)); // battle start
				break;
			}

			case "424": {
				addBuffFunc(sender, SAC424(pp)); // battle start
				break;
			}

			case "425": {
				addBuffFunc(sender, SAC425(pp)); // battle start
				break;
			}

			case "426": {
				addBuffFunc(sender, SAC426(pp)); // battle start
				break;
			}

			case "427": {
				addBuffFunc(sender, SAC427(pp)); // battle start
				break;
			}

			case "428": {
				addBuffFunc(sender, SAC428(pp)); // battle start
				break;
			}

			case "429": {
				addBuffFunc(sender, SAC429(pp)); // battle start
				break;
			}

			case "430": {
				addBuffFunc(sender, SAC430(pp)); // battle start
				break;
			}

			case "431": {
				addBuffFunc(sender, SAC431(pp)); // battle start
				break;
			}

			case "432": {
				addBuffFunc(sender, SAC432(pp)); // battle start
				break;
			}

			case "435": {
				foreach (var target in SC_FindTargets(sender, pp, true, true)) {
					// SAC435 receives the target, not the sender, as its first argument.
					addBuffFunc(target, SAC435(target, pp));
				}
				break;
			}

			case "437": {
				foreach (var target in SC_FindTargets(sender, pp)) { // to ally and self
					// The heal amount is computed from the target before its buff is added, and
					// the heal is applied after. Unlike cases 50 and 206, no kizuna boost is
					// added.
					var addHp = SAC437Heal(target, pp);
					addBuffFunc(target, SAC437Buff(sender, pp, target));
					if (target.IsEnemy) {
						healOnPet(addHp, target, true, true);
					} else {
						healOnPlayer(addHp, target);
					}
				}
				if (isGlyphBuff) sender.showEffectAfterMoveIn = true;
				break;
			}

			case "438": {
				addBuffFunc(sender, SAC438(sender, pp)); // battle start
				break;
			}

			case "440": { // buff_first+reduce part
				foreach (var target in SC_FindTargets(sender, pp)) {
					var self = SAC440(sender, pp, target);
					var targetBuff = SAC440(target, pp, sender);
					self.other = targetBuff;
					targetBuff.other = self;
					addBuffFunc(sender, self);
					addBuffFunc(target, targetBuff);
				}
				break;
			}

			case "442": { // 周辺のステータス異常＆解除系デバフの対象をランダムで一部に変更する
				if (PP_WhereS(pp) == 139) {
					foreach (var target in SC_FindTargets(sender, pp, true, true)) {
						addBuffFunc(target, SAC442(sender, pp, target));
					}
				} else {
					foreach (var target in SC_FindTargets(sender, pp)) {
						addBuffFunc(target, SAC442(sender, pp, target));
					}
				}
				if (isGlyphBuff) sender.showEffectAfterMoveIn = true;
				break;
			}

			case "443": {
				foreach (var target in SC_FindTargets(sender, pp)) {
					SAC443(sender, pp, target);
				}
				break;
			}

			case "444": {
				foreach (var target in SC_FindTargets(sender, pp)) {
					SAC444(sender, pp, target);
				}
				break;
			}

			case "445": {
				foreach (var target in SC_FindTargets(sender, pp)) {
					SAC445(sender, pp, target);
				}
				break;
			}

			case "446": {
				foreach (var target in SC_FindTargets(sender, pp)) {
					// The buff comes from the case 172 builder, with dodgeAttack turned off before
					// it is added.
					var buff = SAC172(sender, pp, target);
					buff.dodgeAttack = false;
					addBuffFunc(target, buff);
				}
				break;
			}

			case "447": { // 自身にダメージトランスファー
				foreach (var target in SC_FindTargets(sender, pp)) {
					addBuffFunc(target, SAC447(sender, pp, target));
				}
				break;
			}

			case "448": { // erase debuff without md470
				if (PP_WhereS(pp) == 139) {
					foreach (var target in SC_FindTargets(sender, pp, true, true)) {
						addBuffFunc(target, SAC448(sender, pp, target));
					}
				} else {
					foreach (var target in SC_FindTargets(sender, pp)) {
						addBuffFunc(target, SAC448(sender, pp, target));
					}
				}
				if (isGlyphBuff) sender.showEffectAfterMoveIn = true;
				break;
			}

			case "449": { // 機会損失
				if (PP_WhereS(pp) == 139) {
					foreach (var target in SC_FindTargets(sender, pp, true, true)) {
						addBuffFunc(target, SAC449(sender, pp, target));
					}
				} else {
					foreach (var target in SC_FindTargets(sender, pp)) {
						addBuffFunc(target, SAC449(sender, pp, target));
					}
				}
				if (isGlyphBuff) sender.showEffectAfterMoveIn = true;
				break;
			}

			case "700": { // ブロック到着時効果元 - Defend
				addBuffFunc(sender, SAC700(sender, pp)); 
				break;
			}

			case "701": { // ブロック到着時効果元 - Only Value
				addBuffFunc(sender, SAC701(sender, pp)); 
				break;
			}

			case "702": { // ブロック到着時効果元 - CMD Value
				addBuffFunc(sender, SAC702(sender, pp)); 
				break;
			}

			case "703": { // ブロック到着時効果元 - Team Value
				foreach (var target in SAC703(sender, pp)) {
					addBuffFunc(target, SAC703(sender, pp, target));
				}
				break;
			}

			case "704": { // ダメージ効果量減少
				if (isPassive && sender.AnyBuff<Buff704>(true, false, true)) break;
				addBuffFunc(sender, SAC704(sender, pp));
				break;
			}

			case "705": { // 攻撃・戦神補正メッセージ無効
				if (isPassive && sender.AnyBuff<BuffPositive.NoDamage.Both>(true, false, true)) break;
				addBuffFunc(sender, SAC705(sender, pp));
				break;
			}

			case "706": { // skill, 通常攻撃メッセージ無効
				if (isPassive && sender.AnyBuff<BuffPositive.NoDamage.NormalOnly>(true, false, true)) break;
				addBuffFunc(sender, SAC706(sender, pp));
				break;
			}

			case "707": { // skill, 通常攻撃メッセージ無効
				if (isPassive && sender.AnyBuff<BuffPositive.NoDamage.SkillOnly>(true, false, true)) break;
				addBuffFunc(sender, SAC707(sender, pp));
				break;
			}

			case "708": { // 毒ダメージ減少
				if (isPassive && sender.AnyBuff<BuffPositive.PoisonReduce>(true, false, true)) break;
				addBuffFunc(sender, SAC708(sender, pp));
				break;
			}

			case "709": { // 炎上ダメージ減少
				if (isPassive && sender.AnyBuff<BuffPositive.BurnReduce>(true, false, true)) break;
				addBuffFunc(sender, SAC709(sender, pp));
				break;
			}

			case "710": {
				// This helper does all the work, and the callback is not used. Cases 833, 2010 and
				// 2012 are the same.
				SAC710(sender, pp);
				break;
			}

			case "801": { // ブロック行動時点効果元 - defend
				var buff = SAC801(sender, pp);
				if (buff == null) break;
				addBuffFunc(sender, buff);
				break;
			}

			case "802": { // ブロック行動時点効果元 - GET
				var buff = SAC802(sender, pp);
				if (buff == null) break;
				addBuffFunc(sender, buff);
				break;
			}

			case "803": { // ブロック行動時点効果元 - CMD
				var buff = SAC803(sender, pp);
				if (buff == null) break;
				addBuffFunc(sender, buff);
				break;
			}

			case "804": { // ブロック行動時点効果元 - CMD Extra
				if (isPassive && sender.AnyBuff<Buff804>(true, false, true)) break;
				addBuffFunc(sender, SAC804(sender, pp));
				break;
			}

			case "805": { // Learn 807 from Enemy
				// Buff805 is constructed directly, and pp is not read.
				var buff = new Buff805();
				if (buff == null) break;
				addBuffFunc(sender, buff);
				break;
			}

			case "806": {// ThielLicht
				// AnyBuff is called with no arguments and regardless of isPassive, so any existing
				// Buff806 blocks a new one.
				if (sender.AnyBuff<Buff806>()) break;
				addBuffFunc(sender, SAC806(sender, pp));
				break;
			}

			case "807": { // 無事ならば一定ダメージ軽減
				if (isPassive && sender.AnyBuff<Buff807>(true, false, true)) break;
				var buff = new Buff807();
				addBuffFunc(sender, buff);
				// The sender's buff status is rechecked right after Buff807 is added.
				sender.CheckBuffStatus();
				break;
			}

			case "808": {
				if (isPassive && sender.AnyBuff<Buff808>(true, false, true)) break;
				addBuffFunc(sender, SAC808(sender, pp));
				break;
			}

			case "809": {
				if (isPassive && sender.AnyBuff<Buff809>(true, false, true)) break;
				addBuffFunc(sender, SAC809(sender, pp));
				break;
			}

			case "810": {
				if (isPassive && sender.AnyBuff<Buff810>(true, false, true)) break;
				addBuffFunc(sender, SAC810(sender, pp));
				break;
			}

			case "811": {
				var buff = new Buff811();
				// The value is cast to float and then to int, which truncates toward zero. For
				// example, 12.9 gives 12 and -3.7 gives -3. Case 812 sets its value the same way.
				buff.deadAttack.Value = (int) (float) pp.AffectValues[0].Value; // 569, +HP value
				addBuffFunc(sender, buff);
				break;
			}

			case "812": {
				var buff = new Buff812();
				buff.each.Value = (int) (float) pp.AffectValues[0].Value; // 446, COLOR value
				addBuffFunc(sender, buff);
				break;
			}

			case "813": {
				if (isPassive && sender.AnyBuff<Buff813>(true, false, true)) break;
				addBuffFunc(sender, SAC813(sender, pp));
				break;
			}

			case "814": {
				if (isPassive && sender.AnyBuff<Buff814>(true, false, true)) break;
				addBuffFunc(sender, SAC814(sender, pp));
				break;
			}

			case "815": {
				var buff = SAC815(sender, pp);
				if (buff == null) break;
				addBuffFunc(sender, buff);
				break;
			}

			case "816": {
				if (isPassive && sender.AnyBuff<Buff816>(true, false, true)) break;
				addBuffFunc(sender, SAC816(sender, pp));
				break;
			}

			case "817": {
				var buff = SAC817(sender, pp);
				if (buff == null) break;
				addBuffFunc(sender, buff);
				break;
			}

			case "818": { // battle start
				addBuffFunc(sender, SAC818(sender, pp));
				break;
			}

			case "819": { // battle start
				addBuffFunc(sender, SAC819(sender, pp));
				break;
			}

			case "820": { // battle start
				addBuffFunc(sender, SAC820(sender, pp));
				break;
			}

			case "821": { // battle start
				addBuffFunc(sender, SAC821(sender, pp));
				break;
			}

			case "822": { // battle start
				var buff = SAC822(sender, pp);
				if (buff == null) break;
				addBuffFunc(sender, buff);
				break;
			}

			case "823": { // battle start
				var buff = SAC823(sender, pp);
				if (buff == null) break;
				addBuffFunc(sender, buff);
				break;
			}

			case "824": { // battle start
				// Three separate buffs go to the sender, in the order A, B, C.
				addBuffFunc(sender, SAC824A(sender, pp));
				addBuffFunc(sender, SAC824B(sender, pp));
				addBuffFunc(sender, SAC824C(sender, pp));
				break;
			}

			case "825": {
				// This applies only in the round the pet entered, meaning the truncated
				// Mode.roundTotal equals petEntryRound. For example, roundTotal 3 with
				// petEntryRound 3 applies, and 4 skips. Case 829 uses the same gate.
				if ((int) Mode.roundTotal != sender.petEntryRound) break;
				addBuffFunc(sender, SAC825(sender, pp));
				break;
			}

			case "826": { // battle start
				var buff = SAC826(sender, pp);
				if (buff == null) break;
				addBuffFunc(sender, buff);
				break;
			}

			case "827": { // battle start
				var buff = SAC827(sender, pp);
				if (buff == null) break;
				addBuffFunc(sender, buff);
				break;
			}

			case "828": { // battle start
				addBuffFunc(sender, SAC828(sender, pp));
				break;
			}

			case "829": {
				if ((int) Mode.roundTotal != sender.petEntryRound) break;
				addBuffFunc(sender, SAC829(sender, pp));
				break;
			}
			case "830": {
				addBuffFunc(sender, SAC830(sender, pp));
				break;
			}

			case "833":{
				SAC833(sender, pp);
				break;
				
			}

			case "834": {
				// The collected buffs are the positive buffs across the board, fetched with the
				// given flag set.
				IEnumerable<Status_Buff> buffList = GetAllBuffs<Status_Buff>(true, false, true, false, true, true).Where(x => x.isPositive == true);
				List<Pet> petList = new List<Pet>();
				// The owning pets of those buffs are gathered into a list without duplicates, so
				// the sender itself can be chosen.
				petList.AddUnqiue(buffList.Select(x => x.pet));
				// The order is shuffled using the key "skill834" and the current round.
				petList = ShuffleList(petList, "skill834", (int) Mode.round);
				// N is the V value truncated to int. N of 0 moves nothing, and when N exceeds the
				// number of pets, all of them are used.
				foreach(var target in petList.Take((int)PP_WhereV(pp, 0, 0f))){
					if(target != null){
						// Only the first positive buff that is neither passive nor a glyph effect
						// is taken from each chosen pet.
						var cleanseBuff = target.GetAllBuffs<Status_Buff>().FirstOrDefault(x => x.isPositive == true && x.isPassive == false && x.isGlyphEffect == false);
						if(cleanseBuff != null){
							// The buff leaves its pet first. It is then set up again with its
							// existing core and the sender, and added to the sender with AddBuff
							// rather than the callback. Finally it is activated.
							target.RemoveBuff(cleanseBuff);
							cleanseBuff.Setup(cleanseBuff.core, sender);
							cleanseBuff.readyDisplayed = false;
							sender.AddBuff(cleanseBuff);
							cleanseBuff.ActiveBuff();
						}
					}
				}
				break;
			}

			case "2010": {
				SAC2010(sender, pp);
				break;
			}

			case "2012": {
				SAC2012(sender, pp);
				break;
			}

			case "2021": {
				var buff = SAC2021(sender, pp);
				// FirstRound is cleared before the buff reaches the callback.
				buff.FirstRound = false;
				addBuffFunc(sender, buff);
				break;
			}

			case "2022": {
				var buff = SAC2022(sender, pp);
				// Block-destroy buffs go through AddBlockDestroyBuff with isPassive instead of the
				// callback. Cases 2023 and 98009201 do the same.
				AddBlockDestroyBuff(buff, isPassive);
				break;
			}

			case "2023": {
				var buff = SAC2023(sender, pp);
				AddBlockDestroyBuff(buff, isPassive);
				break;
			}

			case "9999": { // buff debug
				foreach (var target in SAC9999(sender, pp)) {
					// isPassive is passed into this builder, and a null result skips that target.
					var buff = SAC9999(sender, pp, target, isPassive);
					if (buff == null) continue;
					addBuffFunc(target, buff);
				}
				break;
			}

			case "98009201": {
				var buff = SAC98009201(sender, pp);
				AddBlockDestroyBuff(buff, isPassive);
				break;
			}
		}
		// This is reached by every case that breaks, including unmatched IDs and cases that found
		// no targets. The direct-return cases never reach it.
		if (sender.skillWriter != null) {
			sender.skillWriter.affect.Add(new BattleSkillWriter.Affect { id = pp.Type.ID});
		}
		// Any path that gets here reports true, whether or not anything was applied.
		return true;
	}
}
