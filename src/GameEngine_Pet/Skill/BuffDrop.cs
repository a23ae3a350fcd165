/*
 * Changes how falling runes are created. BuffDropHeal only carries a heal percent whose sign makes
 * it a positive or negative status, while BuffDropBlocks rewrites each dropped rune index 0..3
 * through ChangeDrop. Basic and Special differ only in how they name rune ids, and Chance replaces
 * the fixed conversion with a weighted pick driven by the round and move counters.
 */
using System;
using SimpleJSON;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
	public class BuffDropHeal : StatusLimit
	{
		public new class Extra : BuffDropHeal
		{
			public override string GetDescription()
			{
				return Localization.Format("buff_drop_heal_extra", percent.Value);
			}
		}
		public new class Force : BuffDropHeal
		{
			public override string GetDescription()
			{
				return Localization.Format("buff_drop_heal_force", percent.Value);
			}
		}
		public SecretFloat percent = 0f;
		public override void Setup(CoreGameSystem core, Pet pet, bool passive)
		{
			base.Setup(core, pet, passive);
			// A percent of exactly zero counts as negative.
			isPositive = percent.Value.CompareTo(0f) > 0;
			isNegative = !isPositive;
			defaultIcon = isPositive ? "s3" : "s4";
		}
		public override void WriteFull(BattleBuffWriter writer)
		{
			base.WriteFull(writer);
			writer["pc"] = percent.Value.ToString("0.0##");
		}
	}

	public class BuffDropBlocks : StatusLimit
	{
		public new class Basic : BuffDropBlocks
		{
			public string RuneName(int i)
			{
				switch (i) {
					case 1: return Localization.Get("rune_fire");
					case 2: return Localization.Get("rune_water");
					case 3: return Localization.Get("rune_wind");
					case 4: return Localization.Get("rune_storm");
				}
				return string.Empty;
			}
			public override string GetDescription()
			{
				return Localization.Format("buff_drop_change", RuneName(changeFrom), RuneName(changeTo));
			}
		}
		public new class Special : BuffDropBlocks
		{
			public string RuneName(int i)
			{
				switch (i) {
					case 0: return Localization.Get("rune_line");
					case 1: return Localization.Get("rune_bomb");
					case 2: return Localization.Get("rune_magic");
				}
				return string.Empty;
			}
			public override string GetDescription()
			{
				return Localization.Format("buff_drop_change", RuneName(changeFrom), RuneName(changeTo));
			}
		}
		public new class Chance : BuffDropBlocks.Basic
		{
			public SecretFloat percent = 100f;
			public override int ChangeDrop(int i)
			{
				// The roll is fixed by the counters: roundTotal 2 with moveTotal 5 gives (426 + 85
				// + 3) % 100 = 14, which passes when percent exceeds 14.
				if (IsTarget(i) && ((float)(((int)core.Mode.roundTotal * 213 + (int)core.Mode.moveTotal * 17 + 3) % 100)).CompareTo((float)percent) < 0) {
					int fromIndex = (int)core.SC_RuneSR(changeFrom);
					int toIndex = (int)core.SC_RuneSR(changeTo);
					// Only rune ids 1..4 take part; otherwise the drop is left unchanged.
					if (fromIndex >= 1 && fromIndex <= 4 && toIndex >= 1 && toIndex <= 4) {
						// Weights are 0 for the source colour, 50 for the target and 25 for each
						// other colour, summing to 100 when source and target differ.
						int red = fromIndex == 1 ? 0 : toIndex == 1 ? 50 : 25;
						int blue = fromIndex == 2 ? 0 : toIndex == 2 ? 50 : 25;
						int green = fromIndex == 3 ? 0 : toIndex == 3 ? 50 : 25;
						int yellow = fromIndex == 4 ? 0 : toIndex == 4 ? 50 : 25;
						// The same counters give (546 + 185 + 17) % 100 = 48. For source 1 and
						// target 2 the running totals are 0, 50, 75, 100, so 48 returns 1.
						int n = ((int)core.Mode.roundTotal * 273 + (int)core.Mode.moveTotal * 37 + 17) % 100;
						blue += red;
						green += blue;
						yellow += green;
						if (n < red) {
							return 0;
						}
						if (n < blue) {
							return 1;
						}
						if (n < green) {
							return 2;
						}
						if (n < yellow) {
							return 3;
						}
					}
				}
				// When source and target match, the totals stop at 75, so an n of 75 or more keeps
				// the original drop.
				return i;
			}
			public override string GetDescription()
			{
				return Localization.Format("buff_drop_chance", Block.GetRuneNameA(changeFrom), Block.GetRuneNameB(changeTo), percent.ToString());
			}
			public override void WriteFull(BattleBuffWriter writer)
			{
				base.WriteFull(writer);
				writer["pc"] = percent.Value.ToString("0.0##");
			}
		}
		public int changeFrom;
		public int changeTo;
		public virtual bool IsTarget(int i)
		{
			// Drop indexes start at 0 while rune ids start at 1, hence i + 1.
			return core.SC_RuneSR(i + 1) == core.SC_RuneSR(changeFrom);
		}
		public virtual int ChangeDrop(int i)
		{
			if (IsTarget(i)) {
				switch (core.SC_RuneSR(changeTo)) {
					case BlockType.COLOR_RED: return 0;
					case BlockType.COLOR_BLUE: return 1;
					case BlockType.COLOR_GREEN: return 2;
					case BlockType.COLOR_YELLOW: return 3;
				}
			}
			return i;
		}
		public override void WriteFull(BattleBuffWriter writer)
		{
			base.WriteFull(writer);
			writer["f"] = new JSONData(changeFrom);
			writer["t"] = new JSONData(changeTo);
		}
	}
}
