/*
 * Tracks a cooperative boss battle over a shared Socket.IO connection. Start subscribes handlers
 * to server events, and the JoinBattle or JoinGuildRaid coroutines send a join request, then wait
 * until the matching response handler clears isJoining. Those handlers fill waves, boosts and
 * joiners from the server payload and report the players through onPlayerJoin. Later events (new
 * players, status, player counts, skill triggers, damage broadcasts, departures) are parsed and
 * passed to the public callbacks, some of which are cleared after one use. Coroutines and handlers
 * share state through the static Instance property.
 */
using GameDataEditor;
using GameEngine_Battle;
using SimpleJSON;
using SocketIO;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CoopBossSocket : MonoBehaviour
{
	/// <summary>
	/// One participant in the battle, stored in joiners under its name. pet holds the pet id string
	/// from the server and keeps its default until a value is assigned.
	/// </summary>
	public class Joiner
	{
		public string name = string.Empty;

		public string pet = "1006";
	}

	public class RaidBoost
	{
		public string user = string.Empty;

		public string id = "1";

		public long endTime;

		public int difficulty;

		/// <summary>
		/// Builds a boost from one server entry. If buff_end_time is missing or not a whole number,
		/// the end time falls back to the server countdown clock plus 60, so a clock of 1000 gives
		/// 1060. The other fields are read without checks, and callers wrap this call in a try.
		/// </summary>
		public static RaidBoost FromJson(JSONNode node)
		{
			long result = 0L;
			if (!long.TryParse(node["buff_end_time"], out result))
			{
				result = GameTime.Instance.ServerUnixForCountDown + 60;
			}
			return new RaidBoost
			{
				user = node["user_id"].Value,
				id = node["buff_id"].Value,
				difficulty = node["difficulty"].AsInt,
				endTime = result
			};
		}
	}

	public List<BattleWave> waves = new List<BattleWave>();

	public bool isJoining;

	public bool isJoined;

	public JSONNode joinNode;

	public Dictionary<string, Joiner> joiners = new Dictionary<string, Joiner>();

	public List<RaidBoost> boosts = new List<RaidBoost>();

	/// <summary>
	/// While this is true and the battle is joined, damage broadcasts are stored in
	/// bossDamageCache. The join coroutines set it to true, and nothing here clears it.
	/// </summary>
	public bool cacheBeforeEntry = true;

	public List<JSONObject> bossDamageCache = new List<JSONObject>();

	public Action<JSONNode> onPlayerJoin;

	public Action<JSONNode> onPlayerQuit;

	public Action<JSONNode> onBattleUpdate;

	public Action<JSONNode> onPlayerCount;

	public Action<JSONNode> onSkillActive;

	public Action<JSONNode> onSkillActiveUpdate;

	public Action<RaidBoost> onBoost;

	/// <summary>
	/// Holds the Time.time of the last player-count answer. AskHowManyInRoom sends nothing within
	/// 10 seconds of it.
	/// </summary>
	public float lastAskHowManyInRoom;

	/// <summary>
	/// Returns the running game's raidSocket, so the static members act on whichever component the
	/// running game holds.
	/// </summary>
	public static CoopBossSocket Instance
	{
		get
		{
			return MainGameController.RunningGame.raidSocket;
		}
	}

	private void Start()
	{
		SocketIOComponent socket = GlobalSocket.Socket;
		socket.On("battle_status", OnBattleStatusUpdate, true);
		socket.On("join_battle_response", OnJoinBattleResponse, true);
		socket.On("guild_boss_join_battle_response", OnJoinGuildRaidResponse, true);
		socket.On("user_join_battle", OnNewPlayerJoined, true);
		socket.On("guildCrusadePlayerCount_response", OnAskPlayerCount, true);
		socket.On("guild_boss_buff_trigger_response", OnSkillActive, true);
		socket.On("on_broadcast_damage_response", OnBossDamageBroadcast, true);
		socket.On("boss_battle_leave_response", OnPlayerQuited, true);
	}

	/// <summary>
	/// The order matters: it marks the join as pending, registers and pings, waits for
	/// registration, resets per-battle state and only then emits. It then waits until
	/// OnJoinBattleResponse clears isJoining. It ends on failure as well as on success, so check
	/// isJoined afterwards.
	/// </summary>
	public static IEnumerator JoinBattle()
	{
		Instance.isJoining = true;
		Instance.isJoined = false;
		GlobalSocket gs = GlobalSocket.Instance;
		gs.Register();
		yield return gs.StartCoroutine(gs.PingPong());
		while (!gs.isRegistered)
		{
			yield return null;
		}
		// The state is reset before the request goes out, so the response handler appends to empty
		// lists.
		Instance.joiners.Clear();
		Instance.boosts.Clear();
		Instance.bossDamageCache.Clear();
		Instance.cacheBeforeEntry = true;
		Utility.showLoadingIndicator(false, 0.5f);
		JSONNode joinNode = JSON.Parse("{}");
		PlayerData playerData = MainGameController.RunningGame.playerInfo;
		// The pet sent is the first pet of the team chosen by NormalTeamID.
		joinNode.Add("pet_id", playerData.battleTeams[playerData.localSetting.NormalTeamID].PetList[0].pet_id);
		joinNode.Add("battle_log_id", GameEngine_Battle.BattleManager.GetCurrentBattle().Meta.BattleLogId);
		joinNode.Add("battle_coop_id", GameEngine_Battle.BattleManager.GetCurrentBattle().Meta.BattleCoopId);
		GlobalSocket.Socket.Emit("join_battle", joinNode);
		while (Instance.isJoining)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Follows the same steps as JoinBattle, but emits guild_boss_join_battle, which
	/// OnJoinGuildRaidResponse answers.
	/// </summary>
	public static IEnumerator JoinGuildRaid()
	{
		Instance.isJoining = true;
		Instance.isJoined = false;
		GlobalSocket gs = GlobalSocket.Instance;
		gs.Register();
		yield return gs.StartCoroutine(gs.PingPong());
		while (!gs.isRegistered)
		{
			yield return null;
		}
		Instance.joiners.Clear();
		Instance.boosts.Clear();
		Instance.bossDamageCache.Clear();
		Instance.cacheBeforeEntry = true;
		Utility.showLoadingIndicator(false, 0.5f);
		JSONNode joinNode = JSON.Parse("{}");
		PlayerData playerData = MainGameController.RunningGame.playerInfo;
		joinNode.Add("pet_id", playerData.battleTeams[playerData.localSetting.NormalTeamID].PetList[0].pet_id);
		joinNode.Add("battle_log_id", GameEngine_Battle.BattleManager.GetCurrentBattle().Meta.BattleLogId);
		joinNode.Add("battle_coop_id", GameEngine_Battle.BattleManager.GetCurrentBattle().Meta.BattleCoopId);
		GlobalSocket.Socket.Emit("guild_boss_join_battle", joinNode);
		while (Instance.isJoining)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Clears isJoining on any response, which releases the waiting coroutine. On failure nothing
	/// else changes and isJoined stays false.
	/// </summary>
	private void OnJoinBattleResponse(SocketIOEvent e)
	{
		Utility.hideHalfLoadingIndicator();
		isJoining = false;
		JSONNode result = JSON.Parse(e.data.ToString());
		if (result["success"].AsBool)
		{
			joinNode = result["response"];
			waves.Clear();
			foreach (object waveNode in joinNode["current_waves"].AsArray)
			{
				BattleWave item = new BattleWave((JSONNode)waveNode, isUseJrc: false);
				waves.Add(item);
			}
			if (joinNode["boss_Buff_list"] != null)
			{
				// The keys are copied into a list before the loop. An entry that throws while
				// parsing is skipped, so the other buffs are still added.
				foreach (string buffKey in new List<string>(joinNode["boss_Buff_list"].Keys))
				{
					try
					{
						RaidBoost raidBoost = RaidBoost.FromJson(joinNode["boss_Buff_list"][buffKey]);
						boosts.Add(raidBoost);
					}
					catch
					{
					}
				}
			}
			// Setting isJoined here lets OnBossDamageBroadcast begin caching.
			isJoined = true;
			joiners.Clear();
			// With a user list, each name is mapped to its pet and the whole list goes to
			// onPlayerJoin. Without one, only the local player is added, with the leader pet, and
			// reported as a one-entry object such as {"Ann":"1006"}.
			if (joinNode["battle_user_list"] != null)
			{
				foreach (string key in new List<string>(joinNode["battle_user_list"].Keys))
				{
					joiners[key] = new Joiner
					{
						name = key,
						pet = joinNode["battle_user_list"][key].Value
					};
				}
				if (onPlayerJoin != null)
					onPlayerJoin(joinNode["battle_user_list"]);
				return;
			}
			PlayerData playerInfo = MainGameController.RunningGame.playerInfo;
			string playerName = playerInfo.PlayerName;
			string pet_id = playerInfo.LeaderPetData.pet_id;
			joiners[playerName] = new Joiner
			{
				name = playerName,
				pet = pet_id
			};
			if (onPlayerJoin != null)
				onPlayerJoin(JSON.Parse($"{{\"{playerName}\":\"{pet_id}\"}}"));
		}
	}

	/// <summary>
	/// Handles the guild raid join response with the same steps as OnJoinBattleResponse.
	/// </summary>
	private void OnJoinGuildRaidResponse(SocketIOEvent e)
	{
		Utility.hideHalfLoadingIndicator();
		isJoining = false;
		JSONNode result = JSON.Parse(e.data.ToString());
		if (result["success"].AsBool)
		{
			joinNode = result["response"];
			waves.Clear();
			foreach (object waveNode in joinNode["current_waves"].AsArray)
			{
				BattleWave item = new BattleWave((JSONNode)waveNode, isUseJrc: false);
				waves.Add(item);
			}
			if (joinNode["boss_Buff_list"] != null)
			{
				foreach (string buffKey in new List<string>(joinNode["boss_Buff_list"].Keys))
				{
					try
					{
						RaidBoost raidBoost = RaidBoost.FromJson(joinNode["boss_Buff_list"][buffKey]);
						boosts.Add(raidBoost);
					}
					catch
					{
					}
				}
			}
			isJoined = true;
			joiners.Clear();
			if (joinNode["battle_user_list"] != null)
			{
				foreach (string key in new List<string>(joinNode["battle_user_list"].Keys))
				{
					joiners[key] = new Joiner
					{
						name = key,
						pet = joinNode["battle_user_list"][key].Value
					};
				}
				onPlayerJoin(joinNode["battle_user_list"]);
				return;
			}
			PlayerData playerInfo = MainGameController.RunningGame.playerInfo;
			string playerName = playerInfo.PlayerName;
			string pet_id = playerInfo.LeaderPetData.pet_id;
			joiners[playerName] = new Joiner
			{
				name = playerName,
				pet = pet_id
			};
			onPlayerJoin(JSON.Parse($"{{\"{playerName}\":\"{pet_id}\"}}"));
		}
	}

	/// <summary>
	/// The joiner is recorded only when something listens on onPlayerJoin; otherwise the event is
	/// ignored. A repeated nickname replaces its earlier entry.
	/// </summary>
	public void OnNewPlayerJoined(SocketIOEvent e)
	{
		if (onPlayerJoin != null)
		{
			JSONObject data = e.data;
			string nickname = data.GetString("nickname");
			string petId = data.GetString("pet_id");
			JSONNode joined = JSON.Parse("{}");
			joined.Add(nickname, petId);
			joiners[nickname] = new Joiner
			{
				name = nickname,
				pet = petId
			};
			onPlayerJoin(joined);
		}
	}

	public void OnBattleStatusUpdate(SocketIOEvent e)
	{
		if (onBattleUpdate != null)
		{
			onBattleUpdate(JSON.Parse(e.data.ToString()));
		}
	}

	/// <summary>
	/// A request is sent only when a callback is given and more than 10 seconds have passed since
	/// the last answer. With the last answer at 5.0, a call at 14.0 is dropped and a call at 15.1
	/// is sent. Before any answer the reference time is 0, so asks in the first 10 seconds of play
	/// are dropped. The new callback replaces any pending one.
	/// </summary>
	public static void AskHowManyInRoom(string id, Action<JSONNode> callback)
	{
		if (callback != null && (Time.time - Instance.lastAskHowManyInRoom).CompareTo(10f) > 0)
		{
			Instance.onPlayerCount = callback;
			JSONNode request = JSON.Parse("{}");
			request.Add("battle_log_id", id);
			GlobalSocket.Instance.Emit("guild_crusade_player_count", request);
		}
	}

	/// <summary>
	/// Calls the pending callback once, with the parsed response or with null when it is absent or
	/// empty. It then clears the callback and starts the 10-second window.
	/// </summary>
	private void OnAskPlayerCount(SocketIOEvent e)
	{
		if (onPlayerCount == null)
		{
			return;
		}
		string responseText = null;
		if (e.data["response"] != null)
		{
			responseText = e.data["response"].ToString();
		}
		if (responseText != null && !string.IsNullOrEmpty(responseText))
		{
			JSONNode count = JSON.Parse(responseText);
			onPlayerCount(count);
		}
		else
		{
			onPlayerCount(null);
		}
		onPlayerCount = null;
		Instance.lastAskHowManyInRoom = Time.time;
	}

	/// <summary>
	/// Stores the callback for one use, shows the loading indicator and sends the trigger.
	/// Difficulty comes from PlayerPrefs, or "0" when the key is missing.
	/// </summary>
	public static void ActiveGuildRaidSKill(GuildRaidSkillData skillData, string battleID, Action<JSONNode> callback)
	{
		if (callback != null)
		{
			Instance.onSkillActiveUpdate = callback;
			Utility.showLoadingIndicator(false, 0.5f);
			JSONNode request = JSON.Parse("{}");
			request.Add("guild_id", skillData.guildID);
			request.Add("buff_id", skillData.buffID);
			request.Add("battle_log_id", battleID);
			request.Add("battle_log_id", battleID);
			request.Add("difficulty", (!PlayerPrefs.HasKey("CurrentGuildRaidDifficulty")) ? "0" : PlayerPrefs.GetInt("CurrentGuildRaidDifficulty").ToString());
			GlobalSocket.Instance.Emit("guild_boss_buff_trigger", request);
		}
	}

	/// <summary>
	/// The loading indicator is hidden in every case. A response whose difficulty differs from the
	/// locally stored one is dropped without any callback; a missing difficulty counts as 0, and a
	/// null response reaches both callbacks. onSkillActive stays registered, while
	/// onSkillActiveUpdate is cleared after one use.
	/// </summary>
	private void OnSkillActive(SocketIOEvent e)
	{
		Utility.hideHalfLoadingIndicator();
		string responseText = null;
		if (e.data["response"] != null)
		{
			responseText = e.data["response"].ToString();
		}
		JSONNode response = null;
		if (responseText != null && !string.IsNullOrEmpty(responseText))
		{
			response = JSON.Parse(responseText);
		}
		if (response != null)
		{
			int serverDifficulty = 0;
			int localDifficulty = (!PlayerPrefs.HasKey("CurrentGuildRaidDifficulty")) ? 0 : PlayerPrefs.GetInt("CurrentGuildRaidDifficulty");
			if (response["difficulty"] != null)
			{
				serverDifficulty = response["difficulty"].AsInt;
			}
			if (serverDifficulty != localDifficulty)
			{
				return;
			}
		}
		if (onSkillActive != null)
		{
			onSkillActive(response);
		}
		if (onSkillActiveUpdate != null)
		{
			onSkillActiveUpdate(response);
			onSkillActiveUpdate = null;
		}
	}

	/// <summary>
	/// Stores the raw JSONObject unparsed, and only while joined with caching on.
	/// </summary>
	protected void OnBossDamageBroadcast(SocketIOEvent e)
	{
		if (isJoined && cacheBeforeEntry)
		{
			try
			{
				JSONObject item = e.data;
				bossDamageCache.Add(item);
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Logs every departure event, but forwards the response only when success is true.
	/// </summary>
	protected void OnPlayerQuited(SocketIOEvent e)
	{
		Debug.LogFormat("[Socket IN] OnPlayerQuited:{0}", e.data);
		JSONNode result = JSON.Parse(e.data.ToString());
		if (result["success"].AsBool && onPlayerQuit != null)
		{
			onPlayerQuit(result["response"]);
		}
	}
}
