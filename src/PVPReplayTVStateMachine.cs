/*
 * Plays replays in a loop with a small state machine. A lazily created singleton links an init
 * state to a start-battle state, which leads to a clean-up state that leads back to start-battle.
 * Its update is ticked from the main-thread executor: it moves to the next state once the current
 * one reports Finish and otherwise calls OnUpdate. Input from the viewer goes to whichever state
 * is current. The start-battle state fetches a replay by id, builds a battle object from the JSON
 * and switches scenes. When the replay ends it marks itself finished after three seconds, and
 * clean-up returns to the replay scene so another id can be entered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using System.Collections;
using GameEngine_Battle;
using UnityEngine.SceneManagement;
using System.Collections.Concurrent;

public class PVPReplayTVStateMachine
{
    public SimpleState currentState;

    private static PVPReplayTVStateMachine _instance;

    public static PVPReplayTVStateMachine instance
    {
        get
        {
            // First access builds and wires the states, enters the init state and subscribes
            // update, so the chain is built once per run.
            if (_instance == null)
            {
                _instance = new PVPReplayTVStateMachine();

                var initState = new ReplayPlayerInitState();
                var startBattleState = new ReplayPlayerStartBattleState();
                var onBattleEndedState = new ReplayPlayerCleanUpState();
                initState.SetNextState(startBattleState);
                startBattleState.SetNextState(onBattleEndedState);
                // Clean-up points back to start-battle, which makes the replay loop endless
                // instead of ending in NothingState.
                onBattleEndedState.SetNextState(startBattleState);
                _instance.start(initState);

                MainThreadExecutor.instance.SubscribeUpdate(_instance.update);
            }
            return _instance;
        }
    }

    public void start(SimpleState startWithState)
    {
        currentState = startWithState;
        currentState.OnEnter();
    }

    public void update()
    {
        if (currentState != null)
        {
            // A finished state is swapped on this tick, and the new state gets its first OnUpdate
            // on the next tick.
            if (currentState.Status() == SimpleStateStatus.Finish)
            {
                currentState = currentState.ToNextState();
            }
            else
            {
                currentState.OnUpdate();
            }
        }
    }

    public void handleInput(System.Object input)
    {
        if (currentState != null)
        {
            currentState.HandleInput(input);
        }
    }
}

public abstract class SimpleState
{
    protected SimpleStateStatus status;
    private SimpleState nextState;
    public SimpleStateStatus Status()
    {
        return status;
    }

    /// <summary>
    /// Calls the exit hook, then enters and returns the linked state; with no link it returns a
    /// NothingState whose OnEnter is not called.
    /// </summary>
    public SimpleState ToNextState()
    {
        OnExist();
        if (nextState != null)
        {
            UnityEngine.Debug.Log("enter next state");
            nextState.OnEnter();
            return nextState;
        }
        return new NothingState();
    }

    public void SetNextState(SimpleState incoming)
    {
        nextState = incoming;
    }

    public SimpleState switchState(SimpleState incoming)
    {
        OnExist();
        incoming.OnEnter();
        return incoming;
    }

    public virtual void OnUpdate()
    {
    }

    /// <summary>
    /// Entering resets status to Init, so a state revisited in the loop starts unfinished again.
    /// </summary>
    public virtual void OnEnter()
    {
        UnityEngine.Debug.Log("Enter State: " + this);
        this.status = SimpleStateStatus.Init;
    }

    public virtual void OnExist()
    {
        UnityEngine.Debug.Log("Exists State: " + this);
    }

    public virtual void HandleInput(System.Object inputObj)
    {
    }

}

public class NothingState : SimpleState
{

}


public class ReplayPlayerInitState : SimpleState
{

}

public class ReplayPlayerStartBattleState : SimpleState
{
    string replayInfo;

    public override void OnEnter()
    {
        base.OnEnter();
        // The replay scene is loaded only when it is not already active, so re-entry after
        // clean-up does not reload it.
        if (SceneManager.GetActiveScene().name != "PVP_ReplayMatch")
        {
            SceneManager.LoadScene("PVP_ReplayMatch");
        }
        this.status = SimpleStateStatus.Init;

    }

    public override void OnExist()
    {
        base.OnExist();
        this.replayInfo = null;
    }

    public override void HandleInput(System.Object inputObj)
    {
        // The input must be a Hashtable; its entries, the replay id and server prefix from the
        // viewer, become the POST parameters.
        var param = (Hashtable)inputObj;
        var curAPIRequest = new APIRequest("pvp/debug_pvp_replay", NetworkHandler.HTTP_METHOD_POST, param);
        APIRequester.Instance.SendAPIRequestWithResponse(curAPIRequest, (response) =>
        {
            // Status becomes Update once the response arrives; later OnReplayFinish sets Finish.
            this.status = SimpleStateStatus.Update;
            setBattleObjectAndLoadScene(response);
        }, this.onReplayResponseFail);
    }

    private void onReplayResponseFail(UnityEngine.WWW www, APIError error)
    {
    }

    public void setBattleObjectAndLoadScene(JSONNode dataOB)
    {
        try
        {
            var replay = dataOB["replay"];
            // A replay with no entries returns early, leaving the state unfinished so another id
            // can be submitted.
            if (replay.Count == 0) { return; }
            var me = dataOB["me"];
            var battleObject = new GameEngine_Battle.BattleObject();
            battleObject.IsPVPBattle = true;
            battleObject.Meta.IsReplay = true;

            battleObject.playerData = new PlayerData(me);
            battleObject.playerData.Level = 100;
            // BattleManager myTeam
            battleObject.Meta.Replay_MyTeam = new PlayerBattleTeam(replay["my_team"]);
            // BattleManager pvpData
            battleObject.Meta.Replay_PVPActionScript = replay["pvp_data"];
            // Bot data is checked after the opponent details, so when both exist the bot name and
            // score are the ones kept.
            if (replay["opponent_user_detail"] != null)
            {
                PlayerData opponentData = new PlayerData(null);
                opponentData.PlayerName = replay["opponent_user_detail"]["display_name"].Value;
                opponentData.Level = 100;
                opponentData.PvPInfo.ELOScore = replay["opponent_user_detail"]["elo_score"].AsDouble;
                battleObject.Meta.OpponentData = opponentData;
            }
            if (replay["pvp_data"]["bot_data"] != null)
            {
                PlayerData botOpponentData = new PlayerData(null);
                botOpponentData.PlayerName = replay["pvp_data"]["bot_data"]["opponent_display_name"].Value;
                botOpponentData.Level = 100;
                botOpponentData.PvPInfo.ELOScore = replay["pvp_data"]["bot_data"]["opponent_elo_score"].AsDouble;
                battleObject.Meta.OpponentData = botOpponentData;
            }
            var battleWaves = new List<BattleWave>();
            foreach (JSONNode battleWave in replay["waves"].AsArray)
            {
                var wave = new BattleWave(battleWave, battleObject.IsPVPBattle);
                // Waves without enemies are left out of the battle.
                if (wave.Enemies.Count > 0)
                {
                    battleWaves.Add(wave);
                }
            }
            var opponentCompanions = new Dictionary<string, Dictionary<string, int>>();
            var myCompanions = new Dictionary<string, Dictionary<string, int>>();
            // Companion lists arrive as JSON text inside a string field and are parsed a second
            // time, then keyed by companion id with their skill levels. A repeated id makes
            // ToDictionary throw, which the catch below logs.
            var otherTeamCompanionData = JSON.Parse(replay["opponent_companions"].Value);
            if (replay["opponent_companions"] != null)
            {
                opponentCompanions = otherTeamCompanionData.JSONDict
                    .Select(v => new UserCompanionRecord(v.Value))
                    .ToDictionary(r => r.id, r => r.skillLevels.Value);
            }
            var teamCompanionData = JSON.Parse(replay["my_companions"].Value);
            if (replay["my_companions"] != null)
            {
                myCompanions = teamCompanionData.JSONDict
                .Select(v => new UserCompanionRecord(v.Value))
                .ToDictionary(r => r.id, r => r.skillLevels.Value);
            }
            battleObject.Meta.PlayerCompanionSkills = myCompanions;
            battleObject.Meta.OpponentCompanionSkills = opponentCompanions;

            if (replay["guild_addition"] != null)
            {
                // Guild additions overwrite values in the shared guild building table, but only
                // for keys the table already has; unknown keys are ignored.
                foreach (var key in replay["guild_addition"].Keys)
                {
                    var guildBuildingInfo = ServerSettingManager.Instance.dict_GuildBuildingsInfo;
                    if (guildBuildingInfo.ContainsKey(key))
                    {
                        guildBuildingInfo[key].Addition.Value = replay["guild_addition"][key].AsFloat;
                    }
                }
            }
            if (replay["max_coin_reward"] != null)
            {
                battleObject.Meta.maxCoinReward = replay["max_coin_reward"].AsInt;
            }
            if (replay["roundLimit"] != null)
            {
                battleObject.Meta.roundLimit = replay["roundLimit"].AsInt;
            }

            battleObject.Meta.pvpKizunaPlayer = null;
            battleObject.Meta.pvpKizunaEnemy = null;
            battleObject.Meta.pvpKizunaPlayer = JSON.Parse(replay["my_team_skill_complement"].Value);
            battleObject.Meta.pvpKizunaEnemy = JSON.Parse(replay["opponent_team_skill_complement"].Value);

            battleObject.Meta.pvpMyBuilding = JSON.Parse(replay["my_team_guild_building"].Value);
            battleObject.Meta.pvpEnemyBuilding = JSON.Parse(replay["opponent_team_guild_building"].Value);
            if (replay["bg"] != null)
            {
                battleObject.Meta.BattleBgId = replay["bg"].Value;
            }
            battleObject.Waves = battleWaves;
            BattleManager.PrepareBattle(battleObject);
            // backup login
            var userid = MainGameController.RunningGame.playerInfo.UserID;
            var usertoken = MainGameController.RunningGame.playerInfo.UserToken;
            var userserver = MainGameController.RunningGame.playerInfo.ServerPrefix;
            // The user id, token and prefix read just above are copied back after player info is
            // replaced with the recorded player's data, so the current login survives the replay.
            MainGameController.RunningGame.playerInfo = new PlayerData(me);
            MainGameController.RunningGame.playerInfo.UserID = userid;
            MainGameController.RunningGame.playerInfo.UserToken = usertoken;
            MainGameController.RunningGame.playerInfo.ServerPrefix = userserver;
            // The finish callback is how this state learns that the replay has ended.
            battleObject.Meta.DryPlay = true;
            battleObject.Meta.DryPlayFinish = this.OnReplayFinish;
            MainGameController.RunningGame.SwitchToLevelAsyncly(GameSceneLevel.Game_PVP);

        }
        catch (Exception e)
        {
            // Any parse or build failure is only logged; the state keeps its status, so the loop
            // does not advance.
            UnityEngine.Debug.LogException(e);
        }
    }

    private void OnReplayFinish()
    {
        UnityEngine.Debug.Log(" replay finish");
        // The state is not a MonoBehaviour, so the delay coroutine runs on the main-thread
        // executor; three seconds after the replay ends, Finish lets update move to clean-up.
        MainThreadExecutor.instance.StartCoroutine(this.EndStateAfter(3));
    }

    IEnumerator EndStateAfter(float seconds)
    {
        yield return new UnityEngine.WaitForSeconds(seconds);
        this.status = SimpleStateStatus.Finish;
    }
}

public class ReplayPlayerCleanUpState : SimpleState
{

    public override void OnEnter()
    {
        base.OnEnter();
        // When the replay scene is not active, it is loaded asynchronously and the state finishes
        // on a scene-loaded event, after which update returns to start-battle.
        if (SceneManager.GetActiveScene().name != "PVP_ReplayMatch")
        {
            MainThreadExecutor.instance.StartCoroutine(this.LoadLevelAsync("PVP_ReplayMatch"));
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += this.OnReplaySceneLoaded;
        }
    }

    private void OnReplaySceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        SceneManager.sceneLoaded -= this.OnReplaySceneLoaded;
        this.status = SimpleStateStatus.Finish;
    }

    IEnumerator LoadLevelAsync(string level)
    {
        yield return UnityEngine.Application.LoadLevelAsync(level);
    }
}
