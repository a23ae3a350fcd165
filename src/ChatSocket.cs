using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using MessagePack;
using SocketIO;
using UniRx;
using GameEngine_Battle;
using Newtonsoft.Json;

/// <summary>
/// 聊天信息
/// </summary>
public class ChatSocket : MonoSocket {

	public const string ObjectName = "ChatSocket";

	public static GameObject go;

	[Header(" - Config - ")]
	public string uid = string.Empty;

	public string myName = string.Empty;

	public string leader = string.Empty;

	public int mySeat = 0;
	public string targetFriendUserId = string.Empty;

	// time format
	private string formatString = "yyyy-MM-dd HH:mm:ss";

	public static bool hadNewGlobalMessage = false;
	public static bool hadNewPrivateMessage = false;


	public static ChatSocket Instance {
		get {
			ChatSocket ret = null;
			if (go == null) {
				go = new GameObject(ObjectName);
				ret = NGUITools.AddMissingComponent<ChatSocket>(go);
				ret.socket = NGUITools.AddMissingComponent<SocketIOComponent>(go);
                ret.socket.pingInterval = 4f;
                ret.socket.autoConnect = true;

				ret.socket.On("register_response", ret.OnRegister);
				ret.socket.On("global_chat_response", ret.OnGlobalChat);
				ret.socket.On("chat_message_response", ret.OnFriendChat);
				ret.socket.On("request_death_match_verify", ret.onDeathMatchVerifyRequest);
				ret.socket.On("death_match_battle_result", ret.onDeathMatchStartResponse);
				ret.socket.On("add_friend_response", ret.onAcceptFriendResponse);
				ret.socket.On("remove_friend_response", ret.onRemoveFriendResponse);
				ret.socket.On("request_online_time_response", ret.OnOnlineStatusResponse);
				ret.socket.On("get_online_bonus_response", ret.OnOnlineBonusResponse);
				ret.socket.On("request_verify", ret.request_verify);
				ret.socket.On("verify_request_response", ret.request_verify_result);
				ret.socket.On("request_pvp_match_verify", ret.OnRequestPVPResult);
				ret.socket.On ("pvp_match_battle_result", ret.OnPVPRequestResult);
			}
			else {
				ret = NGUITools.AddMissingComponent<ChatSocket>(go);
			}
			return ret;
		}
	}

	protected override bool RegisterClient() {
		if (!isRegistered) {
			if (isRegCall && (Time.time - registerTime).CompareTo(10f) > 0)
				isRegCall = false;
			if (!isRegCall) {
				registerFail += 1;
				if (registerFail > 3) {
					registerFail = 0;
					socket.Close();
					socket.Connect();
					return false;
				}
				PlayerData pd = MainGameController.RunningGame.playerInfo;
				long time = GameTime.Instance.ServerUnixForCountDown;
				string check = Utility.MD5Hashed(pd.UserID + "#" + ChatSocket.AUTHORIZATION_PRIVATE_KEY + "#" + time + "$" + pd.ServerPrefix);
				SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse("{}");
				json.Add("name", pd.PlayerName);
				json.Add("userId", pd.UserID);
				json.Add("hashString", check);
				json.Add("time", time.ToString());
				json.Add("prefix", pd.ServerPrefix);
				
				Debug.Log("nudt: register " + pd.UserID);
				socket.Emit("register", json);
				isRegCall = true;
				registerTime = Time.time;
			}
		}
		return isRegistered;
	}

	public const string AUTHORIZATION_PRIVATE_KEY = "AUTHORIZATION_PRIVATE_KEY_PLACEHOLDER";

	public override void OnRegister(SocketIO.SocketIOEvent e) {
#if UNITY_EDITOR
		Debug.Log("[SocketIO] OnRegister received " + e.name + " " + e.data);
#endif
		base.OnRegister(e);

		var root = SimpleJSON.JSON.Parse(e.data.ToString());

		var friendChat = Instance.SwitchChannel(ChatType.FriendChat) as ChatChannel.Friend;

		friendChat.GetNoticeFromFile();
			foreach (var offLineMsg in root["response"]["message_list"].JSONDict) {
				var msgs = new List<ChatMessage>();
				var compositeID = offLineMsg.Key.Split('_');
				var userId = compositeID[1] != MainGameController.RunningGame.playerInfo.UserID ? compositeID[1] : compositeID[2];
				foreach (var message in offLineMsg.Value.AsArray) {
					var senderID = message["sender"].Value;
					var receiverID = message["receiver"].Value;
					if (!string.IsNullOrEmpty(senderID)) {
						try {
							var msgTime = new DateTime(1970,1,1,0,0,0);
							var timeString = message["sent_date"].Value;
							if("0000-00-00 00:00:00" != timeString) {
								msgTime = DateTime.SpecifyKind(DateTime.ParseExact(timeString, formatString, null), DateTimeKind.Utc);
							}

							
							var chatMessage = new ChatMessage
							{
								uid = senderID,
								who = receiverID,
								time = msgTime,
								message = message["message"].Value,
								timeStamp = message["time_stamp"].AsDouble,
								timeString = timeString,
							};
							msgs.Add(chatMessage);
						}
						catch {
						}
					}
				}

				if (msgs.Count > 0) {
					try {
						friendChat.SaveOffLineMessage(userId, msgs);
					}
					catch (ArgumentException) {
					}
				}
			}
		


		var onlineBonus = root["response"]["onlineBonusList"].AsArray.Childs.Select(x => new OnlineEventStatus(x)).ToArray();
		OnlineRewardManager.instance.SetOnlineDuration(onlineBonus);

		VerifyRequestScheduler = Observable.Timer(TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(1)).Subscribe(t => {
			if(VerifyDeathMatchTask == null) {
				VerifyDeathMatchTask = ProcessDeathMatchResult();
			}
			if(VerifyRoundRequest == null) {
				VerifyRoundRequest = ProcessRoundVerify();
			}
			this.ProcessRequestOfPVPResult();
		}).AddTo(this);
	}

	/// <summary>
	/// 切換頻道
	/// </summary>
	public ChatChannel this[ChatType type] {
		get {
			return SwitchChannel(type);
		}
	}

