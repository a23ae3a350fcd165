/*
 * Buff209 scales its value by how many distinct matching clans and properties the pet's team
 * holds. Count computes that total once and caches it, and DescVU and CalcVU multiply v by it
 * before running the base formulas.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
	// 異なる属性/タイプ数による強化
	public class Buff209 : BuffAbility
	{
		public SecretInt p = 0;
		public SecretInt c = 0;
		public SecretInt clans = 0;
		public SecretInt types = 0;
		public bool check;
		/// <summary>
		/// Dictionary keys remove duplicates, so two pets sharing a clan or a property count once;
		/// e.g. 2 clans plus 3 properties gives 5, and v 0.1 becomes 0.5.
		/// </summary>
		int Count() {
			// Once check is set, the stored counts are reused, so later team changes are not seen.
			if (!check) {
				List<Pet> team = new List<Pet>(core.GetTeam(pet.IsPlayer, pet.IsEnemy, true));
				Dictionary<int, bool> pu = new Dictionary<int, bool>();
				Dictionary<int, bool> cl = new Dictionary<int, bool>();
				foreach (Pet i in team) {
					foreach (var pc in i.PetData.ClanList) {
						if (Pet.IsTargetClan(pc.ID, c)) {
							pu[pc.ID] = true;
						}
					}
					BlockType property = i.GetProperty();
					if (Pet.IsTargetProperty(property, p)) {
						cl[(int)property] = true;
					}
				}
				clans.Value = pu.Count;
				types.Value = cl.Count;
				check = true;
			}
			return (int)clans + (int)types;
		}
		public override string DescVU(float v, int u) {
			return base.DescVU(v * Count(), u);
		}
		public override float CalcVU(float v, int u, float factor) {
			return base.CalcVU(v * Count(), u, factor);
		}
		public override void WriteFull(BattleBuffWriter writer)
		{
			base.WriteFull(writer);
			writer["p"] = new JSONData(p.Value);
			writer["c"] = new JSONData(c.Value);
			writer["pn"] = new JSONData(clans.Value);
			writer["cn"] = new JSONData(types.Value);
		}
	}
}
