using System.Collections.Generic;
using GameEngine_Pet;

/// <summary>
/// One of the player's battle teams: its pets in order, the first being the leader.
/// </summary>
public class PlayerBattleTeam
{
    public List<PetSerializedData_v2> PetList = new List<PetSerializedData_v2>();

    public PlayerBattleTeam()
    {
    }
}