	private void Start() {
		PlayerData pd = MainGameController.RunningGame.playerInfo;
		myName = pd.PlayerName;
		uid = pd.UserID;
	}

	internal void OnLobbyChat(SocketIO.SocketIOEvent e) {
#if UNITY_EDITOR
		Debug.Log("[SocketIO] OnLobbyChat received: " + e.name + " " + e.data);
#endif

		var json = e.data["success"] == null ? e.data : (e.data["response"]["test"] ?? e.data["response"]);
		Recevice(json, ChatType.LobbyChat);
	}
		
	internal void OnGlobalChat(SocketIO.SocketIOEvent e) {
		Utility.Log("[SocketIO] OnLobbyChat received: " + e.name + " " + e.data);

		var json = e.data["success"] == null ? e.data : (e.data["response"]["test"] ?? e.data["response"]);
		Recevice(json, ChatType.GlobalChat);
	}

	internal void OnFriendChat(SocketIO.SocketIOEvent e) {
		Utility.Log("[SocketIO] OnFriendChat received: " + e.name + " " + e.data);
		var success = e.data ["success"];
		string errorMsg = string.Empty;

		if (success.ToString() == "true") {
			var json = success == null ? e.data : (e.data["response"]["message"] ?? e.data["response"]["message"]);
			string userId = json.GetString("sender");
			string friendId = json.GetString("receiver");
			if (!string.IsNullOrEmpty(userId)) 
			{
				try 
				{
					var msgTime = new DateTime(1970,1,1,0,0,0);
					var timeString = json.GetString("sent_date");
					if("0000-00-00 00:00:00" != timeString) 
					{
						msgTime = DateTime.SpecifyKind(DateTime.ParseExact(timeString, formatString, null).AddHours(GameTime.Instance.serverTimezone), DateTimeKind.Utc);
					}
					
					var data = new ChatMessage
					{
						uid = userId,
						who = friendId,
						time = msgTime,
						message = Config.BanRule(json.GetString("message")),
						chatID = json.HasField("chat_Count") ? int.Parse(json.GetString("chat_Count")) : 0,
						timeStamp = json.HasField("time_stamp") ? double.Parse(json.GetString("time_stamp")) : 0,
						timeString = timeString,
					};
					{
						var channel = SwitchChannel(ChatType.FriendChat);
						channel.Push(data);
						channel.handle.Invoke(data);

						if( MainSceneController.Instance.ReceviceFriendChatCallBack != null ) {
							MainSceneController.Instance.ReceviceFriendChatCallBack(userId, errorMsg);
						}
					}
				} 
				catch {
				}
			}
		}
		else 
		{
			errorMsg = e.data.GetString("error_code");
			if (MainSceneController.Instance.ReceviceFriendChatCallBack != null) 
			{
				MainSceneController.Instance.ReceviceFriendChatCallBack(string.Empty, errorMsg);
			}
		}
	}



	internal void Recevice(JSONObject json, ChatType type) {
		string userId = json.GetString("uid");
		string friendId  = json.GetString("who");
		if (type == ChatType.FriendChat) {
			userId = json.GetString("sender");
			friendId = json.GetString("receiver");
		}
		if (!string.IsNullOrEmpty(userId)) {
			if(!friendId.Equals(myName) || type == ChatType.GlobalChat) {
				try {
					var data = new ChatMessage
					{
						uid = userId,
						who = friendId,
						seat = json.GetInt("seat", 0),
						time = Utility.UnixtimeToDateTime(long.Parse(json.GetString("time")), true),
						message = Config.BanRule(json.GetString("message")),
						leaderPetId = json.GetString("leaderPet"),
						chatID = json.HasField("chat_Count") ? long.Parse(json.GetString("chat_Count")) : 0,
					};
					{
						var channel = SwitchChannel(type);
						channel.Push(data);
						channel.handle.Invoke(data);
						if(type == ChatType.GlobalChat && friendId.Equals(myName)) {
							MessagerControllerPanel.globaltalkCoolDownCount = GameTime.Instance.ServerUnixForCountDown + 5;
							PlayerPrefs.SetString("globaltalkCoolDownCount", MessagerControllerPanel.globaltalkCoolDownCount.ToString());
							PlayerPrefs.Save();
						}

						if(!userId.Equals(uid)) {
							if(type == ChatType.GlobalChat) {
								hadNewGlobalMessage = true;
								if(hadNewGlobalMessage && NavBar.Instance != null) {
									NavBar.Instance.guildChatMessageAlert.gameObject.SetActive(true);
								}
							}
							else if(type == ChatType.LobbyChat && NavBar.Instance != null) {
								NavBar.Instance.messageAlert.gameObject.SetActive(true);
							}
						}

						if(ChatRoomPage.instance != null && ChatRoomPage.instance.isLobbyRoom && type == ChatType.GlobalChat) {
							return;
						}

						if( MainSceneController.Instance != null && MainSceneController.Instance.ReceviceCallBack != null ) {
							MainSceneController.Instance.ReceviceCallBack();
						}
					}
				} 
				catch {
				}
			}
		}
	}

	
	/// <summary>
	/// 切換頻道
	/// </summary>
	public ChatChannel SwitchChannel( ChatType type ) {
		switch( type ) {
		case ChatType.Battle:
			return battle;
		case ChatType.LobbyChat:
			return lobby;
		case ChatType.GlobalChat:
			return world;
		case ChatType.GuildChat:
			return guild;
		case ChatType.FriendChat:
			return friend;
		}

		return world;
	}

