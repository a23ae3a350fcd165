/*
 * Holds one star tier's soul costs, ability bonus and solid-skill flag, with the numbers kept in
 * SecretInt/SecretFloat. Clone copies every value, including the flag.
 */
using SimpleJSON;

public class PetStarData
{
	public int ID { get; protected set; }
	/// <summary>
	/// Defaults of 10, 0 and 10 apply only until a constructor sets .Value.
	/// </summary>
	public SecretInt StarSoul_needed = 10;
	public SecretFloat AbilityAddition = 0f;
	public SecretInt Summon_star_spirit_need = 10;
	public bool IsSolidSkillOpen { get; private set; }


	public PetStarData(JSONNode node)
	{
		ID = node["id"].AsInt;
		StarSoul_needed.Value = node["star_spirit_need"].AsInt;
		Summon_star_spirit_need.Value = node["summon_star_spirit_need"].AsInt;
		AbilityAddition.Value = node["ability_addition"].AsFloat;
		// Any non-zero "solid_passive_open" turns the flag on.
		IsSolidSkillOpen = node["solid_passive_open"].AsInt != 0;
	}

	public PetStarData(int id, int starSoul_needed, int summon_star_spirit_need, float abilityAddition)
	{
		ID = id;
		StarSoul_needed.Value = starSoul_needed;
		Summon_star_spirit_need.Value = summon_star_spirit_need;
		AbilityAddition.Value = abilityAddition;
	}

	public PetStarData Clone()
	{
		// The four-argument constructor does not set IsSolidSkillOpen, so the object initializer
		// copies it.
		return new PetStarData(ID, StarSoul_needed, Summon_star_spirit_need, AbilityAddition) { IsSolidSkillOpen = IsSolidSkillOpen };
	}
}
