using System.Collections;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Guild mission counters of a guild raid battle (battles, best combo, god and pet skill casts,
/// total damage). Reload fetches the player's mission state; SendComplete reports the counters
/// (APIPath.UpdateGuildBossMission) whenever they changed since the last report, one request at a time.
/// </summary>
public class MissionGuild : MonoBehaviour
{
    public int battleCount;
    public int battleCombo;
    public int godCast;
    public int petCast;
    public long totalDamage;
    public JSONNode userMission;

    private string _lastSent = "";
    private bool _sending;

    public void Reload()
    {
        APIRequest.APICall(APIPath.GetUserGuildMission, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), response =>
        {
            userMission = response;
        }, null, 10f, true, true);
    }

    public void SendComplete()
    {
        var form = new Hashtable();
        form.Add("battle_count", battleCount);
        form.Add("battle_combo", battleCombo);
        form.Add("god_cast", godCast);
        form.Add("pet_cast", petCast);
        form.Add("total_damage", totalDamage);
        string key = battleCount + "," + battleCombo + "," + godCast + "," + petCast + "," + totalDamage;
        if (_sending || key == _lastSent)
            return;
        _sending = true;
        _lastSent = key;
        APIRequest.APICall(APIPath.UpdateGuildBossMission, NetworkHandler.HTTP_METHOD_POST, form, response =>
        {
            _sending = false;
            if (response != null)
                userMission = response;
        }, () => { _sending = false; }, 10f, true, true);
    }
}