	public static void Talk( string message, ChatType type, string leaderPetID = "") {
		if( !string.IsNullOrEmpty(message) ) {
			message = Config.BanRule(message);
		}

		if( !string.IsNullOrEmpty(message) ) {
			var obj = Instance;
			PlayerData pd = MainGameController.RunningGame.playerInfo;
			obj.uid = pd.UserID;
			obj.myName = pd.PlayerName;
			obj.leader = pd.LeaderPetData.pet_id;

			var data = new ChatMessage {
				uid = obj.uid,
				who = obj.myName,
				seat = obj.mySeat,
				time = GameTime.Instance.ServerTime,
				message = message,
			};

			var channel = obj[ type ];
			channel.Talk( message );
			if( type != ChatType.LobbyChat ) channel.handle.Invoke( data );
			
			if( type == ChatType.LobbyChat ) {
				channel.Push( data );
				channel.handle.Invoke( data );
			}

			if( MainSceneController.Instance != null && MainSceneController.Instance.TalkCallBack != null ) {
				MainSceneController.Instance.TalkCallBack();
			}
		}
	}

	public static List<ChatMessage> Get( ChatType type, int count = 0x7FFFFFFF ) {
		var messages = Instance[ type ].messages;
		return count < messages.Count ? messages.GetRange( messages.Count - count, count ) : messages;
	}

	public static List<ChatMessage> Find( ChatType type, string who, int count = 0x7FFFFFFF ) {
		if(type == ChatType.FriendChat) 
		{
			var channel = Instance.SwitchChannel( ChatType.FriendChat) as ChatChannel.Friend;
			if(channel.newMsgNoticeList.ContainsKey(who))
			{
				channel.newMsgNoticeList.Remove(who);
				hadNewPrivateMessage = channel.newMsgNoticeList.Count > 0;
				channel.SaveMessage(who, false, true);
			}
			return channel.GetMessage(who, count);
		}
		var messages = Instance[ type ].messages;
		var finds = new List<ChatMessage>();
		for( int i=messages.Count-1; i>=0; i-- ) {
			if( messages[i].who.Equals(who) ) {
				finds.Add( messages[i] );
			}
		}
		return finds;
	}

	public class ChatEvent : UnityEngine.Events.UnityEvent<ChatMessage> {
		public ChatType Type { get; set; }
	}

	/// <summary>
	/// 所有聊天讯息
	/// </summary>
	[System.Serializable]
	public class ChatMessage {
		public string uid;
		public string who;
		public int seat;
		public DateTime time;
		public string message;
		public string leaderPetId;
		public long chatID = 0; 

		public double timeStamp;

		public string timeString = string.Empty;

		public class SortByTime : IComparer<ChatMessage> {
			public int Compare( ChatMessage x, ChatMessage y ) {
				var val = x.time.CompareTo( y.time );
				if(val == 0) {
					return x.uid.CompareTo(y.uid);
				}
				return val;
			}
		}
		public class SortById : IComparer<ChatMessage> {
			public int Compare( ChatMessage x, ChatMessage y ) {
				return x.chatID.CompareTo( y.chatID );
			}
		}
		public class SortByTimeStamp : IComparer<ChatMessage> {
			public int Compare( ChatMessage x, ChatMessage y ) {
				return x.timeStamp.CompareTo( y.timeStamp );
			}
		}
	}

	/// <summary>
	/// 聊天频道
	/// </summary>
	[System.Serializable]
	public abstract class ChatChannel {
		public ChatEvent handle;

		protected IComparer<ChatMessage> sorter;
		public abstract void Talk( string message );
		
		public List<ChatMessage> messages = new List<ChatMessage>();
		public int max = 50;
		
		protected ChatChannel(ChatType chatType) {
			this.handle = new ChatEvent() { Type = chatType };
			this.sorter = new ChatMessage.SortByTime();
		}

		protected virtual void Talk( string key, SimpleJSON.JSONNode json ) {
			var s = ChatSocket.Instance;
			if(s.isRegistered) {
				s.Emit( key, json );
			}
			else {
				Utility.ShowAlertMessageBox(Localization.Get("notice") ,Localization.Get("download_error_unknown"), "", 
					()=>{
						if(!ChatSocket.Instance.isRegistered)
						{
							ChatSocket.Instance.SelfDestroy();
							ChatSocket.go = null;
							ChatSocket.Instance.Register();
						}
					},NGUIText.Alignment.Center);
			}
		}

		public virtual void Push( ChatMessage msg ) {
			messages.Add( msg );
			messages.Sort( sorter );
			if( messages.Count > max ) {
				messages.RemoveRange( 0, messages.Count - max );
			}
		}

		public virtual void Clear() {
			messages.Clear();
		}

		public class World : ChatChannel {
			public World() : base(ChatType.GlobalChat) {
				this.sorter = new ChatMessage.SortById();
				this.max = 50;
			}

			public override void Talk( string message ) {
				var obj = ChatSocket.Instance;
				SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse("{}");
				json["message"] = message;
				json.Add("name", MainGameController.RunningGame.playerInfo.PlayerName);
				json["leaderPet"] = obj.leader;
				json["name"] = MainGameController.RunningGame.playerInfo.PlayerName;

				Talk("global_chat", json);
			}
		}

		public class Guild : ChatChannel {
			public Guild() : base(ChatType.GlobalChat) {
			}

			public override void Talk( string message ) {
				var obj = ChatSocket.Instance;
				SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse("{}");
				json["message"] = message;
				Talk("test_socket", json);
			}
		}

		public class Friend : ChatChannel {
			public static string RecordFilePath(string userId) {
				var folder = Application.persistentDataPath 
					+ "/Chat/" + MainGameController.RunningGame.playerInfo.UserID + "/";
				var filePath  = folder + userId + ".data";
				if(!IsDirectlyInFolder(folder, filePath)) {
					throw new ArgumentException("Invalid user id for chat record", "userId");
				}
				if(!System.IO.File.Exists(filePath)) {
					SimpleJSON.JSON.Parse("{}").SaveToFile(filePath);
				}
				return filePath;
			}

			private static bool IsDirectlyInFolder(string folder, string filePath) {
				var fullFolder = System.IO.Path.GetFullPath(folder)
					.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
				var parent = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(filePath));
				return string.Equals(parent, fullFolder, StringComparison.Ordinal);
			}

