/*
 * Holds one death-match player, either the own record or an opponent, filled from server JSON.
 * Import lays only the keys present over the current values. When "teams" is present it rebuilds
 * the team list and the parallel teamsAbility list, and takes a snapshot of the teams. Own teams
 * are resolved against the local pet and god lists; other players' teams are built from the full
 * data in the reply. CommitTeams and RollBackTeams move the snapshot forward or restore it, and
 * HasPet searches the current teams.
 */
using System.Collections.Generic;
using GameEngine_Pet;
using SimpleJSON;

/// <summary>
/// One death-match player: the own record or an opponent. Holds points, qualification, wins and
/// the three teams with their battle powers.
/// </summary>
public class DeathMatchPlayer
{
    public string uid = string.Empty;
    public string name = string.Empty;
    public string prefix = string.Empty;
    public string leaderPetId = string.Empty;
    public int level;
    public int point;
    public int rank;
    public int totalWin;
    public int currency;
    public int lose_currency;
    public DeathMatchPhase qualifiedStage = DeathMatchPhase.Trial;
    public int lastQualifieRank;
    public BattleResultStatus battleStauts = BattleResultStatus.Pending;
    public List<PlayerBattleTeam> teams = new List<PlayerBattleTeam>();
    /// <summary>
    /// Parallel to teams: the entry at index i is the battle power of teams[i]. Both lists are
    /// rebuilt together in Import.
    /// </summary>
    public List<int> teamsAbility = new List<int>();

    /// <summary>
    /// Stays null until an import carries "teams", so RollBackTeams does nothing before then.
    /// </summary>
    List<PlayerBattleTeam> savedTeams;

    public DeathMatchPlayer()
    {
    }

    public DeathMatchPlayer(JSONNode node)
    {
        Import(node);
    }

    /// <summary>
    /// Reads the keys present; absent keys keep their value, so a detail reply can be laid over
    /// a list entry.
    /// </summary>
    public void Import(JSONNode node)
    {
        if (node == null) return;
        if (node["user_id"] != null) uid = node["user_id"].Value;
        if (node["name"] != null) name = node["name"].Value;
        if (node["prefix"] != null) prefix = node["prefix"].Value;
        if (node["leader_pet_id"] != null) leaderPetId = node["leader_pet_id"].Value;
        if (node["level"] != null) level = node["level"].AsInt;
        if (node["point"] != null) point = node["point"].AsInt;
        if (node["rank"] != null) rank = node["rank"].AsInt;
        if (node["total_win"] != null) totalWin = node["total_win"].AsInt;
        if (node["currency"] != null) currency = node["currency"].AsInt;
        if (node["lose_currency"] != null) lose_currency = node["lose_currency"].AsInt;
        // The cast does not check the value, so a number outside 0 to 2 becomes an unnamed
        // DeathMatchPhase value.
        if (node["qualified_stage"] != null) qualifiedStage = (DeathMatchPhase)node["qualified_stage"].AsInt;
        if (node["last_qualified_rank"] != null) lastQualifieRank = node["last_qualified_rank"].AsInt;
        if (node["teams"] != null)
        {
            // Uses uid as it stands after the keys above are read, so a node without "user_id" is
            // judged by the uid of an earlier import.
            bool own = MainGameController.RunningGame != null && MainGameController.RunningGame.playerInfo != null
                && uid == MainGameController.RunningGame.playerInfo.UserID;
            // Replaced rather than appended, so a second import with "teams" never duplicates
            // teams.
            teams = new List<PlayerBattleTeam>();
            teamsAbility = new List<int>();
            foreach (JSONNode teamNode in node["teams"].Childs)
            {
                teams.Add(ParseTeam(teamNode, own));
                teamsAbility.Add(teamNode["ability"].AsInt);
            }
            // Snapshot of the imported teams, so the server's state is what RollBackTeams returns
            // to.
            savedTeams = CopyTeams(teams);
        }
    }

    /// <summary>
    /// A team is a list of pets and gods: own pets by serial id and gods by id, other players'
    /// pets and gods by their full data.
    /// </summary>
    static PlayerBattleTeam ParseTeam(JSONNode teamNode, bool own)
    {
        PlayerBattleTeam team = new PlayerBattleTeam();
        foreach (JSONNode petNode in teamNode["pets"].Childs)
        {
            PetSerializedData_v2 pet = null;
            // An own pet given without "serial_id" is a bare serial id looked up in PetList. If
            // the lookup fails, pet stays null and the entry is dropped below.
            if (own && petNode["serial_id"] == null)
            {
                MainGameController.RunningGame.playerInfo.PetList.TryGetValue(petNode.Value, out pet);
            }
            else if (petNode["serial_id"] != null)
            {
                // With "serial_id", an own pet is taken from the local list when it is found
                // there, otherwise it is built from the node. Another player's pet is always built
                // from the node. An opponent entry without "serial_id" yields null and is skipped.
                if (!own || !MainGameController.RunningGame.playerInfo.PetList.TryGetValue(petNode["serial_id"].Value, out pet))
                {
                    pet = new PetSerializedData_v2(petNode);
                }
            }
            if (pet != null) team.PetList.Add(pet);
        }
        if (teamNode["gods"] != null)
        {
            foreach (JSONNode godNode in teamNode["gods"].Childs)
            {
                GodSerializedData god = null;
                // Own gods are looked up by id in GodPetList, and any id not found there is
                // skipped.
                if (!own) god = new GodSerializedData(godNode);
                else MainGameController.RunningGame.playerInfo.GodPetList.TryGetValue(godNode.Value, out god);
                if (god != null) team.GodList.Add(god);
            }
        }
        return team;
    }

    /// <summary>
    /// Makes new team objects with new lists holding the same pet and god objects. A null team
    /// becomes an empty team, so the team count and indexes, and with them the match to
    /// teamsAbility, stay the same.
    /// </summary>
    static List<PlayerBattleTeam> CopyTeams(List<PlayerBattleTeam> from)
    {
        List<PlayerBattleTeam> copy = new List<PlayerBattleTeam>();
        foreach (PlayerBattleTeam t in from)
        {
            PlayerBattleTeam c = new PlayerBattleTeam();
            if (t != null)
            {
                c.PetList.AddRange(t.PetList);
                c.GodList.AddRange(t.GodList);
            }
            copy.Add(c);
        }
        return copy;
    }

    /// <summary>Marks the current teams as saved on the server.</summary>
    public void CommitTeams()
    {
        savedTeams = CopyTeams(teams);
    }

    /// <summary>Drops unsaved team edits, back to the last saved teams.</summary>
    public void RollBackTeams()
    {
        if (savedTeams != null) teams = CopyTeams(savedTeams);
    }

    /// <summary>
    /// Gives the index of the first team, in order, holding a pet with this serial id, or -1 when
    /// none does. Null teams and null pets are skipped.
    /// </summary>
    public bool HasPet(string serialId, out int teamIndex)
    {
        for (int i = 0; i < teams.Count; i++)
        {
            if (teams[i] == null) continue;
            foreach (PetSerializedData_v2 pet in teams[i].PetList)
            {
                if (pet != null && pet.SerialId == serialId)
                {
                    teamIndex = i;
                    return true;
                }
            }
        }
        teamIndex = -1;
        return false;
    }
}
