using System.Collections;
using UnityEngine;

/// <summary>
/// The guild raid tower page; GuildCastMission reloads the raid missions after a buff change.
/// </summary>
public class GuildBossStagePage : PageControllerBase
{
    public static GuildBossStagePage instance;

    public override void Awake()
    {
        instance = this;
        base.Awake();
    }

    public override void pageSignature()
    {
    }

    /// <summary>Reloads the guild's raid missions; refresh forces a new request.</summary>
    public IEnumerator GuildCastMission(bool refresh)
    {
        bool done = false;
        APIRequest.APICall(APIPath.GetUserGuildMission, "GET", new Hashtable(), response => done = true, () => done = true);
        while (!done)
        {
            yield return null;
        }
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }
}
