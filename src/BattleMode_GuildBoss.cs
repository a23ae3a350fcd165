/*
 * Runs the guild boss raid as a link-match battle mode that several guild players fight at once,
 * with a socket feed for player joins, quits, boss skills and boosts. StartSystem restores the
 * raid difficulty and starts the four-hour clock, and StartBattle hooks the socket callbacks,
 * replays boosts already held by the socket and sets up round limits before the base battle runs.
 * Boosts become RaidBuff entries keyed by user, and the boss skill shown for a boost is fetched
 * over HTTP. Contribution rankings come from a separate API call, and StepRound checks the time
 * limit and drains queued updates from other players.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Network;
using UnityEngine;
using SimpleJSON;

using DragonBones;
using TMPro;

public class BattleMode_GuildBoss : BattleMode_LinkGame
{
#region Variable Declaration
public UIPanel uiPanel = null;

#region Raid
public GuildBossRanking ranking = null;

/// <summary>
/// Ranking entries from the server, keyed by display name; JoinerDamage builds on these to form the
/// joiners' totals.
/// </summary>
public Dictionary<string, GuildBoss_RankingData> members = new Dictionary<string, GuildBoss_RankingData>();
public Dictionary<string, GuildBoss_RankingData> joiners = new Dictionary<string, GuildBoss_RankingData>();

public GuildRaidSkillData raidBoostData = null;//服务器退卡时显示的BOSS技能
public RaidUI raidUi = null;
public bool raidBoostUsed = false;
#endregion

#region Battle
public List<JSONNode> battleUpdates = new List<JSONNode>();
public DateTime entryTime = DateTime.Now;
/// <summary>
/// Reset again in StartSystem; CheckTimeout measures against entryTime plus this span.
/// </summary>
public TimeSpan timeLimit = TimeSpan.FromHours(4);
#endregion

public MissionGuild missionMarker = null;

public int currentDifficulty = 0;

public override bool HasEaster {
get { return false; }
}

public override string BGM { get { return "bgm_guildboss.mp3"; } }

public override bool EnablePassRound {
    get { return Config.passRoundEnable; }
}

/// <summary>
/// A boost can be offered only when all four hold: it is unused this battle, the player has no buff
/// of their own yet, a boss skill has been loaded and that skill's buff timer is not running
/// (buffEndTime of zero or below).
/// </summary>
public bool CouldRaidBoost() {
    return !raidBoostUsed
        && !raidBuffs.ContainsKey(me.UserID)
        && raidBoostData != null
        && raidBoostData.buffEndTime <= 0;
}

public Dictionary<string, RaidBuff> raidBuffs = new Dictionary<string, RaidBuff>();
/// <summary>
/// Lazy filter: each call walks every stored buff and yields only those of type T whose InTime is
/// true, so expired buffs stay in the dictionary but are never returned.
/// </summary>
public IEnumerable<T> GetRaidBuffs<T>() where T : RaidBuff {
    foreach (var p in raidBuffs.Values) {
        T buff = p as T;
        if (buff != null && buff.InTime) {
            yield return buff;
        }
    }
}
/// <summary>
/// A boost is kept only if it names a user, ends after the current server countdown time and
/// matches the current difficulty; keying by user means a newer boost from the same player replaces
/// the older one.
/// </summary>
public void AddRaidBuff(CoopBossSocket.RaidBoost boost) {
    if (boost != null 
        && !string.IsNullOrEmpty(boost.user)
        && boost.endTime > GameTime.Instance.ServerUnixForCountDown
        && boost.difficulty == currentDifficulty) {
        RaidBuff buff = RaidBuff.Create(boost);
        if (buff != null) {
            buff.belong = boost.user;
            buff.endTime = boost.endTime;
            raidBuffs[boost.user] = buff;
        }
    }
}
#endregion
public void ChangeRaidBoost() {
    // Cleared before the request so CouldRaidBoost stays false until a reply arrives; if the reply
    // lacks user_buff_data or parsing throws, it stays null.
    raidBoostData = null;
    APIRequest request = new APIRequest(APIPath.DrawGuildRaidCurrentUserBuff, NetworkHandler.HTTP_METHOD_GET);
    APIRequester.Instance.SendAPIRequestWithResponse(request, (responseJSONNode) => {
        try {
            if (responseJSONNode["user_buff_data"] != null){
                raidBoostData = new GuildRaidSkillData(responseJSONNode["user_buff_data"]);
            }
        }
        catch {
        }
    }, (www, error) => {
        return;
    });
}
#region Override Methods
public override IEnumerator StartSystem() {
    yield return StartCoroutine(base.StartSystem());
    // Without a saved difficulty the field keeps its previous value, which starts at 0.
    if (PlayerPrefs.HasKey("CurrentGuildRaidDifficulty")) {
        currentDifficulty = PlayerPrefs.GetInt("CurrentGuildRaidDifficulty");
    }
    entryTime = DateTime.Now;
    timeLimit = TimeSpan.FromHours(4);

    ui.btnPause.gameObject.SetActive(true);
    EventDelegate.Set(ui.btnPause.onClick, core.OnPauseTapped);

    ui.btnSemiAuto.gameObject.SetActive(EnableAutoBattle);
    ui.btnAuto.gameObject.SetActive(EnableAutoBattle);
    ui.btnPass.gameObject.SetActive(EnablePassRound);

    var s = CoopBossSocket.Instance;
    // Boss skill activations go straight to the raid UI; the update callback is cleared so only
    // the first activation is shown.
    s.onSkillActive = raidUi.AddRaidBuff;
    s.onSkillActiveUpdate = null;
}

public override IEnumerator StartBattle()
{
    var coopBattle = this.battle as GuildCoopBattleObject;
    var socket = CoopBossSocket.Instance;
    // Socket handlers are attached before anything else so no join, quit or update that arrives
    // during setup is lost.
    socket.onPlayerJoin = OnPlayerJoin;
    socket.onPlayerQuit = OnPlayerQuit;
    socket.onBattleUpdate = OnBattleUpdate;

    missionMarker = gameObject.AddComponent<MissionGuild>();
    missionMarker.Reload();
    // Each raid entry counts as one battle for the guild missions and is reported at once.
    missionMarker.battleCount++;
    missionMarker.SendComplete();

    if (battle.Meta.roundLimitBoss > 0) {
        roundLimit.Value = battle.Meta.roundLimitBoss;
        if (ui.roundLimit != null) {
            ui.roundLimit.widget.gameObject.SetActive(true);
            ui.roundLimit.limit = roundLimit;
            ui.roundLimit.SetRound(1);
            // With a boss round limit shown, the buff bar width is reduced to 250.
            raidUi.uiBuffs.widget.width= 250;//上移
        }
    }

    if (battle.Meta.enemyExtraAttackDataList.Count > 0 && ui.extraEnemyAttack != null) {
        ui.extraEnemyAttack.widget.gameObject.SetActive(true);
        ui.extraEnemyAttack.SetPercent(0);
        // With no boss round limit, the extra-attack gauge takes the round-limit widget's spot.
        if (battle.Meta.roundLimitBoss == 0 && ui.roundLimit != null) {
            ui.extraEnemyAttack.widget.transform.localPosition = ui.roundLimit.widget.transform.localPosition;
        }
    }
    if (coopBattle != null) {
        raidBoostData = coopBattle.boostData;
    }

    // Boosts the socket received before this mode existed are replayed; onBoost then handles any
    // that arrive later.
    foreach (var boost in CoopBossSocket.Instance.boosts) {
        AddRaidBuff(boost);
    }
    CoopBossSocket.Instance.onBoost = AddRaidBuff;

    raidUi.gameObject.SetActive(true);

    yield return eof; // wait for drawing complete
    // A join message that arrived before the UI was drawn is handled once and then cleared so it
    // is not applied again.
    if (socket.joinNode != null) {
        OnPlayerJoin(socket.joinNode);
        socket.joinNode = null;
    }
    yield return StartCoroutine(base.StartBattle());
}

public override bool AfterBlocksDestroy() {
    // Only combos of 3 or more count, and the mission keeps the best combo so far; e.g. a 5 after
    // a 7 leaves it at 7.
    if (combo >= 3) {
        missionMarker.battleCombo = Mathf.Max((int) combo, missionMarker.battleCombo);
        missionMarker.SendComplete();
    }
    return base.AfterBlocksDestroy();
}

public override void SkillCast(Pet pet) {
    base.SkillCast(pet);
    if (pet.IsPlayer) {
        if (pet.IsGod) missionMarker.godCast ++;
        else missionMarker.petCast ++;
        missionMarker.SendComplete();
    }
}



public override void StepRound() {
    base.StepRound();
    // The timeout quits only players who have joined; when it fires, queued updates are not
    // drained this round.
    if (core.isJoined && CheckTimeout()) {
        core.TimeoutQuitGame();
    } else
    if (battleUpdates.Count > 0) {
        StartCoroutine(OnBattleUpdate());
    }
}

public bool CheckTimeout() {
    // True once four hours have passed since entryTime; e.g. entering at 13:00 times out at 17:00.
    return DateTime.Now.Subtract(entryTime).CompareTo(timeLimit) >= 0;
}

#endregion
#region RPC Methods
/// <summary>
/// Coroutine that finishes only after the ranking request succeeds or fails, so callers can yield
/// on it before reading members.
/// </summary>
public IEnumerator GetRankingScore()
{
	bool wait = true;

    APIRequest request = new APIRequest(APIPath.GetGuildBossBattle, NetworkHandler.HTTP_METHOD_GET);
	APIRequester.Instance.SendAPIRequestWithResponse(request, delegate(SimpleJSON.JSONNode responseJSONNode) {
		if (responseJSONNode["guild_contribution_list"] != null) {
			JSONArray contri = responseJSONNode["guild_contribution_list"].AsArray;					
			foreach (var item in contri) {
				string nickName = string.Empty;
				int contribution = 0;
                string petId = string.Empty;
				if (item["display_name"] != null) {
					nickName = item["display_name"].Value;
				}
				if (item["contribution"] != null) {
					contribution = item["contribution"].AsInt;
				}
				if (item["leader_pet"] != null && item["leader_pet"]["pet_id"] != null) {
					petId = item["leader_pet"]["pet_id"].Value;
				}
                // Rows are keyed by display name, so a repeated name overwrites the earlier row,
                // and a missing name gives the key string.Empty; contribution is scaled by 100,
                // e.g. 25 becomes 2500.
                members[nickName] = new GuildBoss_RankingData {
                    nickName = nickName,
                    TotalDamage = contribution * 100,
                    PetId = petId
                };
			}
		}
		wait = false;
	},(www, apiError) => {
		wait = false;
	});

	while (wait) {
		yield return null;
	}
}
#endregion

#region WebSocket Responder
public void OnPlayerJoin(JSONNode jn)
{
	if (jn != null) {
		raidUi.memberCount.text = CoopBossSocket.Instance.joiners.Count.ToString();
	}
}

public void OnPlayerQuit(JSONNode jn)
{
	if (jn != null && jn["player_count"] != null) {
		raidUi.memberCount.text = jn["player_count"].AsInt.ToString();
	}
}

/// <summary>
/// 玩家总伤害累计
/// </summary>
public void JoinerDamage(string key, long add, string pet = "")
{
    if (!string.IsNullOrEmpty(key)) {
        if (!joiners.ContainsKey(key)) {
            if (members.ContainsKey(key)) {
                joiners[key] = members[key].Clone();
            } else {
                joiners[key] = members[key] = new GuildBoss_RankingData();
            }
        }
        joiners[key].TotalDamage = members[key].TotalDamage + add;
        if (!string.IsNullOrEmpty(pet)) {
            joiners[key].PetId = pet;
        }
    }
}


private void OnBattleUpdate(JSONNode jn) {
    // The player's own updates are dropped; others are queued only if they carry both nickname and
    // wave_id.
    if (jn["user_id"] != null && jn["user_id"].Value == me.UserID) {
        // skip my update
        return;
    } else

    if (jn["nickname"] != null && jn["wave_id"] != null) {
        battleUpdates.Add(jn);
    }
}

public IEnumerator OnBattleUpdate() {
    var t = new WaitForEndOfFrame();
    yield return t;
    var copyUpdates = new List<JSONNode>(battleUpdates);
    battleUpdates.Clear();
    copyUpdates.Clear();
    copyUpdates = null;
}
#endregion

public override bool ShouldDisableBoardTouch()
{
    // Non-short-circuit OR: every check is evaluated, and touch is blocked while the boost panel
    // is active or its coroutine is still running.
    return base.ShouldDisableBoardTouch()
        | raidUi.uiBoost.gameObject.activeInHierarchy
        | raidUi.uiBoost.co != null;
}
public override bool IsOverRoundLimit() {
    // A limit of 0 means no limit; with a limit of 20, round 21 is the first one over it.
    return roundLimit > 0 && roundTotal > roundLimit;
}
}

public class GuildBoss_RankingData
{
    public string nickName = string.Empty;
    public long TotalDamage = 0;
    public string PetId = string.Empty;

    public GuildBoss_RankingData Clone() {
        return new GuildBoss_RankingData {
            nickName = nickName,
            PetId = PetId,
            TotalDamage = TotalDamage
        };
    }
}

public class GuildBoss_RankingCompare : IComparer<GuildBoss_RankingData>
{
    /// <summary>
    /// Orders by TotalDamage descending, so the highest damage sorts first.
    /// </summary>
    public int Compare(GuildBoss_RankingData x, GuildBoss_RankingData y)
    {
        return y.TotalDamage.CompareTo(x.TotalDamage);
    }
}
