using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameEngine_Battle;
using GameEngine_Pet;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The player's PvP tower run. One shared instance, created on first use; Reset (at logout)
/// replaces it, dropping the run's state.
/// The run (pvp_tower/get_pvp_tower_detail, init_pvp_tower, reset_pvp_tower answers, under
/// "pvp_tower" or at the top level): "difficulty", "current_level" (index of the room to fight),
/// "reset_count", "max_action_point", "battles" (one per room, bottom first), "pet_pool" (serial
/// ids), "team" ({"pets": [serial ids], "gods": [god ids]}), "pet_action_points" and
/// "god_action_points" (id to points left). A pet or god joins a tower battle only while it has
/// at least ServerSettingManager.pvpTowerPetActionCost points.
/// </summary>
public class PVPTowerManager
{
    static PVPTowerManager _instance;

    public static PVPTowerManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PVPTowerManager();
            }
            return _instance;
        }
    }

    public static void Reset()
    {
        _instance = new PVPTowerManager();
    }

    /// <summary>
    /// One room of the tower: its opponent ("name", "rank"), the opponent's team ("pets" and
    /// "gods" as full records) and the room's rewards ("rewards").
    /// </summary>
    public class TowerBattle
    {
        public int level;
        public string battleId = "";
        public string opponentName = "";
        public int opponentRank;
        public PlayerBattleTeam team;
        public List<RewardData> rewards = new List<RewardData>();

        public TowerBattle(JSONNode node, int level)
        {
            this.level = level;
            if (node["battle_id"] != null) battleId = node["battle_id"].Value;
            if (node["name"] != null) opponentName = node["name"].Value;
            if (node["rank"] != null) opponentRank = node["rank"].AsInt;
            team = new PlayerBattleTeam(node["pets"], node["gods"]);
            if (node["rewards"] != null)
            {
                foreach (JSONNode r in node["rewards"].Childs)
                {
                    rewards.Add(new RewardData(r));
                }
            }
        }
    }

    public PVPTowerDifficulty difficulty = PVPTowerDifficulty.Normal;
    public int currentLevel;
    public int resetCount;
    public int petMaxActionPoint;
    public List<TowerBattle> battleList = new List<TowerBattle>();
    public Dictionary<string, PetSerializedData_v2> playerPetPool = new Dictionary<string, PetSerializedData_v2>();
    public PlayerBattleTeam playerTeam = new PlayerBattleTeam();

    readonly Dictionary<string, int> petActionPoints = new Dictionary<string, int>();
    readonly Dictionary<string, int> godActionPoints = new Dictionary<string, int>();

    /// <summary>A pet with no record yet has all its points.</summary>
    public int GetTargetPetActionPoint(string serialId)
    {
        int ap;
        return serialId != null && petActionPoints.TryGetValue(serialId, out ap) ? ap : petMaxActionPoint;
    }

    public int GetTargetGodActionPoint(string godId)
    {
        int ap;
        return godId != null && godActionPoints.TryGetValue(godId, out ap) ? ap : petMaxActionPoint;
    }

    public bool PetCanJoinTeam(string serialId)
    {
        return GetTargetPetActionPoint(serialId) >= ServerSettingManager.Instance.pvpTowerPetActionCost;
    }

    public bool GodCanJoinTeam(string godId)
    {
        return GetTargetGodActionPoint(godId) >= ServerSettingManager.Instance.pvpTowerPetActionCost;
    }

    /// <summary>Reads a run answer; keys it lacks keep their values.</summary>
    public void ImportTowerData(JSONNode node)
    {
        if (node == null)
        {
            return;
        }
        PlayerData player = MainGameController.RunningGame != null ? MainGameController.RunningGame.playerInfo : null;
        if (node["user"] != null && player != null)
        {
            player.UpdateData(node["user"]);
        }
        if (node["pvp_tower"] != null)
        {
            node = node["pvp_tower"];
        }
        if (node["difficulty"] != null) difficulty = (PVPTowerDifficulty)node["difficulty"].AsInt;
        if (node["current_level"] != null) currentLevel = node["current_level"].AsInt;
        if (node["reset_count"] != null) resetCount = node["reset_count"].AsInt;
        if (node["max_action_point"] != null) petMaxActionPoint = node["max_action_point"].AsInt;
        if (node["battles"] != null)
        {
            battleList.Clear();
            int i = 0;
            foreach (JSONNode b in node["battles"].Childs)
            {
                battleList.Add(new TowerBattle(b, i++));
            }
        }
        if (node["pet_pool"] != null && player != null)
        {
            playerPetPool.Clear();
            foreach (JSONNode id in node["pet_pool"].Childs)
            {
                PetSerializedData_v2 pet;
                if (player.PetList.TryGetValue(id.Value, out pet)) playerPetPool[id.Value] = pet;
            }
        }
        if (node["team"] != null && player != null)
        {
            playerTeam = new PlayerBattleTeam(node["team"]["pets"], node["team"]["gods"], player.PetList, player.GodPetList);
        }
        ReadPoints(node["pet_action_points"], petActionPoints);
        ReadPoints(node["god_action_points"], godActionPoints);
    }

    static void ReadPoints(JSONNode node, Dictionary<string, int> into)
    {
        if (node == null)
        {
            return;
        }
        into.Clear();
        foreach (string key in node.Keys)
        {
            into[key] = node[key].AsInt;
        }
    }

    /// <summary>
    /// Starts (or resumes) a run of the current difficulty with the pet pool, then calls onDone
    /// once the run is read. A failed request calls nothing; the requester shows its error.
    /// </summary>
    public void InitTowerAPICall(Action onDone)
    {
        Hashtable param = new Hashtable();
        param.Add("difficulty", (int)difficulty);
        param.Add("pet_serial_ids", new List<string>(playerPetPool.Keys));
        APIRequest request = new APIRequest(APIPath.PVPTower_InitTower, NetworkHandler.HTTP_METHOD_POST, param);
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequester.Instance.SendAPIRequestWithResponse(request, delegate (JSONNode response)
        {
            Utility.hideHalfLoadingIndicator();
            ImportTowerData(response);
            if (onDone != null) onDone();
        }, delegate (WWW www, APIError error)
        {
            Utility.hideHalfLoadingIndicator();
        });
    }

    /// <summary>
    /// Pays cost gems to start the tower again from the first room; the answer carries the new
    /// run (and the player's gems), and the tower page is rebuilt from it.
    /// </summary>
    public void ResetTowerBattle(int cost)
    {
        PlayerData player = MainGameController.RunningGame.playerInfo;
        if (cost > player.GemsAmount)
        {
            Utility.ShowGemShopDialog(true);
            return;
        }
        Hashtable param = new Hashtable();
        param.Add("difficulty", (int)difficulty);
        APIRequest request = new APIRequest(APIPath.PVPTower_ResetBattle, NetworkHandler.HTTP_METHOD_POST, param);
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequester.Instance.SendAPIRequestWithResponse(request, delegate (JSONNode response)
        {
            Utility.hideHalfLoadingIndicator();
            if (response["user"] == null)
            {
                player.GemsAmount -= cost;
            }
            ImportTowerData(response);
            if (response["reset_count"] == null && (response["pvp_tower"] == null || response["pvp_tower"]["reset_count"] == null))
            {
                resetCount++;
            }
            if (NavBar.Instance != null) NavBar.Instance.navTopBar.Refresh();
            PVPTowerPage page = UnityEngine.Object.FindObjectOfType<PVPTowerPage>();
            PVPTowerMemberSelectionPage selection = UnityEngine.Object.FindObjectOfType<PVPTowerMemberSelectionPage>();
            PagesManager pages = MainGameController.RunningGame.pageManager;
            if (page != null && selection != null && selection.pvpTower != null && pages != null)
            {
                pages.StartCoroutine(ReopenTowerPage(pages, page, selection.pvpTower));
            }
        }, delegate (WWW www, APIError error)
        {
            Utility.hideHalfLoadingIndicator();
        });
    }

    /// <summary>
    /// Pops the shown tower page and, once it is gone, shows a new one built from prefab for the
    /// new run, keeping the old page's back handler.
    /// </summary>
    IEnumerator ReopenTowerPage(PagesManager pages, PVPTowerPage old, PVPTowerPage prefab)
    {
        Action back = old.backButtonHandler;
        old.backButtonHandler = null;
        pages.PopCurrentLayer();
        for (int frame = 0; frame < 300 && old != null && old.gameObject.activeInHierarchy; frame++)
        {
            yield return null;
        }
        PVPTowerPage fresh = UnityEngine.Object.Instantiate(prefab);
        pages.PushNewNavPageLayer(fresh);
        fresh.testShow(battleList.Count);
        fresh.backButtonHandler = back;
    }

    /// <summary>
    /// Draws one of the remaining reward cards of the cleared room for cost gems (drawIndex is
    /// the number of the draw, from 1). onDrawn gets the prize. If the server's count of draws
    /// differs from ours ("draw_count" with "remain_rewards"), onOutOfSync gets its count and
    /// cards instead; onFail runs on an error.
    /// </summary>
    public void DrawCardReward(int cost, int drawIndex, Action<RewardData> onDrawn, Action onFail, Action<int, List<RewardData>> onOutOfSync)
    {
        APIRequest request = new APIRequest(APIPath.PVPTower_CardDraw + drawIndex, NetworkHandler.HTTP_METHOD_POST, new Hashtable());
        APIRequester.Instance.SendAPIRequestWithResponse(request, delegate (JSONNode response)
        {
            PlayerData player = MainGameController.RunningGame.playerInfo;
            if (response["user"] != null)
            {
                player.UpdateData(response["user"]);
            }
            if (response["draw_count"] != null && response["draw_count"].AsInt != drawIndex && response["reward"] == null)
            {
                List<RewardData> remain = new List<RewardData>();
                if (response["remain_rewards"] != null)
                {
                    foreach (JSONNode r in response["remain_rewards"].Childs) remain.Add(new RewardData(r));
                }
                if (onOutOfSync != null) onOutOfSync(response["draw_count"].AsInt, remain);
                return;
            }
            RewardData reward = new RewardData(response["reward"]);
            if (response["user"] == null)
            {
                player.GemsAmount -= cost;
            }
            if (onDrawn != null) onDrawn(reward);
        }, delegate (WWW www, APIError error)
        {
            if (onFail != null) onFail();
        });
    }

    /// <summary>
    /// Fights a room: the team's pets and god that have action points left (at most a team's
    /// size) go in against the room's team (pvp_tower/battle_start/ and the room's battle id). The
    /// answer (the run's new points, "battle_log_id", "seed", "round_limit") sets up the battle,
    /// which plays in the PvP scene as a tower battle. A team of fewer pets than the settings'
    /// least (pvpTowerBattleTeamPetMinCount) is refused with a notice.
    /// </summary>
    public void StartTowerBattle(TowerBattle room)
    {
        PlayerBattleTeam team = new PlayerBattleTeam();
        team.PetList.AddRange(playerTeam.PetList.Where(p => p != null && PetCanJoinTeam(p.SerialId)).Take(TeamArrangementPage.TeamPetSize));
        team.GodList.AddRange(playerTeam.GodList.Where(g => g != null && GodCanJoinTeam(g.pet_id)).Take(1));
        int least = ServerSettingManager.Instance.pvpTowerBattleTeamPetMinCount;
        if (team.PetList.Count < least)
        {
            PopupAlert.ShowAlertMessage(Localization.Format("popup_pvp_tower_team_not_enough", least.ToString()));
            return;
        }
        Hashtable param = new Hashtable();
        param.Add("pet_serial_ids", team.PetList.Select(p => p.SerialId).ToList());
        param.Add("god_ids", team.GodList.Select(g => g.pet_id).ToList());
        APIRequest request = new APIRequest(APIPath.PVPTower_BattleStart + room.battleId, NetworkHandler.HTTP_METHOD_POST, param);
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequester.Instance.SendAPIRequestWithResponse(request, delegate (JSONNode response)
        {
            Utility.hideHalfLoadingIndicator();
            ImportTowerData(response);
            BattleObject battle = new BattleObject { IsPVPTower = true, BattleId = room.battleId };
            battle.playerData = MainGameController.RunningGame.playerInfo;
            battle.Meta.MyPVPTeam = team;
            battle.Meta.Waves = new List<BattleWave> { new BattleWave { Enemies = room.team.PetList, GodPets = room.team.GodList } };
            battle.Meta.BattleLogId = response["battle_log_id"].Value;
            battle.Meta.pvpSeed = response["seed"].Value;
            battle.Meta.roundLimit = response["round_limit"].AsInt;
            battle.Meta.OpponentData = new PlayerData(null) { PlayerName = room.opponentName, Level = room.opponentRank };
            BattleManager.PrepareBattle(battle, null);
            SceneLoading.Show();
            MainGameController.RunningGame.SwitchToLevelAsyncly(GameSceneLevel.Game_PVP);
        }, delegate (WWW www, APIError error)
        {
            Utility.hideHalfLoadingIndicator();
        });
    }

    public void ShowGamePlay()
    {
        Utility.ShowScrollAlertMessageBox(Localization.Get("ruleDescription"), Localization.Get("PVPTower_GamePlay"), "");
    }

    /// <summary>
    /// Opens the tower team editor on the pool: the team holds the pool's pets, and confirming
    /// it (TeamArrangementPage in PVP_Tower mode) makes them the new pool.
    /// </summary>
    public void SwtichToSelectPetPoolPage()
    {
        TeamArrangementPage.PushPage(TeamArrangementPage.TeamPageMode.PVP_Tower, false);
    }

    /// <summary>The tower team editor's confirm: the pets become the pool, the gods the team's gods.</summary>
    public void SetPetPool(PlayerBattleTeam team)
    {
        playerPetPool.Clear();
        foreach (PetSerializedData_v2 pet in team.PetList)
        {
            if (pet != null) playerPetPool[pet.SerialId] = pet;
        }
        playerTeam = new PlayerBattleTeam();
        playerTeam.PetList.AddRange(team.PetList);
        playerTeam.GodList.AddRange(team.GodList);
    }
}