			public static string NoticeFilePath() {
				var filePath  = Application.persistentDataPath 
					+ "/Chat/" + MainGameController.RunningGame.playerInfo.UserID + "/Notice.data";
				if(!System.IO.File.Exists(filePath)) {
					SimpleJSON.JSON.Parse("{}").SaveToFile(filePath);
				}
				return filePath;
			}
			public Dictionary<string, List<ChatMessage>> messageDict = new Dictionary<string, List<ChatMessage>>();
			public Dictionary<string, bool> newMsgNoticeList = new Dictionary<string, bool>();
			public Dictionary<string, double> lastMsgTimeList = new Dictionary<string, double>();

			public bool HadNewMessage(string userId) {
				return newMsgNoticeList.ContainsKey(userId) && newMsgNoticeList[userId];
			}

			public double GetLastMsgTime(string userId) {
				if( lastMsgTimeList.ContainsKey(userId) ) {
					return lastMsgTimeList[userId];
				} else {
					return 0;
				}
			}

			public Friend() : base(ChatType.FriendChat) {
				this.sorter = new ChatMessage.SortByTimeStamp();
			}

			public override void Talk( string message ) {
				var obj = ChatSocket.Instance;
				SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse("{}");
				json["sender"] = MainGameController.RunningGame.playerInfo.UserID;
				json["receiver"] = ChatSocket.Instance.targetFriendUserId;
				json["message"] = message;

				Talk("chat_message", json );
			}

			public void CheckUnUseNotice(List<System.Object> firneds ) {
				var updateNotice = new Dictionary<string, bool>();
				var userId = string.Empty;
				foreach(System.Object friend in firneds) {
					userId = (friend as TeamateData).UserID;
					if(this.newMsgNoticeList.ContainsKey(userId)) {
						updateNotice[userId] = true;
					}
				}
				this.newMsgNoticeList = updateNotice;
				hadNewPrivateMessage = this.newMsgNoticeList.Count > 0;
				this.SaveMessage(string.Empty, false, true);
			}

			public List<ChatMessage> GetMessage(string userID, int count = 0x7FFFFFFF) {
				var ret = new List<ChatMessage>();
				var messages = new List<ChatMessage>();
				if(this.messageDict.ContainsKey(userID)) {
					messages = this.messageDict[userID];
				}
				else {
					messages = GetMessageFromFile(userID);
				}
				for(int i = Math.Max(0, messages.Count - (int)count); i < messages.Count; i++) {
					ret.Add(messages[i]);
				}
				return ret;
			}

			public void SaveOffLineMessage(string userID, List<ChatMessage> offLineMsg) {
				if(!this.messageDict.ContainsKey(userID)) {
					//if message first create, read file first
					this.messageDict.Add(userID, this.GetMessageFromFile(userID));
				}
				foreach(var data in offLineMsg) {
					this.messageDict[userID].Add(data);
				}
				this.messageDict[userID].Sort(sorter);
				if(this.messageDict[userID].Count > this.max) {
					this.messageDict[userID].RemoveRange(0, this.messageDict[userID].Count - this.max);
				}
				this.newMsgNoticeList[userID] = true;
				hadNewPrivateMessage = true;
				this.lastMsgTimeList[userID] = this.messageDict[userID].Last().timeStamp;
				this.SaveMessage(userID, true, true);
			}

			public override void Push(ChatMessage msg) {
				string friendID = msg.who != MainGameController.RunningGame.playerInfo.UserID ? msg.who : msg.uid;
				if(!this.messageDict.ContainsKey(friendID)) {
					//if message first create, read file first
					this.messageDict.Add(friendID, this.GetMessageFromFile(friendID));
				}
				this.messageDict[friendID].Add(msg);
				this.messageDict[friendID].Sort(sorter);
				if(this.messageDict[friendID].Count > this.max) {
					this.messageDict[friendID].RemoveRange(0, this.messageDict[friendID].Count - this.max);
				}

				if(!msg.uid.Equals(MainGameController.RunningGame.playerInfo.UserID) && !msg.uid.Equals(ChatSocket.Instance.targetFriendUserId)) {
					this.newMsgNoticeList[msg.uid] = true;
					hadNewPrivateMessage = true;
				}
				this.lastMsgTimeList[friendID] = msg.timeStamp;

				this.SaveMessage(friendID, true, true);
			}

			public List<ChatMessage> GetMessageFromFile(string userID) {
				var ret = new List<ChatMessage>();
				var json = SimpleJSON.JSONNode.LoadFromFile(RecordFilePath(userID));
				if(json[ "message" ] != null) {
					foreach( var m in json[ "message" ].AsArray ) {
						var isSelf = m["sent_by_myself"].AsBool;
						var msgTime = new DateTime(1970,1,1,0,0,0);
						var timeString = m["sent_date"].Value;
						if("0000-00-00 00:00:00" != timeString) 
						{
							msgTime = DateTime.SpecifyKind(DateTime.ParseExact(timeString, ChatSocket.Instance.formatString, null), DateTimeKind.Utc);
						}
						
						var chatMessage = new ChatMessage
						{
							uid = isSelf ? MainGameController.RunningGame.playerInfo.UserID : userID,
							who = !isSelf ? MainGameController.RunningGame.playerInfo.UserID : userID,
							time = msgTime,
							message = m[ "message" ].Value,
							timeStamp = m[ "time_stamp" ].AsDouble,
							timeString = timeString,
						};
						ret.Add(chatMessage);
					}
				}

				return ret;
			}

