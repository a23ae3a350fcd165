/*
 * Turns one stage's server JSON into a BattleMeta that battle code reads for limits, cost, waves,
 * missions, rewards, unlock and sweep rules, pet restrictions and enemy elements. Only the JSON
 * constructor fills it from data; the parameterless one leaves the field defaults for callers to
 * set. Wave rewards and item stage rewards are merged into one pool keyed by asset id. Enemy
 * attack growth is stored as round ranges sorted by start round. GetEnemyExtrAattackPercentDisplay
 * sums those ranges against the current round of the CoreGameSystem passed in, and
 * GetEnemyExtrAattackPercent returns the same total as a fraction.
 */
using System.Collections.Generic;
using System.ComponentModel;
using SimpleJSON;
using UnityEngine;


namespace GameEngine_Battle {
    public class BattleMeta {
        /// <summary>
        /// Stays -1 when the JSON has no time_limit, because the constructor only overwrites it
        /// when the key is present.
        /// </summary>
        public int TimeLimit = -1;
        public int ApCost;
        public bool AllowRespawn;
        public int roundLimit;
        public int roundLimitBoss;
        public int Difficulty = 1;
        public string BattleLogId = "";
        public string BattleBgId = "";
        public string BattleCoopId = "";
        public string iconPath = "";
        public string userId = "";
        public string preBattleId = "";
        public bool IsReplay;
        public PlayerBattleTeam Replay_MyTeam;
        public PlayerBattleTeam MyPVPTeam;
        public bool DryPlay;
        public System.Action DryPlayFinish;
        public System.Action DryPlayStart;
        public List<BattleWave> Waves = new List<BattleWave>();
        /// <summary>
        /// Keyed by asset id, with one entry per asset. Wave rewards for an asset are summed here,
        /// then item stage rewards replace any entry with the same id.
        /// </summary>
        public Dictionary<string, RewardData> RewardsPool = new Dictionary<string, RewardData>();
        public List<BattleMission> Missions = new List<BattleMission>();
        public int[] PlayerExtraPassives;
        public int[] EnermyExtraPassives;
        public JSONNode Replay_PVPActionScript;
        public PlayerData OpponentData;
        public PlayerData OpponentReplay;
        public Dictionary<string, Dictionary<string, int>> OpponentCompanionSkills;
        public Dictionary<string, Dictionary<string, int>> PlayerCompanionSkills;
        public CoinReward coinReward;
        public ExpReward ExpReard;
        public JSONObject battleEndResult;
        public List<PetRestriction> PetRestrictions = new List<PetRestriction>();
        public bool NeedUnlock;
        public int UnlockAmount;
        public ClockTowerKeyType KeyType;
        public string KeyID;
        public int KeyAmount;
        public int UnlockLevel;
        public int CompleteLimit;
        public int DailyEntering;
        public bool CanSweep;
        public JSONNode pvpKizunaPlayer;
        public JSONNode pvpKizunaEnemy;
        public JSONNode pvpMyBuilding;
        public JSONNode pvpEnemyBuilding;
        public string pvpSeed;
        /// <summary>
        /// Filled from enemy_attack_increase_interval in ascending startRound order. Each entry's
        /// endRound is the next entry's startRound.
        /// </summary>
        public List<ExtraAttackData> enemyExtraAttackDataList = new List<ExtraAttackData>();
        /// <summary>
        /// Holds exactly four flags when the JSON supplies four elements, and stays empty
        /// otherwise.
        /// </summary>
        public List<bool> enemyElementList = new List<bool>();
        public int maxCoinReward;
        public bool allowAuto;
        public int version;
        public WinMode winMode;
        public CoinRewardType coinType;
        public string eventType;
        public List<EventRecord> eventRecord;

        public BattleMeta() {
        }

