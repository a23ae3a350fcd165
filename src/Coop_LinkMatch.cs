/*
 * Co-op layer of the link-match battle (base of GuildRaidGameCore): the queue of joined players,
 * kicked players, the per-wave damage/heal log that is sent at round end, damage broadcast by the
 * other players, socket rejoin and the switch to single play.
 * The shared co-op state (switchToSingle, isJoined, isKickedMe, showMsgBox, _gameEnd, GameOver,
 * SwitchToCoopSingle, Boss_Damage ...) lives in CoreGameSystem, which the battle code reaches directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class Coop_LinkMatch : GameSystem_LinkMatch
{
    /// <summary>User ids (or BOTn) of the players in the room, in turn order.</summary>
    public List<string> coopQueue = new List<string>();

    /// <summary>User ids of players kicked from the room; their chat is ignored.</summary>
    public List<string> coopKicked = new List<string>();

    /// <summary>True once the battle scene has finished its entry.</summary>
    public bool alreadyEntry;

    /// <summary>The chat bubble anchor of each seat (0 = this player).</summary>
    public List<UIWidget> coopPetHolders = new List<UIWidget>();

    /// <summary>Per wave (index wave-1), per enemy index: damage (this round), totalDamage, totalHeal.</summary>
    protected JSONArray _damageLogProtectionData = new JSONArray();

    /// <summary>True when the whole room went single (not only this player).</summary>
    public bool switchAllToSingle;

    private float _pauseTime = -1f;

    protected bool hasSocket
    {
        get { return GlobalSocket.Socket != null && GlobalSocket.Instance != null && GlobalSocket.Instance.isRegistered; }
    }

    public UIWidget GetPetHolder(int seat)
    {
        if (seat >= 0 && seat < coopPetHolders.Count && coopPetHolders[seat] != null)
            return coopPetHolders[seat];
        return coopPetHolders.Count > 0 ? coopPetHolders[0] : null;
    }

    #region Log
    private JSONNode WaveLog(int wave)
    {
        while (_damageLogProtectionData.Count <= wave)
            _damageLogProtectionData.Add(new JSONArray());
        return _damageLogProtectionData[wave];
    }

    /// <summary>Adds value to this round's "damage" or "heal" of enemy index in the current wave.</summary>
    protected void insertLog(string key, int index, float value)
    {
        if (index < 0)
            return;
        JSONNode wave = WaveLog(Mathf.Max(0, (int)Mode.wave - 1));
        while (wave.Count <= index)
            wave.Add(JSON.Parse("{\"damage\":0,\"heal\":0,\"totalDamage\":0,\"totalHeal\":0}"));
        JSONNode entry = wave[index];
        int amount = Mathf.FloorToInt(value);
        entry[key] = new JSONData(entry[key].AsInt + amount);
        if (key == "damage")
            entry["totalDamage"] = new JSONData(entry["totalDamage"].AsInt + amount);
        else if (key == "heal")
            entry["totalHeal"] = new JSONData(entry["totalHeal"].AsInt + amount);
    }

    /// <summary>Sends the current wave's round log to the room and clears the per-round amounts.</summary>
    protected void sendRoundEndLogData()
    {
        int waveIndex = Mathf.Max(0, (int)Mode.wave - 1);
        JSONNode wave = WaveLog(waveIndex);
        if (hasSocket && wave.Count > 0)
        {
            JSONNode node = JSON.Parse("{}");
            node["battle_coop_id"] = _currentBattle.Meta.BattleCoopId;
            node["wave"] = new JSONData(waveIndex + 1);
            node["log"] = JSON.Parse(wave.ToString());
            GlobalSocket.Instance.Emit("boss_round_log", node);
        }
        for (int i = 0; i < wave.Count; i++)
        {
            wave[i]["damage"] = new JSONData(0);
            wave[i]["heal"] = new JSONData(0);
        }
    }
    #endregion

    #region Socket
    protected void DestroySocketImmediate()
    {
        if (CoopBossSocket.Instance != null)
        {
            CoopBossSocket.Instance.isJoined = false;
            CoopBossSocket.Instance.isJoining = false;
        }
        if (GlobalSocket.Instance != null)
            GlobalSocket.Instance.isRegistered = false;
    }

    /// <summary>Joins the raid room again, up to retry times, until the socket says joined.</summary>
    protected IEnumerator SocketReJoin(int retry)
    {
        for (int i = 0; i < retry && !_gameEnd; i++)
        {
            yield return StartCoroutine(CoopBossSocket.JoinGuildRaid());
            if (CoopBossSocket.Instance.isJoined)
                break;
        }
    }

    /// <summary>Applies the boss damage the other players dealt while this one was entering.</summary>
    protected void BossDamageFromCache()
    {
        var socket = CoopBossSocket.Instance;
        if (socket == null)
            return;
        foreach (JSONObject item in socket.bossDamageCache)
        {
            JSONNode node = JSON.Parse(item.ToString());
            if (node["response"] != null)
                node = node["response"];
            var list = node["damage"] is JSONArray ? node["damage"].AsArray : null;
            if (list == null)
            {
                ApplyBroadcastDamage(node);
                continue;
            }
            foreach (JSONNode each in list)
                ApplyBroadcastDamage(each);
        }
        socket.bossDamageCache.Clear();
        socket.cacheBeforeEntry = false;
    }

    /// <summary>One entry as Boss_DamageJson writes it: enemy index, damage and heal.</summary>
    private void ApplyBroadcastDamage(JSONNode node)
    {
        int index = node["index"].AsInt;
        if (index < 0 || index >= _enemyPets.Count)
            return;
        Pet pet = _enemyPets[index];
        float damage = node["damage"].AsFloat;
        float heal = node["heal"].AsFloat;
        if (damage > 0f)
            damageOnPet(null, pet, damage, false, false);
        if (heal > 0f)
            healOnPet(heal, pet, false, false);
    }

    public virtual void DamageFromSocket()
    {
        if (_gameState == GameState.GAME_PLAYING)
            BossDamageFromCache();
    }

    public virtual IEnumerator OnNewPlayerJoined(JSONObject json)
    {
        string id = json.GetString("uid");
        if (string.IsNullOrEmpty(id))
            id = json.GetString("nickname");
        if (!string.IsNullOrEmpty(id) && !coopQueue.Contains(id) && !coopKicked.Contains(id))
            coopQueue.Add(id);
        yield break;
    }

    public virtual void Disconnect(bool me = true, bool hostQuit = false)
    {
        if (_gameEnd)
            return;
        if (me || hostQuit)
            ForceQuitGame(hostQuit);
        else
            SwitchToCoopSingle(true);
    }

    /// <summary>
    /// Leaves co-op play. allPlayers false marks only this player's side (a lost connection of its
    /// own); the play itself goes on alone through SwitchSingle either way.
    /// </summary>
    protected void SwitchToCoopSingle(bool allPlayers)
    {
        if (switchToSingle)
            return;
        switchAllToSingle = allPlayers;
        base.SwitchToCoopSingle();
        StartCoroutine(SwitchSingle(!allPlayers));
    }

    public virtual string GetDisconnectMessage()
    {
        return Localization.Get("coop_discon");
    }

    public virtual IEnumerator WaveDataNotSync()
    {
        while (showMsgBox != null)
            yield return null;
        yield return StartCoroutine(GameOver(SocketReason.NotSync, false, false));
    }

    /// <summary>Leaves co-op play: turns stop passing between players and this player plays alone.</summary>
    protected virtual IEnumerator SwitchSingle(bool slient)
    {
        switchToSingle = true;
        coopQueue.Clear();
        if (!slient && !_gameEnd)
        {
            showMsgBox = Utility.ShowAlertMessageBox(string.Empty, GetDisconnectMessage(), string.Empty);
            while (showMsgBox != null)
                yield return null;
        }
    }

    /// <summary>Registers the global socket again and waits (at most 10 s) for it.</summary>
    public virtual IEnumerator GuildReJoin()
    {
        var gs = GlobalSocket.Instance;
        if (gs == null)
            yield break;
        if (!gs.isRegistered)
            gs.Register();
        float until = Time.realtimeSinceStartup + 10f;
        while (!gs.isRegistered && Time.realtimeSinceStartup < until)
            yield return null;
    }

    public virtual void GuildRaidPauseApp(bool pause)
    {
        if (pause)
        {
            _pauseTime = Time.realtimeSinceStartup;
            return;
        }
        // Back from a long pause the room went on without us: the broadcasts missed are lost.
        if (_pauseTime >= 0f && CoopBossSocket.Instance != null)
            CoopBossSocket.Instance.bossDamageCache.Clear();
        _pauseTime = -1f;
    }

    /// <summary>Too many lost packages switch the whole room to single play.</summary>
    public virtual void GuildCheckPackageLost(int targetPackage, int recivePackage)
    {
        if ((targetPackage - recivePackage) > Config.Data.coopLostToSingle)
            SwitchToCoopSingle(true);
    }
    #endregion

    #region Battle end
    protected virtual bool checkPetMoveClear()
    {
        return MoveGetRemain() <= 0 && (switchToSingle || coopQueue.Count <= 1);
    }

    protected virtual void SendBattleSocket()
    {
    }

    protected override string setBattleEndApi(JSONNode postNode)
    {
        postNode["battle_coop_id"] = _currentBattle.Meta.BattleCoopId;
        postNode["single_play"] = switchToSingle.ToString();
        return APIPath.CoopBattleEnd.Replace("%BATTLE_COOP_ID%", _currentBattle.Meta.BattleCoopId);
    }

    /// <summary>Tells the room the battle ended, then posts the co-op battle end (route from setBattleEndApi).</summary>
    protected override void battleEnd(Action<JSONNode> callback, string cause = "")
    {
        SendBattleSocket();
        base.battleEnd(callback, cause);
    }
    #endregion
}