			public void SaveMessage(string userID, bool saveMsg = true, bool saveNotice = true) {
				if(saveMsg) {
					var chatFile = SimpleJSON.JSON.Parse ("{}");
					var nowChat = this.messageDict[userID];
					var jsonArray = new SimpleJSON.JSONArray ();
					for( int i=0; i<nowChat.Count; i++ ) {
						ChatMessage msg = nowChat [i];
						SimpleJSON.JSONNode obj = SimpleJSON.JSON.Parse ("{}");
						obj.Add ("sent_by_myself", (msg.uid == MainGameController.RunningGame.playerInfo.UserID).ToString ());
						obj.Add ("time_stamp", msg.timeStamp.ToString ());
						obj.Add ("message", msg.message);
						obj.Add ("sent_date", msg.timeString);
						jsonArray.Add (obj);
					}
					chatFile.Add ("message", jsonArray);
					chatFile.SaveToFile (RecordFilePath (userID));
				}
				if(saveNotice) {
					var nowNotice = SimpleJSON.JSON.Parse ("{}");
					var nowNoticeArray = new SimpleJSON.JSONArray ();
					var noticeKeys = this.newMsgNoticeList.Keys.ToList();
					for( int i=0; i<noticeKeys.Count; i++ ) {
						nowNoticeArray.Add (noticeKeys[i]);
					}
					var nowLastMsgTime = SimpleJSON.JSON.Parse ("{}");
					foreach( var data in this.lastMsgTimeList) {
						nowLastMsgTime.Add (data.Key, data.Value.ToString ());
					}
					nowNotice.Add ("notice", nowNoticeArray);
					nowNotice.Add ("last_time", nowLastMsgTime);
					nowNotice.SaveToFile (NoticeFilePath ());
				}
				
			}

			public void GetNoticeFromFile() {
				var json = SimpleJSON.JSONNode.LoadFromFile(NoticeFilePath());
				if(json["notice"] != null) {
					this.newMsgNoticeList = new Dictionary<string, bool>();
					foreach( var id in json["notice"].AsArray ) {
						this.newMsgNoticeList[id.Value] = true;
					}
				}
				if(json["last_time"] != null) {
					this.lastMsgTimeList =  new Dictionary<string, double>();
					foreach( var time in json[ "last_time" ].JSONDict) {
						this.lastMsgTimeList[time.Key] = time.Value.AsDouble;
					}

				}
				hadNewPrivateMessage = this.newMsgNoticeList.Count > 0;
			}
		}

		public class Lobby : ChatChannel {
			public Lobby() : base(ChatType.GlobalChat) {
			}

			public override void Talk( string message ) {
				var obj = ChatSocket.Instance;
				SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse("{}");
				json["message"] = message;
				json["leaderPet"] = obj.leader;
				
				Talk("lobby_room_chat", json);
			}
			
			protected override void Talk( string key, SimpleJSON.JSONNode json ) {
				var s = GlobalSocket.Instance;
				if(s.isRegistered)
					s.Emit( key, json );
			}
		}

		public class Battle : ChatChannel {
			public Battle() : base(ChatType.Battle) {
			}

			public override void Talk( string message ) {
				var obj = ChatSocket.Instance;
				SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse("{}");
				json["key"] = "chat";
				json["uid"] = obj.uid;
				json["who"] = obj.myName;
				json["seat"] = obj.mySeat.ToString();
				json["time"] = GameTime.Instance.ServerUnixForCountDown.ToString();
				json["message"] = message;
				Talk("test_socket", json);
			}
			