        public BattleMeta(JSONNode node) {
            if (node["time_limit"] != null) {
                this.TimeLimit = node["time_limit"].AsInt;
            }

            if (node["ap_require"] != null) {
                this.ApCost = node["ap_require"].AsInt;
            }

            this.AllowRespawn = node["can_reborn"].AsBool;
            this.BattleBgId = node["bg"].Value;
            this.ExpReard = new ExpReward(node["reward_exp"].AsInt);
            this.Difficulty = node["difficulty"].AsInt;
            this.iconPath = node["icon_file_path"].Value;
            // Each wave is built with false as its second argument. Its rewards are folded into
            // RewardsPool as soon as the wave is added, so the pool follows wave order.
            foreach (JSONNode wave in node["waves"].AsArray) {
                BattleWave wave0 = new BattleWave(wave, false);
                this.Waves.Add((wave0));
                foreach (RewardData reward in wave0.Rewards) {
                    if (!string.IsNullOrEmpty(reward.AssetId)) {
                        // The first reward seen for an asset becomes the pool entry, and later
                        // ones add their Value into that same object. For example, 100 gold in
                        // wave one and 50 in wave two leave one entry of 150. Rewards with no
                        // asset id are left out.
                        if (RewardsPool.ContainsKey(reward.AssetId))
                            RewardsPool[reward.AssetId].Value += reward.Value;
                        else
                            RewardsPool[reward.AssetId] = reward;
                    }
                }
            }

            if (node["battle_mission"] != null) {
                foreach (JSONNode missionJsonData in node["battle_mission"].AsArray) {
                    this.Missions.Add(new BattleMission(missionJsonData));
                }
            }

            if (node["battle_log_id"] != null)
                this.BattleLogId = node["battle_log_id"].Value;

            this.coinReward = new CoinReward();
            // The coin range is read only when reward_coin has at least two items; otherwise min
            // and max keep CoinReward's own defaults.
            if (node["reward_coin"] != null && node["reward_coin"].Count >= 2) {
                this.coinReward.min = node["reward_coin"][0].AsInt;
                this.coinReward.max = node["reward_coin"][1].AsInt;
            }

            if (node["max_coin_reward"] != null) {
                // max_coin_reward can only raise the maximum. With reward_coin [10, 20], a value
                // of 50 gives max 50, while 5 leaves it at 20.
                this.coinReward.max = Mathf.Max(node["max_coin_reward"].AsInt, this.coinReward.max);
            }

            if (node["round_limit"] != null) {
                this.roundLimit = node["round_limit"].AsInt;
            }
            else {
                this.roundLimit = 0;
            }

            if (node["mode_type"] != null) {
                this.winMode = (WinMode) node["mode_type"].AsInt;
            }
            if (node["coin_type"] != null) {
                this.coinType = (CoinRewardType) node["coin_type"].AsInt;
            }

            if (node["event_type"] != null) {
                this.eventType = node["event_type"].Value;
            }

            if (node["guild_boss_round_limit"] != null) {
                this.roundLimitBoss = node["guild_boss_round_limit"].AsInt;
            }
            else {
                this.roundLimitBoss = 0;
            }


            // Runs after all waves, so these entries take the place of any summed wave total for
            // the same asset id.
            if (node["item_stage_reward"] != null && node["item_stage_reward"].Count > 0) {
                foreach (JSONNode itemReward in node["item_stage_reward"].AsArray) {
                    try {
                        RewardData reward = new RewardData(itemReward);
                        // Plain assignment replaces the entry rather than adding to it. An item
                        // whose RewardData construction throws is dropped, and the loop goes on.
                        RewardsPool[reward.AssetId] = reward;
                    }
                    catch {
                        //just skip
                    }
                }
            }

            if (node["enemy_attack_increase_interval"] != null) {
                enemyExtraAttackDataList = new List<ExtraAttackData>();
                // Each key is a start round written as a string, so it must parse as an int.
                foreach (KeyValuePair<string, JSONNode> pair in node["enemy_attack_increase_interval"].JSONDict) {
                    enemyExtraAttackDataList.Add(new ExtraAttackData()
                    {
                        attackPercent = pair.Value["percent"].AsInt,
                        startRound = int.Parse(pair.Key),
                        roundPerAdd = pair.Value["interval"].AsInt
                    });
                }

                // Sorting first makes the endRound chain below follow round order, whatever order
                // the JSON keys came in. For example, keys "10", "1" and "5" give ranges 1 to 5, 5
                // to 10, and one starting at 10.
                enemyExtraAttackDataList.Sort((x, y) => x.startRound.CompareTo(y.startRound));
                // Every entry but the last ends where the next one begins; the last keeps whatever
                // endRound ExtraAttackData gives it.
                for (var i = 0; i < enemyExtraAttackDataList.Count; i++) {
                    if (i + 1 < enemyExtraAttackDataList.Count) {
                        enemyExtraAttackDataList[i].endRound = enemyExtraAttackDataList[i + 1].startRound;
                    }
                }
            }

            if (node["pet_limitation"] != null) {
                this.PetRestrictions = PetRestrictionHelper.toPetRestrictions(node["pet_limitation"]);
            }

            // These integer flags read as true for any non-zero value.
            this.NeedUnlock = node["need_unlock"].AsInt != 0;
            this.UnlockAmount = node["unlock_amount"].AsInt;
            this.CompleteLimit = node["battle_completion_limit"].AsInt;
            this.KeyAmount = node["key_amount"].AsInt;
            this.KeyID = node["key_type"].Value;
            // KeyType is derived from the raw key_type string, so KeyID and KeyType always come
            // from the same value.
            this.KeyType = Converter.ClockTowerKeyIDToKeyType(KeyID);
            this.CanSweep = node["allow_sweep"].AsInt != 0;
            this.version = node["battle_completion_limit_reset_version"].AsInt;
            if (node["rank_unlock"] != null) {
                this.UnlockLevel = node["rank_unlock"].AsInt;
            }

            this.DailyEntering = node["daily_entering"].AsInt;
            if (node["allow_auto"] != null) {
                // A missing allow_auto means auto-play is allowed. When the key is present, only
                // the exact string "1" enables it, so "true" or "2" turn it off.
                this.allowAuto = node["allow_auto"].Value.Equals("1");
            }
            else {
                this.allowAuto = true;
            }

            // Any count other than four skips the whole list. Each item maps zero to false and
            // anything else to true.
            if (node["elements"] != null && node["elements"].Count == 4) {
                for (int i = 0; i < node["elements"].Count; i++) {
                    if (node["elements"][i].AsInt == 0) {
                        enemyElementList.Add(false);
                    }
                    else {
                        enemyElementList.Add(true);
                    }
                }
            }

            if (node["pre_battle_id"] != null) {
                this.preBattleId = node["pre_battle_id"].Value;
            }
        }

