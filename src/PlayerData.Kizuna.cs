using System;
using System.Collections;
using System.Linq;
using SimpleJSON;

public partial class PlayerData
{
    /// <summary>
    /// Route that has the server work out and store the bonds of the player's PvP (death match)
    /// teams, the "team_skill_complement" that an opponent's battle and replays read back
    /// (KizunaManager.GetActive). The bonds depend on the pets' level, star and quality, so they
    /// go up again after a pet changed.
    /// </summary>
    public const string PvpDefKizunaPath = "pvp/update_team_skill_complement";

    /// <summary>Has the PvP teams' bonds stored again (after a pet changed), without waiting.</summary>
    public static void UploadPvpDefKizuna()
    {
        UpdatePVPTeamDefKizuma(null);
    }

    /// <summary>
    /// Sends the death match teams ("teams": per team the pets' serial ids, as a JSON string) for
    /// their bonds to be stored, and runs after once the server has answered; at once when bonds
    /// are not open for the player. A failed upload still runs after: the match goes on with the
    /// bonds stored before.
    /// </summary>
    public static void UpdatePVPTeamDefKizuma(Action after)
    {
        if (!KizunaManager.Opened)
        {
            if (after != null) after();
            return;
        }
        JSONArray teams = new JSONArray();
        foreach (PlayerBattleTeam team in DeathMatchManager.instance.ownPlayer.teams)
        {
            JSONArray pets = new JSONArray();
            if (team != null)
            {
                foreach (GameEngine_Pet.PetSerializedData_v2 pet in team.PetList.Where(p => p != null))
                {
                    pets.Add(new JSONData(pet.SerialId));
                }
            }
            teams.Add(pets);
        }
        Hashtable param = new Hashtable();
        param.Add("teams", teams.ToString());
        APIRequest request = new APIRequest(PvpDefKizunaPath, NetworkHandler.HTTP_METHOD_POST, param);
        request.isBackground = true;
        request.dontShowError = true;
        APIRequester.Instance.SendAPIRequestWithResponse(request, response =>
        {
            if (after != null) after();
        }, (www, error) =>
        {
            if (after != null) after();
        });
    }
}