			protected override void Talk( string key, SimpleJSON.JSONNode json ) {
				var s = GlobalSocket.Instance;
				if(s.isRegistered)
					s.Emit( key, json );
			}
		}

	}

	public enum ChatType {
		Battle,
		LobbyChat,
		GlobalChat,
		GuildChat,
		FriendChat
	}

	public static ChatSocket.ChatChannel world = new ChatChannel.World();
	public static ChatSocket.ChatChannel friend = new ChatChannel.Friend();
	public static ChatSocket.ChatChannel lobby = new ChatChannel.Lobby();
	public ChatChannel guild = new ChatChannel.Guild();
	public ChatChannel battle = new ChatChannel.Battle();

	internal void SelfDestroy() {
		GetComponent<SocketIO.SocketIOComponent> ().ClearCallback ();
		UnityEngine.Object.Destroy (this.gameObject);
	}
	
	protected override void Update() {
		if(this.isRegistered) {
			if(Application.internetReachability == NetworkReachability.NotReachable || 
			   (this.isConnected && (Time.realtimeSinceStartup - this.socket.pingLast).CompareTo(10f) > 0)) {
				go = null;
				Instance.Register();
				this.SelfDestroy();
				return;
			}
		}

		if(Application.internetReachability != NetworkReachability.NotReachable && this.keepConnect && !this.isRegCall && !this.isRegistered) {
			Register();
		}
		this.markTime = GameTime.Instance.ServerUnixForCountDown;
	}

	private static int DetermineCurrentGameSystem(BattleObject battleObj) {
		if (battleObj.IsPVPBattle) {
			return 5;
		}
		if (battleObj.IsPVPTower) {
			return 30;
		}
		if (battleObj.IsCoopBattle) {
			return 16;
		}
		if (battleObj.IsGuildBoss) {
			return 3;
		}
		if (battleObj.IsNormalBattle) {
			return 1;
		}
		return 0;
	}

	public static void verify_request(CoreGameSystem core, string base64) {
		if (core.isGuide) {
			return;
		}
		PlayerData pd = MainGameController.RunningGame.playerInfo;
		
		SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse("{}");
		json["uid"] = pd.UserID;
		json["ver"] = Config.BuildVersion;
		json["battle"] = core._currentBattle.Meta.BattleLogId;
		json["game_system"] = DetermineCurrentGameSystem(core._currentBattle).ToString();
		json["wave"] = core.Mode.wave.ToString();
		json["round"] = core.Mode.round.ToString();
		json["move"] = core.Mode.moveRound.ToString();
		json["data"] = base64;
		json["request_id"] = "R:" + core.currentMode.round + "-" + "A:" + core.currentMode.actionTotal;
		Instance.Emit("verify_request", json);
	}

	public static void verify_result(JSONObject request, bool result, int error){
		PlayerData pd = MainGameController.RunningGame.playerInfo;
		
		SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse("{}");
		json["me"] = pd.UserID;
		json["uid"] = request ["uid"].str;
		json["battle"] = request ["battle"].str;
		json["wave"] = request ["wave"].str;
		json["round"] = request ["round"].str;
		json["move"] = request ["move"].str;
		json["result"] = new SimpleJSON.JSONData(Convert.ToInt32(result));
		json["error"] = new SimpleJSON.JSONData(error);
		json ["verifyFor"] = request ["verifyFor"].str;
		json ["battleTime"] = request ["battleTime"].str;
		Instance.Emit ("verify_result", json);
	}

	public UniRx.Subject<bool> verifyResultStream = new UniRx.Subject<bool>();

	public void request_verify_result(SocketIO.SocketIOEvent e) {
		Utility.Log("[SocketIO] request_verify_result received: " + e.name + " " + e.data);

		verifyResultStream.OnNext(e.data.GetField("verify_result").b);
		verifyResultStream.OnCompleted();
		verifyResultStream.Dispose();
		verifyResultStream = new Subject<bool>();
	}

	public void OnOnlineStatusResponse(SocketIO.SocketIOEvent e) {
		var success = e.data["success"];
		string errorMsg = string.Empty;
		Utility.Log("[SocketIO] OnlineEventStatus received: " + e.name + " " + e.data);
		if ( success.ToString() == "true" ) {
			var onlineBonus = SimpleJSON.JSON.Parse (e.data["response"].ToString()) ["onlineBonusList"].AsArray.Childs.Select (x => new OnlineEventStatus (x)).ToArray ();;

			OnlineRewardManager.instance.SetOnlineDuration(onlineBonus);
		}
		else
		{
			errorMsg = e.data.GetString( "error_code" );
			Utility.ShowAlertMessageBox ("error", Localization.Get (errorMsg), Localization.Get ("close"), null, NGUIText.Alignment.Center);
		}
	}

	public void QueryOnlineEventStatus() {
		var json = SimpleJSON.JSON.Parse("{}");
		var s = ChatSocket.Instance;
		if(s.isRegistered) {
			s.Emit( "request_online_time", json );
		}
		else {
			Utility.ShowAlertMessageBox(Localization.Get("notice") ,Localization.Get("download_error_unknown"), "", 
				()=>{
					if(!ChatSocket.Instance.isRegistered)
					{
						ChatSocket.Instance.SelfDestroy();
						ChatSocket.go = null;
						ChatSocket.Instance.Register();
					}
				},NGUIText.Alignment.Center);
		}
	}

	Coroutine claimOnlineReawrd;
	IEnumerator sendClaimOnlineBonus(string eventId, int step) {
		var json = SimpleJSON.JSON.Parse("{}");
		json.Add ("event_id", eventId);
		json.Add ("step_id", step.ToString());

		var s = ChatSocket.Instance;
		if(s.isRegistered) {
			s.Emit( "get_online_bonus", json );
		}
		else {
			Utility.ShowAlertMessageBox(Localization.Get("notice") ,Localization.Get("download_error_unknown"), "", 
				()=>{
					if(!ChatSocket.Instance.isRegistered)
					{
						ChatSocket.Instance.SelfDestroy();
						ChatSocket.go = null;
						ChatSocket.Instance.Register();
					}
				},NGUIText.Alignment.Center);
		}
		
		yield return new WaitForSeconds (2.0f);
		claimOnlineReawrd = null;
	}

	public void ClaimOnlineBonus(string eventId, int step) {
		if(claimOnlineReawrd != null) return;

		claimOnlineReawrd = StartCoroutine (sendClaimOnlineBonus (eventId, step));
	}

	public void OnOnlineBonusResponse(SocketIO.SocketIOEvent e) {
		var success = e.data["success"];
		string errorMsg = string.Empty;
		Utility.Log("[SocketIO] OnlineBonus received: " + e.name + " " + e.data);
		if ( success.ToString() == "true" ) {
			try {
				var responseData = SimpleJSON.JSON.Parse (e.data["response"].ToString());
				var rewards = responseData ["reward_list"].AsArray.Childs.Select (x => new RewardData (x)).ToArray ();
				
				APIRequester.SuccessProcess(responseData, false);
				OnlineRewardManager.instance.OnGetCliamReward(responseData["event_id"].Value, responseData["next_step_id"].AsInt - 1, rewards);
			} catch( Exception error ) {
				Debug.LogError( error );
			}
		}
		else
		{
			errorMsg = e.data.GetString( "error_code" );
			Utility.ShowAlertMessageBox ("error", Localization.Get (errorMsg), Localization.Get ("close"), null, NGUIText.Alignment.Center);
		}
	}
	public Queue<SocketIOEvent> verifyRequestQueue = new Queue<SocketIOEvent>();
	Subject<DeathMatchGameInfo> startedDeathMatch;

	public void onDeathMatchVerifyRequest(SocketIO.SocketIOEvent e) {
#if UNITY_EDITOR
		Debug.Log("[SocketIO] request_death_match_verify received: " + e.name + " " + e.data);
#endif
		verifyRequestQueue.Enqueue(e);
	}

	public IObservable<DeathMatchGameInfo> DeathMatch_startBattle(string opponentId) {
		if(startedDeathMatch == null) {
			startedDeathMatch = new Subject<DeathMatchGameInfo>();
		}

		var sendJson = SimpleJSON.JSON.Parse("{}");
		sendJson.Add("opponentID", opponentId);
		sendJson.Add("userID", MainGameController.RunningGame.playerInfo.UserID);
		sendJson.Add("prefix", MainGameController.RunningGame.playerInfo.ServerPrefix);
		#if UNITY_EDITOR
		Debug.Log("[SocketIO] DeathMatch_startBattle send: " + sendJson.ToString());
		#endif
		Instance.Emit("death_match_battle_start", sendJson);

		return startedDeathMatch.AsObservable()
			.Timeout(TimeSpan.FromSeconds(60))
			.DoOnError(x => {
				Debug.Log("exception:"+x);
				if(startedDeathMatch != null) {
					startedDeathMatch.Dispose();
					startedDeathMatch = null;
				}
			});
	}

	public void onDeathMatchStartResponse(SocketIO.SocketIOEvent e) {
		var success = e.data["success"];
		string errorMsg = string.Empty;
		Utility.Log("[SocketIO] OnDeathMatchStartResponse received: " + e.name + " " + e.data);
		if (success.ToString() == "true") {
			try {
				var json = SimpleJSON.JSON.Parse (e.data["response"].ToString());
				var startInfo = new DeathMatchGameInfo(json);
				Debug.Log("receive battle start response:" + json.ToString());
				if(startedDeathMatch != null) {
					startedDeathMatch.OnNext(startInfo);
					startedDeathMatch.OnCompleted();
					startedDeathMatch = null;
				}
			}
			catch( Exception error ) {
				if(startedDeathMatch != null) {
					startedDeathMatch.OnError(error);
					startedDeathMatch.OnCompleted();
					startedDeathMatch = null;
				}
			}

		}
		else if(startedDeathMatch != null) {
			startedDeathMatch.OnError(new Exception(Localization.Get(e.data.GetString("error_code"))));
			startedDeathMatch.OnCompleted();
			startedDeathMatch = null;
		}
	}
	public System.Action onFriendAccept;
	public System.Action onFriendRemove;
	public void onAcceptFriendResponse(SocketIO.SocketIOEvent e) {
		var success = e.data["success"];
		Utility.Log("[SocketIO] OnAcceptFriend received: " + e.name + " " + e.data);
		if (success.ToString() == "true") {
			if(onFriendAccept != null)
				onFriendAccept();
		}
		else {
			var error_msg = e.data.GetString( "error_message" );
			Utility.ShowAlertMessageBox (Localization.Get ("notice"), Localization.Get (error_msg), "", null, NGUIText.Alignment.Center);
		}
	}			
	public void onRemoveFriendResponse(SocketIO.SocketIOEvent e) {
		Utility.Log("[SocketIO] OnRemoveFriend received: " + e.name + " " + e.data);
		JSONObject success = e.data["success"];
		var json = success == null ? e.data : (e.data["response"][""] ?? e.data["response"]);
		if (success.ToString() == "true") {
			if(onFriendRemove != null)
				onFriendRemove();
		}
		else {
			var error_msg = e.data.GetString( "error_code" );
			Utility.ShowAlertMessageBox (Localization.Get ("notice"), Localization.Get (error_msg), "", null, NGUIText.Alignment.Center);
		}
	}

	public void AcceptFriend(string friendId) {
		Debug.Log("Accept Friend:" + friendId);
		SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse("{}");
		json.Add("user_id", MainGameController.RunningGame.playerInfo.UserID);
		json.Add("friend_id", friendId);
		Instance.Emit("add_friend", json);
	}

	public void RemoveFriend(string friendId) {
		SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse("{}");
		json.Add("user_id", MainGameController.RunningGame.playerInfo.UserID);
		json.Add("friend_id", friendId);
		Instance.Emit("remove_friend", json);
	}


	public Queue<SocketIOEvent> normalRoundRequest = new Queue<SocketIOEvent>();
	public void request_verify(SocketIO.SocketIOEvent e) {

		Utility.Log("[SocketIO] request_verify  received: " + e.name + " " + e.data);
		normalRoundRequest.Enqueue(e);
	}


	IDisposable VerifyRoundRequest;
	IDisposable VerifyRequestScheduler;
	IDisposable ProcessRoundVerify() {
		try {
			if(normalRoundRequest.Count > 0){
				var data = normalRoundRequest.Dequeue();
				
				if(data.data["ver"].str.Equals(Config.BuildVersion)){
					var decompressed = Convert.FromBase64String(data.data["data"].str);
					var json = LZ4MessagePackSerializer.ToJson(decompressed);
					BattleValidation battleValidation = new BattleValidation();
					battleValidation.Ver = data.data["ver"].str;
					battleValidation.Uid = data.data["uid"].str;
					battleValidation.Battle = data.data["battle"].str;
					battleValidation.wave = data.data.GetInt( "wave" );
					battleValidation.round = data.data.GetInt( "round" );
					battleValidation.move = data.data.GetInt( "move" );
					battleValidation.Validate(json);

					if(!battleValidation.Passed) {
						Debug.LogWarningFormat("Is Correct:{0}", battleValidation.Passed);
						Debug.LogWarningFormat("JSON: {0}", json);
					}
					verify_result(data.data, battleValidation.Passed, (int)battleValidation.Code);
				}

				return Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(v => {
					VerifyRoundRequest = null;
				});
			}
		}
		catch {
		}
		return null;
	}

	IDisposable VerifyDeathMatchTask;
	IDisposable ProcessDeathMatchResult() {
		try {
			if(verifyRequestQueue.Count > 0) {
				var data = verifyRequestQueue.Dequeue();
				var enemyMetaInfo = SimpleJSON.JSON.Parse(data.data.ToString());

				var deathMatchInfo = new DeathMatchGameInfo(enemyMetaInfo);
				return BattleUtility.GenResult(deathMatchInfo, 0)
					.SelectMany(r => BattleUtility.GenResult(deathMatchInfo, 1).Select(r2 => new PVPMatchResult[] { r, r2 }))
					.SelectMany(results => {
						if (results.All(r => r.isWin) || results.All(r => !r.isWin)) {
							return Observable.Return(results);
						}
						else {
							return BattleUtility.GenResult(deathMatchInfo, 2).Select(r => results.Concat(new PVPMatchResult[] { r }).ToArray());
						}
					})
					// Results come on a later frame, after the caller has stored this task, so clearing it sticks.
					.ObserveOnMainThread()
					.Subscribe(allResult => {
#if UNITY_EDITOR
						Debug.LogWarningFormat("json:\r\n{0}", enemyMetaInfo.ToString(0));
						Debug.LogWarningFormat("my seed: {0}", string.Join(",", deathMatchInfo.seed.Select(x => x.ToString()).ToArray()));
#endif

						var requestData = SimpleJSON.JSON.Parse("{}");
						requestData["battleTime"] = new SimpleJSON.JSONData(data.data["battleTime"].str);
						requestData["groupID"] = new SimpleJSON.JSONData(data.data["groupID"].str);
						requestData["season"] = new SimpleJSON.JSONData(data.data["season"].str);
						requestData["userID"] = new SimpleJSON.JSONData(data.data["user"]["user_id"].str);
						requestData["opponentID"] = new SimpleJSON.JSONData(data.data["opponent"]["user_id"].str);
						requestData["verifyFor"] = new SimpleJSON.JSONData(data.data["verifyFor"].str);
						var seedArray = new SimpleJSON.JSONArray();
						foreach(var seed in deathMatchInfo.seed) {
							seedArray.Add(new SimpleJSON.JSONData(seed));
						}
						requestData["battleSeed"] = seedArray;
						// win by round
						requestData["generalResult"] = new SimpleJSON.JSONData( allResult.Where(x => x.isWin).Count() >= 2 ? 1 : 0);
						var resultArray = new SimpleJSON.JSONArray();
						var battleRoundArray = new SimpleJSON.JSONArray();
						var playerDamageArray = new SimpleJSON.JSONArray();
						var enemyDamageArray = new SimpleJSON.JSONArray();
						for(int i=0; i<3; i++ ) {
							if( i < allResult.Length ) {
								resultArray.Add(new SimpleJSON.JSONData( allResult[i].isWin ? 1 : 0 ));
								battleRoundArray.Add(new SimpleJSON.JSONData(allResult[i].RoundPass));
								playerDamageArray.Add(new SimpleJSON.JSONData(allResult[i].PlayerDamageDeal));
								enemyDamageArray.Add(new SimpleJSON.JSONData(allResult[i].EnemyDamageDeal));
							} else {
								resultArray.Add(new SimpleJSON.JSONData(2));
								battleRoundArray.Add(new SimpleJSON.JSONData(0));
								playerDamageArray.Add(new SimpleJSON.JSONData(0));
								enemyDamageArray.Add(new SimpleJSON.JSONData(0));
							}
						}
						requestData["result"] = resultArray;
						requestData["battleRound"] = battleRoundArray;
						requestData["playerDamageDeal"] = playerDamageArray;
						requestData["enemyDamageDeal"] = enemyDamageArray;
						requestData["ver"] = Config.BuildVersion;
						Instance.Emit("verify_death_match_result", requestData);
						VerifyDeathMatchTask = null;
					}, ex => {
						VerifyDeathMatchTask = null;
					}, () => {
						VerifyDeathMatchTask = null;
					});
			}
		}
		catch {
		}
		return null;
	}

	public void OnRequestPVPResult(SocketIO.SocketIOEvent e) {
		Utility.Log("[SocketIO] Receive On Request PVP Result");
		PVP_Result_Queue.Enqueue(e);
	}
	public Queue<SocketIOEvent> PVP_Result_Queue = new Queue<SocketIOEvent>();

	IDisposable PVPResultTask;
	public void ProcessRequestOfPVPResult() {
		if(PVPResultTask != null) return;

		if(PVP_Result_Queue.Count > 0) {
			var data = PVP_Result_Queue.Dequeue();
			var base64data = SimpleJSON.JSON.Parse(data.data.ToString());

			var uid = base64data["userID"].Value.ToString();
			var battleLogId = base64data["battleLogID"].Value.ToString();
			var verifyFor = base64data["verifyFor"].Value.ToString();
			var battleTime = base64data["battleTime"].Value.ToString();
			var roundLimit = int.Parse(base64data["roundLimit"].Value.ToString());
			var base64 = base64data["e"].Value.ToString();
			var seed = base64data["battleSeed"].Value.ToString();

			BattleUtility.ConvertEncryptStringToPVPStartAsync(base64, seed, roundLimit).Subscribe(matchInfo => {
#if UNITY_EDITOR
				Utility.Log("OnRequestPVPResult seed:" + string.Join(",", matchInfo.seed.Select(x => x.ToString()).ToArray()));
#endif
				PVPResultTask = BattleUtility.GenPVPResult(matchInfo)
					.CatchIgnore()
					// Results come on a later frame, after PVPResultTask is stored, so clearing it sticks.
					.ObserveOnMainThread()
					.Subscribe(result => {
						var json = SimpleJSON.JSON.Parse("{}");
						json["userID"] = uid;
						json["battleLogID"] = battleLogId;
						json["battleTime"] = battleTime;
						json["isWin"] = new SimpleJSON.JSONData(result.isWin);
						json["verifyFor"] = verifyFor;
						json["roundLimit"] = roundLimit.ToString();
						json["e"] = result.pvpEndData;
						Instance.Emit("verify_pvp_match_result", json);
#if UNITY_EDITOR
						Utility.Log("Verify Result:" + json.ToString());
#endif
						PVPResultTask = null;
					}, () => {
						PVPResultTask = null;
					});
			});
		}
	}

	Subject<BattleUtility.PVPBattleEnd> PVPBattleInfo = null;

	public IObservable<BattleUtility.PVPBattleEnd> StartPVPBattle(SimpleJSON.JSONNode data) {
		if (PVPBattleInfo != null) {
			var subject = new Subject<BattleUtility.PVPBattleEnd>();
			subject.OnError(new Exception(Localization.Get("pvp already started")));
			return subject.AsObservable();
		}
		PVPBattleInfo = new Subject<BattleUtility.PVPBattleEnd>();
#if UNITY_EDITOR
		Utility.Log("Request PVP Start:" + data.ToString());
#endif
		Instance.Emit("pvp_march_battle_start", data);
		return PVPBattleInfo
			.AsObservable()
			.Timeout(TimeSpan.FromSeconds(30))
			.DoOnError(x => {
				PVPBattleInfo = null;
			});
	}

	private void OnPVPRequestResult(SocketIO.SocketIOEvent e) {
		try {
			if(PVPBattleInfo != null) {
				var success = e.data["success"];
				if( success.ToString() == "true" ) {
					var b64 = e.data["response"];
					var content = b64["e"].str;
					PVPBattleInfo.OnNext(new BattleUtility.PVPBattleEnd(b64 , b64["e"].str));
					PVPBattleInfo.OnCompleted();
					PVPBattleInfo = null;
				} else {
					var error_code = e.data["error_code"].ToString();
					var error_message = e.data["error_message"].ToString();
					PVPBattleInfo.OnError(new Exception(error_message));
					PVPBattleInfo.OnCompleted();
					PVPBattleInfo = null;
				}
			}
		}
		catch(Exception error) {
			Debug.Log("exception: " + error.Message);
		}
	}

}
