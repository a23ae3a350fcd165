using System;
using System.Collections.Generic;
using SimpleJSON;

namespace GameEngine_Battle
{
    /// <summary>
    /// One battle (stage) the player can fight, from its server node: its ids, name, number and
    /// stage type, with the node itself read into Meta (limits, waves, rewards, restrictions).
    /// The kind flags (PVP, co-op, guild boss ...) start from the stage type and the code that
    /// prepares a battle may change them.
    /// </summary>
    public class BattleObject
    {
        /// <summary>The stage types of "stage_type"; SType.ToString().ToLower() is a localization key.</summary>
        public enum StageType
        {
            Story,
            Normal,
            Elite,
            Coop,
            GuildCoop,
            Evo,
            Coin,
            Event,
            Daily
        }

        public BattleMeta Meta = new BattleMeta();
        public string BattleId = "";
        public string ChapterId = "";
        public string StageId = "";
        public string BattleName = "";
        /// <summary>The label of the battle in its chapter, e.g. "3" or "hard" (a localization key).</summary>
        public string BattleNumber = "";
        /// <summary>The raw stage type: "story", "normal", "elite", "coop", "guild_coop", "evo", "coin" ...</summary>
        public string ssType = "";
        /// <summary>How many times the player entered it today ("battle_count").</summary>
        public int BattleCount;
        /// <summary>Server wall time when it closes; MaxValue when it never does.</summary>
        public DateTime EndTime = DateTime.MaxValue;
        public JSONNode JsonData;
        /// <summary>Opening times ("timeslot_detail"); null when always open.</summary>
        public PlayerData.Timeslot timeslot;
        public List<TeamateData> BotList = new List<TeamateData>();
        /// <summary>Pet ids the team must hold ("team_limitation").</summary>
        public List<string> TeamRestrictions = new List<string>();

        public bool isStarted;
        public bool IsPVPBattle;
        public bool IsPVPTower;
        public bool IsCoopBattle;
        public bool IsGuildBoss;
        public bool IsExplore;
        public bool IsSubspaceStage;
        public bool IsSubspaceBoss;
        public SubspaceDifficulty subspaceDifficulty;
        /// <summary>A co-op battle played alone.</summary>
        public bool coopSinglePlay;
        public PlayerData playerData;
        /// <summary>The death match this battle is a team battle of (set by its PrepareNextBattle).</summary>
        public DeathMatchGameInfo DeathMatch;

        /// <summary>Where the stage lies on its chapter map, and which chapter group and difficulty it is of.</summary>
        public int mapPoint;
        public int groupId;
        public ChapterDifficulty difficulty;

        public BattleObject()
        {
        }

        /// <summary>A battle known by its id only (the guide battles load their waves themselves).</summary>
        public BattleObject(string battleId)
        {
            BattleId = battleId ?? "";
        }

        public BattleObject(JSONNode node)
        {
            JsonData = node;
            if (node == null || node is JSONData)
            {
                if (node != null) BattleId = node.Value;
                return;
            }
            Meta = new BattleMeta(node);
            BattleId = node["battle_id"].Value;
            ChapterId = node["chapter_id"].Value;
            StageId = node["stage_id"].Value;
            BattleName = node["name"] != null ? node["name"].Value : node["battle_name"].Value;
            BattleNumber = node["battle_number"].Value;
            ssType = node["stage_type"] != null ? node["stage_type"].Value : node["type"].Value;
            BattleCount = node["battle_count"].AsInt;
            if (node["battle_coop_id"] != null)
                Meta.BattleCoopId = node["battle_coop_id"].Value;
            EndTime = ReadTime(node["end_time"]);
            foreach (JSONNode bot in node["bot_list"].Childs)
                BotList.Add(new TeamateData(bot));
            foreach (JSONNode petId in node["team_limitation"].Childs)
                if (!string.IsNullOrEmpty(petId.Value)) TeamRestrictions.Add(petId.Value);

            IsCoopBattle = ssType.StartsWith("coop") || ssType == "guild_coop";
            IsGuildBoss = ssType == "guild_boss";
            IsPVPTower = ssType == "pvp_tower";
            IsExplore = ssType == "explore";

            // A timed battle is listed only while its timeslot runs (StageSelectionLayer asks the
            // player's battleTimeslots), so the battle hands its timeslot to the running player.
            if (node["timeslot_detail"] != null)
            {
                timeslot = new PlayerData.Timeslot(BattleId, node["timeslot_detail"]);
                MainGameController game = MainGameController.RunningGame;
                if (game != null && game.playerInfo != null)
                    game.playerInfo.battleTimeslots[BattleId] = timeslot;
            }
        }

        /// <summary>Unix seconds (to server wall time) or "yyyy-MM-dd HH:mm:ss"; MaxValue when absent.</summary>
        static DateTime ReadTime(JSONNode node)
        {
            if (node == null || string.IsNullOrEmpty(node.Value) || node.Value == "null")
                return DateTime.MaxValue;
            long unix;
            if (long.TryParse(node.Value, out unix))
                return unix <= 0 ? DateTime.MaxValue : Utility.date1970.AddSeconds(unix).AddHours(GameTime.Instance.serverTimezone);
            DateTime t;
            return DateTime.TryParse(node.Value, out t) ? t : DateTime.MaxValue;
        }

        /// <summary>The waves of the battle (those of Meta).</summary>
        public List<BattleWave> Waves
        {
            get { return Meta.Waves; }
            set { Meta.Waves = value ?? new List<BattleWave>(); }
        }

        public int WaveCount
        {
            get
            {
                if (JsonData != null && JsonData["wave_count"] != null) return JsonData["wave_count"].AsInt;
                return Meta.Waves.Count;
            }
        }

        public StageType SType
        {
            get
            {
                StageType t;
                return Enum.TryParse(ssType.Replace("_", ""), true, out t) ? t : StageType.Story;
            }
        }

        /// <summary>Any battle that is not PVP, PVP tower, co-op, guild boss or explore.</summary>
        public bool IsNormalBattle
        {
            get { return !IsPVPBattle && !IsPVPTower && !IsCoopBattle && !IsGuildBoss && !IsExplore; }
        }

        public List<PetRestriction> getPetRestrictions()
        {
            return Meta.PetRestrictions;
        }

        public List<string> getTeamRestriction()
        {
            return TeamRestrictions;
        }
    }
}
