/*
 * Reads a rarity's spirit, god-spirit and gold costs from JSON. A key that is absent leaves its
 * value at 0.
 */
using SimpleJSON;

public class PetRaritySetting
{
	private int _petSpiritNeeded;
	private int _petGodSpiritNeeded;
	private int _petGoldNeeded;
	public PetRaritySetting(JSONNode node)
	{
		// Each key is optional and independent of the others.
		if(node["pet_spirit_needed"] != null)
		{
			_petSpiritNeeded = node["pet_spirit_needed"].AsInt;
		}

		if(node["pet_god_spirit_needed"] != null)
		{
			_petGodSpiritNeeded = node["pet_god_spirit_needed"].AsInt;
		}

		if(node["gold_cost"] != null)
		{
			_petGoldNeeded = node["gold_cost"].AsInt;
		}

		
	}

	public int PetSpiritNeeded { get { return _petSpiritNeeded; } }
	public int PetGodSpiritNeeded { get { return _petGodSpiritNeeded; } }
	public int PetGoldNeeded { get { return _petGoldNeeded; } }
}
