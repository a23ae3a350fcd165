/*
 * Holds the client's copy of the death-match season and wraps the server calls that read or change
 * it. Season, opponent-list and refill replies all go through ImportSeason, which overwrites only
 * the fields present in the node, so a partial reply leaves the rest as it was. Server unix times
 * are shifted into the game's server-time clock before they are stored. The finals players are
 * kept keyed by bracket id and replaced whenever a reply carries final_players. The finals helpers
 * work out the current round and pair from PhaseStatus and those players' status values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameEngine_Battle;
using GameEngine_Pet;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The death-match season as the client knows it: status and timetable, the own record and
/// teams, trial opponents and challenges, the finals (top 32) players and the total-win rewards.
/// Every change goes through the server.
/// </summary>
public class DeathMatchManager
{
    static DeathMatchManager _instance;

    /// <summary>
    /// The instance is created on the first read and then kept for the rest of the run.
    /// </summary>
    public static DeathMatchManager instance
    {
        get
        {
            if (_instance == null) _instance = new DeathMatchManager();
            return _instance;
        }
    }

    public DeathMatchType PhaseStatus = DeathMatchType.NONE;
    public DeathMatchPlayer ownPlayer = new DeathMatchPlayer();
    public int unlockRank;
    public bool IsOpen;
    public DateTime trialStartTime;
    public DateTime classicPrepareTime;
    public DateTime classicStartTime;
    public DateTime classicEndTime;
    public DateTime final32PrepareTime;
    public DateTime final32EndTime;
    public int final32UpdateSecond;
    public int refreshCost;
    public int freeRefreshCount;
    public int refreshCount;
    public int refreshMax;
    public int refillCost;
    public int refillCount;
    public int refillMax;
    public int challengeCount;
    public int challengeMax;
    public List<DeathMatchPlayer> opponentList = new List<DeathMatchPlayer>();
    public List<DeathMatchTotalWinReward> totalWinRewardList = new List<DeathMatchTotalWinReward>();
    public Dictionary<int, DeathMatchFinalPlayerInfo> final32PlayerInfos = new Dictionary<int, DeathMatchFinalPlayerInfo>();

    /// <summary>
    /// Maps PhaseStatus onto three phases by the enum's numeric order. Values from GEN_FINAL_32 to
    /// REWARD are Finals and values from FIXURE_PREP to FIXURE_END are Classic. Anything else, NONE
    /// included, counts as Trial.
    /// </summary>
    public DeathMatchPhase Phase
    {
        get
        {
            if (PhaseStatus >= DeathMatchType.GEN_FINAL_32 && PhaseStatus <= DeathMatchType.REWARD) return DeathMatchPhase.Finals;
            if (PhaseStatus >= DeathMatchType.FIXURE_PREP && PhaseStatus <= DeathMatchType.FIXURE_END) return DeathMatchPhase.Classic;
            return DeathMatchPhase.Trial;
        }
    }

    /// <summary>
    /// False when no player info is loaded; otherwise the progression level is compared with
    /// unlockRank, which stays 0 until a season reply sets it.
    /// </summary>
    public bool IsUnLock
    {
        get
        {
            PlayerData pd = MainGameController.RunningGame.playerInfo;
            return pd != null && pd.progressionLevel >= unlockRank;
        }
    }

    public bool CanFreeRefreshOpponent { get { return refreshCount < freeRefreshCount; } }
    /// <summary>
    /// A max of zero or below means no limit. For example, refreshMax 0 makes this always true,
    /// while refillMax 3 with refillCount 3 blocks refills.
    /// </summary>
    public bool CanRefreshOpponent { get { return refreshMax <= 0 || refreshCount < refreshMax; } }
    /// <summary>
    /// A refill is only offered once challengeCount has reached challengeMax and the refill limit
    /// still allows it.
    /// </summary>
    public bool CanRefillChallenge { get { return challengeCount >= challengeMax && (refillMax <= 0 || refillCount < refillMax); } }

    /// <summary>
    /// Converts unix seconds to UTC, then adds the current gap between GameTime's ServerTime and
    /// ServerTimeUTC, so the result reads in server local time. For example, with ServerTime eight
    /// hours ahead, 00:00 UTC becomes 08:00.
    /// </summary>
    DateTime ToServerTime(JSONNode unix)
    {
        DateTime utc = DateTimeOffset.FromUnixTimeSeconds(unix.AsLong).UtcDateTime;
        return utc + (GameTime.Instance.ServerTime - GameTime.Instance.ServerTimeUTC);
    }

    /// <summary>Reads the season reply: status, timetable, costs, own record and rewards.</summary>
    public void ImportSeason(JSONNode node)
    {
        // Each field is guarded by its own null check, so a reply carrying only some keys updates
        // just those.
        if (node["status"] != null) PhaseStatus = (DeathMatchType)node["status"].AsInt;
        if (node["unlock_rank"] != null) unlockRank = node["unlock_rank"].AsInt;
        if (node["is_open"] != null) IsOpen = node["is_open"].AsBool;
        if (node["trial_start_time"] != null) trialStartTime = ToServerTime(node["trial_start_time"]);
        if (node["classic_prepare_time"] != null) classicPrepareTime = ToServerTime(node["classic_prepare_time"]);
        if (node["classic_start_time"] != null) classicStartTime = ToServerTime(node["classic_start_time"]);
        if (node["classic_end_time"] != null) classicEndTime = ToServerTime(node["classic_end_time"]);
        if (node["final32_prepare_time"] != null) final32PrepareTime = ToServerTime(node["final32_prepare_time"]);
        if (node["final32_end_time"] != null) final32EndTime = ToServerTime(node["final32_end_time"]);
        if (node["final32_update_second"] != null) final32UpdateSecond = node["final32_update_second"].AsInt;
        if (node["refresh_cost"] != null) refreshCost = node["refresh_cost"].AsInt;
        if (node["free_refresh_count"] != null) freeRefreshCount = node["free_refresh_count"].AsInt;
        if (node["refresh_count"] != null) refreshCount = node["refresh_count"].AsInt;
        if (node["refresh_max"] != null) refreshMax = node["refresh_max"].AsInt;
        if (node["refill_cost"] != null) refillCost = node["refill_cost"].AsInt;
        if (node["refill_count"] != null) refillCount = node["refill_count"].AsInt;
        if (node["refill_max"] != null) refillMax = node["refill_max"].AsInt;
        if (node["challenge_count"] != null) challengeCount = node["challenge_count"].AsInt;
        if (node["challenge_max"] != null) challengeMax = node["challenge_max"].AsInt;
        if (node["user"] != null) ownPlayer.Import(node["user"]);
        if (node["total_win_rewards"] != null)
        {
            // The reward list is replaced rather than merged, so objects from an earlier reply and
            // any claim marks set on them are dropped. It is then sorted by winCount ascending,
            // from the smallest target up.
            totalWinRewardList = new List<DeathMatchTotalWinReward>();
            foreach (JSONNode r in node["total_win_rewards"].Childs)
            {
                totalWinRewardList.Add(new DeathMatchTotalWinReward(r));
            }
            totalWinRewardList.Sort((a, b) => a.winCount.CompareTo(b.winCount));
        }
        if (node["claimed_total_win_rewards"] != null)
        {
            // Claimed ids mark the matching rewards in whatever list is held now, and ids with no
            // match are ignored. When this reply has no total_win_rewards, the marks go onto the
            // list kept from an earlier reply.
            foreach (JSONNode id in node["claimed_total_win_rewards"].Childs)
            {
                foreach (DeathMatchTotalWinReward r in totalWinRewardList)
                {
                    if (r.id == id.AsInt) r.isClaimed = true;
                }
            }
        }
        if (node["final_players"] != null) ImportFinalPlayers(node["final_players"]);
    }

    void ImportFinalPlayers(JSONNode list)
    {
        // The whole dictionary is replaced; if one list holds the same id twice, the later entry
        // wins.
        final32PlayerInfos = new Dictionary<int, DeathMatchFinalPlayerInfo>();
        foreach (JSONNode p in list.Childs)
        {
            DeathMatchFinalPlayerInfo info = new DeathMatchFinalPlayerInfo(p);
            final32PlayerInfos[info.id] = info;
        }
    }

    public void GetSeasonInfo(Action<JSONNode> onSuccess)
    {
        APIRequest.APICall(APIPath.GetDeathMatchSeasonInfo, "GET", new Hashtable(), response =>
        {
            // The season is imported before onSuccess runs, so the callback already sees the
            // updated fields. No fail callback is passed.
            ImportSeason(response);
            if (onSuccess != null) onSuccess(response);
        });
    }

    /// <summary>The opponent list; refresh asks the server for a new one (and may cost gems).</summary>
    public void GetOpponent(bool refresh, Action<List<DeathMatchPlayer>> onSuccess)
    {
        // Refreshing uses its own path with POST. The reply still goes through ImportSeason, so
        // refresh counters update before the opponent list is rebuilt from opponents.
        string path = refresh ? APIPath.RefreshDeathMatchOpponentList : APIPath.GetDeathMatchOpponentList;
        APIRequest.APICall(path, refresh ? "POST" : "GET", new Hashtable(), response =>
        {
            ImportSeason(response);
            opponentList = new List<DeathMatchPlayer>();
            foreach (JSONNode o in response["opponents"].Childs)
            {
                opponentList.Add(new DeathMatchPlayer(o));
            }
            if (onSuccess != null) onSuccess(opponentList);
        });
    }

    public void GetOpponentDetail(string opponentId, Action<DeathMatchPlayer> onSuccess)
    {
        string path = APIPath.GetDeathMatchOpponentDetail.Replace("%USER_ID%", opponentId);
        APIRequest.APICall(path, "GET", new Hashtable(), response =>
        {
            // Reuses the matching object from opponentList, so the detail fills the entry already
            // shown. An unknown id gets a new player that is not added to the list. The detail is
            // read from opponent when present, otherwise from the reply root.
            DeathMatchPlayer player = opponentList.FirstOrDefault(p => p.uid == opponentId) ?? new DeathMatchPlayer();
            player.Import(response["opponent"] ?? response);
            if (onSuccess != null) onSuccess(player);
        });
    }

    /// <summary>Opens the team page against the player, or just to view its teams.</summary>
    public void ShowPlayerTeamDetail(DeathMatchPlayer player, bool editOwnTeam)
    {
        DeathMatchTeamArrangementPage.PushPage(editOwnTeam ? null : player);
    }

    public void SwtichToSetTeam(DeathMatchPlayer opponent)
    {
        DeathMatchTeamArrangementPage.PushPage(opponent);
    }

    public void RefillChallengeCount(Action onSuccess)
    {
        APIRequest.APICall(APIPath.RefillChallengeCount, "POST", new Hashtable(), response =>
        {
            ImportSeason(response);
            if (onSuccess != null) onSuccess();
        });
    }

    public void ClaimTrialWinReward(int rewardId, Action onSuccess)
    {
        // The reward is marked claimed locally only after the server accepts it. The season is not
        // reimported, so other counters keep their old values.
        Hashtable p = new Hashtable();
        p["reward_id"] = rewardId.ToString();
        APIRequest.APICall(APIPath.ClaimDeathMatchTrialWinReward, "POST", p, response =>
        {
            foreach (DeathMatchTotalWinReward r in totalWinRewardList)
            {
                if (r.id == rewardId) r.isClaimed = true;
            }
            if (onSuccess != null) onSuccess();
        });
    }

    /// <summary>Saves the own three teams ({"pets": [serial ids], "gods": [god ids]}); on failure they are rolled back.</summary>
    public void TeamEdit(Action<JSONNode> onSuccess, Action onFail = null)
    {
        JSONArray teams = new JSONArray();
        // Builds one entry per own team, in team order. A null team still gets empty pets and gods
        // arrays, so the team positions stay aligned in what is sent.
        foreach (PlayerBattleTeam team in ownPlayer.teams)
        {
            JSONArray pets = new JSONArray();
            JSONArray gods = new JSONArray();
            if (team != null)
            {
                foreach (PetSerializedData_v2 pet in team.PetList)
                {
                    pets.Add(new JSONData(pet.SerialId));
                }
                foreach (GodSerializedData god in team.GodList)
                {
                    gods.Add(new JSONData(god.pet_id));
                }
            }
            JSONClass node = new JSONClass();
            node.Add("pets", pets);
            node.Add("gods", gods);
            teams.Add(node);
        }
        Hashtable p = new Hashtable();
        // The teams are sent as a JSON string in the teams form field.
        p["teams"] = teams.ToString();
        APIRequest.APICall(APIPath.DeathMatchTeamEdit, "POST", p, response =>
        {
            // Team edits made on ownPlayer before this call stay provisional. Success commits
            // them, and failure rolls them back before onFail runs.
            ownPlayer.CommitTeams();
            if (onSuccess != null) onSuccess(response);
        }, () => { ownPlayer.RollBackTeams(); if (onFail != null) onFail(); });
    }

    public void GetBattleRecordList(Action<List<DeathMatchFinal32Record>> onSuccess)
    {
        APIRequest.APICall(APIPath.GetDeathMatchRecordList, "GET", new Hashtable(), response =>
        {
            List<DeathMatchFinal32Record> list = new List<DeathMatchFinal32Record>();
            foreach (JSONNode r in response["replays"].Childs)
            {
                // Each replay becomes a record through its constructor, which also reads any
                // result detail the entry carries.
                list.Add(new DeathMatchFinal32Record(r));
            }
            if (onSuccess != null) onSuccess(list);
        });
    }

    /// <summary>True when the own player is among the finals players.</summary>
    public bool IsJoinFinals()
    {
        // Matches on user id across all finals entries, so it is false when no finals players are
        // loaded.
        return final32PlayerInfos.Values.Any(p => p.userId == ownPlayer.uid);
    }

    /// <summary>
    /// The pair that fights in the current finals round: the own pair when the player is still in,
    /// otherwise the first pair still in (lowest status bracket).
    /// </summary>
    public List<DeathMatchFinalPlayerInfo> TargetFinalsPlayerInfos()
    {
        int round = CurrentFinalsRound();
        // Players still in are those whose status is at most the current round size. Sorted by
        // bracket id, they pair up as neighbours 0-1, 2-3 and so on. For example, in round 16
        // players with status 32 drop out and the sixteen with status 16 or lower remain.
        List<DeathMatchFinalPlayerInfo> alive = final32PlayerInfos.Values.Where(p => p.status <= round).OrderBy(p => p.id).ToList();
        // An odd last player is left unpaired and is never matched against the own id.
        for (int i = 0; i + 1 < alive.Count; i += 2)
        {
            if (alive[i].userId == ownPlayer.uid || alive[i + 1].userId == ownPlayer.uid)
            {
                return new List<DeathMatchFinalPlayerInfo> { alive[i], alive[i + 1] };
            }
        }
        // With fewer than two players still in, the returned list has fewer than two entries.
        return alive.Take(2).ToList();
    }

    /// <summary>Round size of the current finals status: 32, 16, 8, 4, then 1 for the final.</summary>
    public int CurrentFinalsRound()
    {
        // Relies on enum order, so any status before FINAL_16_PREP, non-finals ones included,
        // gives 32.
        if (PhaseStatus < DeathMatchType.FINAL_16_PREP) return 32;
        if (PhaseStatus < DeathMatchType.FINAL_8_PREP) return 16;
        if (PhaseStatus < DeathMatchType.FINAL_4_PREP) return 8;
        if (PhaseStatus < DeathMatchType.FINAL_PREP) return 4;
        return 1;
    }

    /// <summary>Title of a finals match of round size status (32, 16, 8, 4, 3, 1).</summary>
    public string GetFinalsTitle(int status, int playerId)
    {
        switch (status)
        {
            case 1: return Localization.Get("DeathMatchFinal_Title_Final");
            case 3: return Localization.Get("DeathMatchFinal_Title_Third");
            case 4: return Localization.Get("DeathMatchFinal_Title_Top4");
            default:
                // For round sizes other than 1, 3 and 4, the block letter comes from the player id
                // in blocks of eight: ids 1-8 give A and 9-16 give B. An id of 0 or below falls to
                // A. The key is DeathMatchFinal_Title_Top plus the size, such as
                // DeathMatchFinal_Title_Top16.
                int block = playerId > 0 ? (playerId - 1) / 8 : 0;
                return Localization.Format("DeathMatchFinal_Title_Top" + status, ((char)('A' + block)).ToString());
        }
    }

    public string GetCureentFinalsTitle(DeathMatchFinalPlayerInfo a, DeathMatchFinalPlayerInfo b)
    {
        // The lower id of the pair decides the block letter.
        return GetFinalsTitle(CurrentFinalsRound(), Math.Min(a.id, b.id));
    }

    public void GetFinalBattleData(int groupId, List<DeathMatchFinalPlayerInfo> infos, Action<List<DeathMatchPlayer>> onSuccess, Action onFail = null)
    {
        // The group id and both user ids fill the path, so infos needs at least two entries.
        string path = APIPath.DeathMatchGetFinal32UserBattleData.Replace("%GROUP_ID%", groupId.ToString())
            .Replace("%USER_1_ID%", infos[0].userId).Replace("%USER_2_ID%", infos[1].userId);
        APIRequest.APICall(path, "GET", new Hashtable(), response =>
        {
            List<DeathMatchPlayer> players = new List<DeathMatchPlayer>();
            foreach (JSONNode p in response["users"].Childs)
            {
                players.Add(new DeathMatchPlayer(p));
            }
            if (onSuccess != null) onSuccess(players);
        }, onFail);
    }

    public void GetFinal32playerDetail(int groupId, DeathMatchPlayer player, Action<DeathMatchPlayer> onSuccess)
    {
        string path = APIPath.DeathMatchGetFinal32UserDetail.Replace("%GROUP_ID%", groupId.ToString()).Replace("%USER_ID%", player.uid);
        APIRequest.APICall(path, "GET", new Hashtable(), response =>
        {
            // The given player object is filled in place and handed back; the data is read from
            // user when present, otherwise from the reply root.
            player.Import(response["user"] ?? response);
            if (onSuccess != null) onSuccess(player);
        });
    }

    /// <summary>Asks the server to play the current finals match of the pair; the result comes with the next status.</summary>
    public void CurrentFinalBattleStart(DeathMatchFinalPlayerInfo a, DeathMatchFinalPlayerInfo b, Action onFinish)
    {
        // onFinish runs whether the call succeeds or fails. On success, a final_players list in
        // the reply replaces the finals table, so the new statuses show.
        string path = APIPath.DeathMatchFinal32BattleStart.Replace("%USER_1_ID%", a.userId).Replace("%USER_2_ID%", b.userId);
        APIRequest.APICall(path, "GET", new Hashtable(), response =>
        {
            if (response["final_players"] != null) ImportFinalPlayers(response["final_players"]);
            if (onFinish != null) onFinish();
        }, () =>
        {
            if (onFinish != null) onFinish();
        });
    }

    public void GetFinal32Replay(DeathMatchFinalPlayerInfo a, DeathMatchFinalPlayerInfo b, Action<DeathMatchFinal32Record> onSuccess)
    {
        APIRequest.APICall(APIPath.DeathMatchFinal32ReplayList, "GET", new Hashtable(), response =>
        {
            // Fetches the whole replay list and hands back the first record whose two players
            // match the pair in either order. When none matches, onSuccess is never called.
            foreach (JSONNode r in response["replays"].Childs)
            {
                DeathMatchFinal32Record record = new DeathMatchFinal32Record(r);
                if ((record.player.uid == a.userId && record.opponent.uid == b.userId)
                    || (record.player.uid == b.userId && record.opponent.uid == a.userId))
                {
                    if (onSuccess != null) onSuccess(record);
                    return;
                }
            }
        });
    }

    public void GetFinal32ReplayDetail(DeathMatchFinal32Record record, Action onSuccess)
    {
        string path = APIPath.DeathMatchFinal32ReplayStart.Replace("%REPLAY_ID%", record.replayId);
        APIRequest.APICall(path, "GET", new Hashtable(), response =>
        {
            // The detail is loaded into the same record, which rebuilds its battles and refreshes
            // its players.
            record.ImportDetail(response);
            if (onSuccess != null) onSuccess();
        });
    }

    /// <summary>Whether the pet is in one of the own death-match teams; team gets its index.</summary>
    public bool IsPetInTeam(PetSerializedData_v2 pet, ref int team)
    {
        int index;
        // team is left untouched when false is returned, and HasPet supplies the index on a match.
        if (pet == null || !ownPlayer.HasPet(pet.SerialId, out index)) return false;
        team = index;
        return true;
    }

    public bool IsGodInTeam(GodSerializedData god, ref int team)
    {
        // Scans the teams in order and reports the first one holding a god with the same pet_id.
        // Null teams, lists and entries are skipped, and a null god is never found.
        for (int i = 0; i < ownPlayer.teams.Count; i++)
        {
            PlayerBattleTeam t = ownPlayer.teams[i];
            if (t != null && t.GodList != null && god != null && t.GodList.Any(g => g != null && g.pet_id == god.pet_id))
            {
                team = i;
                return true;
            }
        }
        return false;
    }
}
