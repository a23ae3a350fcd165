/*
 * Static default tables for pet clans, elements, experience type, quality bonuses and currency
 * names. The dictionaries built here are filled when the type is first used; the empty ones start
 * with no entries.
 */
using System.Collections.Generic;
using GameEngine_Pet;
using UnityEngine;

public class ServerSetingDefaultValue
{
	public static Dictionary<int, PetClan> PetClanMapping = new Dictionary<int, PetClan>
	{
		{
			0,
			new PetClan(1, "Alex Deleted")
		}
	};

	/// <summary>
	/// Localization.Get runs in the static initializer, so these names use the language that is
	/// active when the type is first touched. Keys 0 and 1 both map to fire with id 1.
	/// </summary>
	public static Dictionary<int, CharacterProperty> CharacterPropertyMapping = new Dictionary<int, CharacterProperty>
	{
		{
			0,
			new CharacterProperty(1, Localization.Get("pet_fire"))
		},
		{
			1,
			new CharacterProperty(1, Localization.Get("pet_fire"))
		},
		{
			2,
			new CharacterProperty(2, Localization.Get("pet_water"))
		},
		{
			3,
			new CharacterProperty(3, Localization.Get("pet_wind"))
		},
		{
			4,
			new CharacterProperty(4, Localization.Get("pet_storm"))
		},
		{
			5,
			new CharacterProperty(5, Localization.Get("pet_dark"))
		}
	};

	public static PetExpType PetDefaultExpType = new PetExpType(1, "140萬", 1400000L);

	public static Dictionary<int, PetQualityData> PetQualityDataMapping = new Dictionary<int, PetQualityData>();

	public static Dictionary<int, GodStarData> GodStarDataMapping = new Dictionary<int, GodStarData>();

	public static Dictionary<int, GodSkillActiveData> GodSkillActiveDataMapping = new Dictionary<int, GodSkillActiveData>();

	public static List<int[]> QualityRequirement = new List<int[]>();

	public static Dictionary<int, Vector3> PetQualityExtraValueProportionMapping = new Dictionary<int, Vector3>();

	/// <summary>
	/// Every rarity has 14 entries, and entry 0 is always 0. SSR_Plus, Event and SSR share the same
	/// values; for SR, entry 1 is 150 and entries 6–13 are 40.
	/// </summary>
	public static Dictionary<Rarity, int[]> PetQualityExtraValueMapping = new Dictionary<Rarity, int[]>
	{
		{
			Rarity.SSR_Plus,
			new int[14]
			{
				0, 200, 200, 100, 100, 100, 50, 50, 50, 50,
				50, 50, 50, 50
			}
		},
		{
			Rarity.Event,
			new int[14]
			{
				0, 200, 200, 100, 100, 100, 50, 50, 50, 50,
				50, 50, 50, 50
			}
		},
		{
			Rarity.SSR,
			new int[14]
			{
				0, 200, 200, 100, 100, 100, 50, 50, 50, 50,
				50, 50, 50, 50
			}
		},
		{
			Rarity.SR,
			new int[14]
			{
				0, 150, 150, 80, 80, 80, 40, 40, 40, 40,
				40, 40, 40, 40
			}
		},
		{
			Rarity.R,
			new int[14]
			{
				0, 110, 110, 50, 50, 50, 30, 30, 30, 30,
				30, 30, 30, 30
			}
		},
		{
			Rarity.N,
			new int[14]
			{
				0, 60, 50, 30, 30, 30, 25, 25, 25, 25,
				25, 25, 25, 25
			}
		}
	};

	public static Dictionary<int, float> GodAbilityMapping = new Dictionary<int, float>();

	public static Dictionary<int, string> CurrencyTypeMapping = new Dictionary<int, string>();

	/// <summary>
	/// An unmapped type falls back to "USD": GetCurrencyType(7) with no key 7 returns "USD".
	/// </summary>
	public static string GetCurrencyType(int type)
	{
		if (CurrencyTypeMapping.ContainsKey(type))
		{
			return CurrencyTypeMapping[type];
		}
		return "USD";
	}
}