        public class EventRecord {
            public int EventId;
            public int IntimacyTier;
        }

        /// <summary>
        /// Lists each property that TypeDescriptor reports for this instance as "name=value; "
        /// inside braces, after the text from base.ToString().
        /// </summary>
        public override string ToString() {
            string subString = base.ToString();
            subString += "{";
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(this)) {
                string name = descriptor.Name;
                object value = descriptor.GetValue(this);
                subString += name + "=" + value.ToString() + "; ";
            }

            subString += "}";
            return subString;
        }

        /// <summary>
        /// For each range that has started, adds the number of whole intervals passed times that
        /// range's percent, capping the round at the range's endRound. roundPerAdd is a divisor, so
        /// it must be non-zero.
        /// </summary>
        public int GetEnemyExtrAattackPercentDisplay(CoreGameSystem core) {
            int totalPercent = 0;
            int currentRound = (int) core.Mode.round;
            foreach (var data in enemyExtraAttackDataList) {
                if (data.startRound <= currentRound) {
                    // Integer division drops partial intervals. With start 3, interval 2, percent
                    // 10, the next range at 9 and current round 8, (8 - 3) / 2 = 2, giving 20. At
                    // round 12 the count stops at 9, giving 30.
                    totalPercent +=
                        (Mathf.Min(currentRound, data.endRound) - data.startRound) / data.roundPerAdd *
                        data.attackPercent;
                }
            }

            return totalPercent;
        }

        /// <summary>
        /// Returns the same total as the display value scaled to a fraction, so 20 percent becomes
        /// 0.2.
        /// </summary>
        public float GetEnemyExtrAattackPercent(CoreGameSystem core) {
            return GetEnemyExtrAattackPercentDisplay(core) / 100f;
        }
    }
}
