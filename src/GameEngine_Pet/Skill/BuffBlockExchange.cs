/*
 * Converts board runes for a pet's buff. Exchange picks blocks of blockFrom and either swaps
 * howMany of them to blockTo or, for special buffs, locks them with one appendage kind. The nested
 * Attack, Round and Buff19 classes decide when Exchange runs: after enough hits, at each round
 * end, or at each move start until the pet is hit. A howMany of 35 or more is described as
 * changing all runes.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
	public class BuffBlockExchange : StatusLimit
	{
		public new class Attack : BuffBlockExchange
		{
			public int eachAttack = 0;
			public int hitCount = 0;
			public override int AfterAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
			{
				base.AfterAttack(attacker, hitter, damage, isSkill);
				if (hitter == pet) {
					hitCount++;
				}
				return 0;
			}
			public override void WhenMoveEnd()
			{
				base.WhenMoveEnd();
				// A non-positive eachAttack would make the division and modulo below fail, so the
				// buff does nothing then.
				if (eachAttack <= 0) return;
				// howMany is overwritten with the number of full batches: eachAttack 3 with 7 hits
				// gives 2 runes, and the modulo below carries the leftover hit into the next move.
				howMany = hitCount / eachAttack;
				Exchange();
				hitCount %= eachAttack;
			}
			public override string GetDescription()
			{
				return Localization.Format("buff_every_hit_over", eachAttack) + base.GetDescription();
			}
			public override void WriteFull(BattleBuffWriter writer)
			{
				base.WriteFull(writer);
				writer["each"] = new JSONData(eachAttack);
				writer["hit"] = new JSONData(hitCount);
			}
		}
		public new class Round : BuffBlockExchange
		{
			public override void WhenRoundEnd()
			{
				base.WhenRoundEnd();
				Exchange();
			}
			public override string GetDescription()
			{
				return Localization.Get("buff_every_round_start") + base.GetDescription();
			}
		}
		public new class Buff19 : BuffBlockExchange
		{
			bool getHit = false;
			public override string GetTurnRemain()
			{
				return string.Empty;
			}
			public override int GetRemain()
			{
				// Reports 99 turns while untouched, so the buff reads as lasting until the first
				// hit.
				if (!getHit) return 99;
				return 0;
			}
			public override int AfterAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
			{
				base.AfterAttack(attacker, hitter, damage, isSkill);
				if (hitter == pet) {
					// The first hit on the pet deactivates and ends the buff, and getHit stops any
					// further exchanges at move start.
					getHit = true;
					ActiveBuff(false);
					isEnd = true;
				}
				return 0;
			}
			public override void WhenMoveStart()
			{
				base.WhenMoveStart();
				if (!getHit) {
					Exchange();
				}
			}
			public override string GetDescription()
			{
				return Localization.Get("buff_every_move_start") + base.GetDescription();
			}
		}
		public int howMany;
		public int blockFrom;
		public int blockTo;
		public bool isSpecial;
		public bool addChain;
		public bool addRock;
		public bool addThorns;
		public bool addTrap;
		public bool addBomb;
		public int lockTurn;
		public bool withLevel = true;
		public override void Setup(CoreGameSystem core, Pet pet, bool passive)
		{
			base.Setup(core, pet, passive);
			isPositive = true;
			isNegative = false;
			defaultIcon = "s3";
		}
		public void Exchange()
		{
			if (howMany > 0) {
				// Below the 35 threshold, a special buff draws from blockFrom 99, overwriting the
				// field for later calls.
				if (isSpecial && howMany < 35) {
					blockFrom = 99;
				}
				List<Block> res = core.SC_RunesInBoard(blockFrom, withLevel);
				if (isSpecial) {
					if (core.IsPVP) return;
					BlockAppendage ctrl = core.blocks.appendage;
					if (ctrl.CouldAppend()) {
						List<Block> fields = new List<Block>();
						// Only blocks without an appendage qualify. If more remain than howMany,
						// they are shuffled with the affect random key and trimmed; with fewer
						// candidates, all of them are locked.
						fields.AddRange(res.FindAll(item => !ctrl.HasBlock(item)));
						if (fields.Count > howMany) {
							core.ShuffleList(fields, RandomTable.RT_KEY_AFFECT);
							fields.RemoveExcess(howMany);
						}
						foreach (Block block in fields) {
							// Only the first set flag, in the order chain, rock, thorns, trap,
							// bomb, is applied to each block.
							if (addChain) {
								LockIt(ctrl.LockByChain(block, lockTurn));
							}
							else if (addRock) {
								LockIt(ctrl.LockByRock(block, lockTurn));
							}
							else if (addThorns) {
								LockIt(ctrl.LockByThorns(block));
							}
							else if (addTrap) {
								LockIt(ctrl.LockByTrap(block));
							}
							else if (addBomb) {
								LockIt(ctrl.LockByBomb(block, 9));
							}
						}
					}
				}
				else {
					BlockType toType = core.SC_RuneSR(blockTo);
					core.SC_RuneSwapAuto(pet, res, howMany, toType);
				}
			}
		}
		/// <summary>
		/// Empty hook that receives each lock created by Exchange, for subclasses to react to.
		/// </summary>
		protected virtual void LockIt(BlockLock locker)
		{
		}
		public override string GetDescription()
		{
			string a = string.Empty;
			string b = string.Empty;
			if (isSpecial) {
				a = Localization.Get("rune");
				if (addRock) {
					b = Localization.Get("rune_rock");
				}
				else if (addChain) {
					b = Localization.Get("rune_chain");
				}
				else if (addThorns) {
					// Dividing by 0.01 turns the thorns damage fraction into percent points; e.g.
					// 0.05 becomes 5.
					b = Localization.Get("rune_thorn") + Localization.Format("rune_thorn_effect", Config.thornsDamage / 0.01f);
				}
				else if (addTrap) {
					b = Localization.Get("rune_trap");
				}
				else if (addBomb) {
					b = Localization.Get("rune_bomb");
				}
			}
			else {
				a = Block.GetRuneNameA(blockFrom);
				b = Block.GetRuneNameB(blockTo);
			}
			if (howMany >= 35) {
				return Localization.Format("buff_rune_exchange_all", a, b);
			}
			return Localization.Format("buff_rune_exchange", howMany, a, b);
		}
		public override void WriteFull(BattleBuffWriter writer)
		{
			base.WriteFull(writer);
			writer["num"] = new JSONData(howMany);
			writer["f"] = new JSONData(blockFrom);
			writer["t"] = new JSONData(blockTo);
			writer["special"] = new JSONData(isSpecial);
			writer["add1"] = new JSONData(addChain);
			writer["add2"] = new JSONData(addRock);
			writer["add3"] = new JSONData(addThorns);
			writer["add4"] = new JSONData(addTrap);
			writer["add5"] = new JSONData(addBomb);
			writer["turn"] = new JSONData(lockTurn);
		}
	}
}
