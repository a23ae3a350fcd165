/*
 * Buff202 is a combo status holding a value v, a unit u and a cap upper. It shows v and upper in
 * its localized description, and writes all three into the battle record after the base fields.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using SimpleJSON;

namespace GameEngine_Pet.Skill
{
	public class Buff202 : Status_Combo
	{
		public SecretFloat v = 0f;
		public SecretInt u = 1;
		public SecretInt upper = 1;
		public override void BuffCombo(int combo)
		{
			base.BuffCombo(combo);
			if (combo / eachCombo > 0) {
				float p = 0f;
				float pow = CalcVU(v, u, p);
				// Caps the computed value at upper, compared as a float; e.g. 3.5 with upper 3
				// becomes 3.
				if (pow.CompareTo((int)upper) > 0) {
					pow = (int)upper;
				}
				p *= pow;
			}
		}
		public override string GetDescription()
		{
			return Localization.Format("buff_202_desc", DescVU(v, u), DescVU(upper, u));
		}
		public override void WriteFull(BattleBuffWriter writer)
		{
			base.WriteFull(writer);
			writer["upper"] = new JSONData((int)upper);
			writer["v"] = v.Value.ToString("0.0##");
			writer["u"] = new JSONData(u.Value);
		}
	}
}
