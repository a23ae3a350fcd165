using System.Collections.Generic;
using GameEngine_Pet;
using SimpleJSON;

/// <summary>
/// One of the player's battle teams: its pets in order, the first being the leader.
/// </summary>
public class PlayerBattleTeam
{
    public List<PetSerializedData_v2> PetList = new List<PetSerializedData_v2>();
    public List<GodSerializedData> GodList = new List<GodSerializedData>();

    public PlayerBattleTeam()
    {
    }

    /// <summary>A team sent whole: a list of pet nodes (a replay's "my_team").</summary>
    public PlayerBattleTeam(JSONNode petsNode)
        : this(petsNode, null)
    {
    }

    /// <summary>Pet and god nodes, each made into its own record.</summary>
    public PlayerBattleTeam(JSONNode petsNode, JSONNode godsNode)
    {
        if (petsNode != null)
        {
            foreach (JSONNode node in petsNode.Childs)
            {
                PetList.Add(new PetSerializedData_v2(node));
            }
        }
        if (godsNode != null)
        {
            foreach (JSONNode node in godsNode.Childs)
            {
                GodList.Add(new GodSerializedData(node));
            }
        }
    }

    /// <summary>
    /// Serial ids of pets and god ids looked up in the player's own records; ids the player does
    /// not own are skipped.
    /// </summary>
    public PlayerBattleTeam(JSONNode petsNode, JSONNode godsNode, Dictionary<string, PetSerializedData_v2> pets, Dictionary<string, GodSerializedData> gods)
    {
        if (petsNode != null)
        {
            foreach (JSONNode serial in petsNode.Childs)
            {
                PetSerializedData_v2 pet;
                if (pets.TryGetValue(serial.Value, out pet)) PetList.Add(pet);
            }
        }
        if (godsNode != null)
        {
            foreach (JSONNode id in godsNode.Childs)
            {
                GodSerializedData god;
                if (gods.TryGetValue(id.Value, out god)) GodList.Add(god);
            }
        }
    }

    public bool HasPet(string serialId)
    {
        foreach (PetSerializedData_v2 pet in PetList)
        {
            if (pet != null && pet.SerialId == serialId)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasGod(string godId)
    {
        foreach (GodSerializedData god in GodList)
        {
            if (god != null && god.pet_id == godId)
            {
                return true;
            }
        }
        return false;
    }
}
