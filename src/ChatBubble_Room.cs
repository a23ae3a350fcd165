/*
 * Builds a room chat bubble from a stored JSON log entry or a live socket message. Each path fills
 * the name, time and leader-pet icon, then saySomething starts resizeBubble. That coroutine waits
 * frames for NGUI to measure the text, clamps the width, and lays the bubble out by side. Other
 * players' bubbles show the icon and name; the player's own bubbles hide them. Guild events fill a
 * system label instead. The stored sender and pet ids feed ShowAddFriendPopup and addFD.
 */
using LitJson;
using System.Collections;
using UnityEngine;

public class ChatBubble_Room : MonoBehaviour
{
	/// <summary>
	/// resizeBubble wraps text wider than 350 and widens text narrower than 50.
	/// </summary>
	private const int maxWidth = 350;
	private const int minWidth = 50;
	private const int minHeight = 0;

	public int chatID = -1;
	private Color myMsgColor = new Color(168.0f / 255.0f, 231.0f / 255.0f, 228.0f / 255.0f);
	private Color theirsMsgColor = Color.white;
	private string _senderId = string.Empty;
	/// <summary>
	/// The sender's leader pet id, used for the icon and passed to the add-friend popup.
	/// </summary>
	private string petID = string.Empty;

	[Header("Bubble Elements")]
	[SerializeField]
	protected UISprite bubble_body;
	[SerializeField]
	protected UISprite buddle_tail;
	[SerializeField]
	protected UILabel lb_msg;
	[SerializeField]
	protected UILabel lb_name;
	[SerializeField]
	protected UILabel lb_time;

	[SerializeField]
	private UIWidget chatIconContainer;

	[SerializeField]
	private UITexture iconImage;

	public bool isReady;
	private bool isEmoji;

	[Header("Guild Manage Message Element")]
	[SerializeField]
	private UILabel lb_systemMsg;
	
	[Header("Font")]
    [SerializeField]
    private UIFont emojiFont;

	public enum BubbleSide
	{
		Player,
		Others
	}

	public BubbleSide side;

	protected System.DateTime logDate;

	/// <summary>
	/// The text of the displayed message.
	/// </summary>
	public string message
	{
		get { return lb_msg.text; }
	}

	public string senderName
	{
		get { return lb_name.text; }
	}

	private void Awake()
	{
		if (lb_msg != null)
		{
			// Free resizing lets the width follow the text for measuring. The off-screen position
			// hides the text until the layout step places it.
			lb_msg.overflowMethod = UILabel.Overflow.ResizeFreely;
			lb_msg.transform.localPosition = new Vector3(-1000, -1000);
		}

		if (chatIconContainer != null)
			chatIconContainer.gameObject.SetActive(false);

		if (lb_name != null)
			lb_name.gameObject.SetActive(false);
	}
	
	public void setupBubble(SimpleJSON.JSONNode node)
	{
		// Nodes without action_id are ignored, and isReady stays false.
		if (node["action_id"] != null)
		{

			chatID = node["log_id"].AsInt;
			var senderName = node["sender_name"].Value;
			var targetName = node["target_name"].Value;
			var logDateL = node["log_date"].AsLong;
			logDate = Utility.UnixtimeToDateTime(logDateL, true);
			var nowDate = GameTime.Instance.ServerTime;

			if (node["action_id"].AsInt == (int)GActionType.SEND_MESSSAGE)
			{
				// The bubble is the player's own when the sender id matches the local UserID.
				side = node["user_id_sender"].Value.Equals(MainGameController.RunningGame.playerInfo.UserID) ? BubbleSide.Player : BubbleSide.Others;

				_senderId = node["user_id_sender"].Value;

				setIconImage(node["sender_leader_pet"].Value);

				petID = node["sender_leader_pet"].Value;

				var message = node["message"].Value;

                string position = "";
                // Ranks 1 and 2 add a colored title; any other value adds nothing.
                if (node["sender_position"].AsInt == 1)//代表該訊息發送者是會長
                {
                    position = string.Format(" [9DE308FF]({0})[-]", Localization.Get("president"));
                }
                else if (node["sender_position"].AsInt == 2)//代表該訊息發送者是副會長
                {
                    position = string.Format(" [9DE308FF]({0})[-]", Localization.Get("vicePresident"));
                }
                lb_name.text =  senderName + position;

				string dayText = string.Empty;

				// Compares calendar days: 23:50 seen at 00:10 counts as lastDay. Older dates or
				// future dates use chat_day.
				if ((nowDate.Date - logDate.Date).Days == 0)
				{
					dayText = Localization.Get("Today");
				}
				else if ((nowDate.Date - logDate.Date).Days == 1)
				{
					dayText = Localization.Get("lastDay");
				}
				else
				{
					dayText = Localization.Format("chat_day", logDate);
				}
				lb_time.text = dayText + Utility.newLine + Localization.Format("chat_time", logDate);

				saySomething(message);
			}
			else
			{
				if (lb_systemMsg != null)
				{
					// System entries clear the sender and pet ids because no player sent them.
					_senderId = string.Empty;
					petID = string.Empty;
					int actionID = node["action_id"].AsInt;
					// These two codes are skipped, so isReady stays false.
					if (actionID != (int)ServerTranslateCode.GUILD_ALTER_INFO_SUCCESS && actionID != (int)ServerTranslateCode.GUILD_ALTER_INFO_FAILD)
					{
						string sysMsgTemp = "";
						string sysMsg = "";

						// The id is padded to two digits, so 7 gives Action_ID_07.
						sysMsgTemp = Localization.Get("Action_ID_" + actionID.ToString("D2"));

						// Each case fills the placeholders in its own order: promote passes sender
						// then target, and dismiss passes target then sender. An unlisted id
						// leaves the label empty.
						switch (actionID)
						{
							case (int)GActionType.JOIN_GUILD:
								sysMsg = string.Format(sysMsgTemp, logDate.ToShortDateString());
								break;
							case (int)GActionType.GUILD_MEMBER_APPLICATION:
								sysMsg = string.Format(sysMsgTemp, targetName);
								break;
							case (int)GActionType.GUILD_MEMBER_APPROVE: //送出申請需求公會玩家 動態訊息
								sysMsg = string.Format(sysMsgTemp, senderName);
								break;
							case (int)GActionType.GUILD_MEMBER_REJECT:  //送出申請需求公會玩家 動態訊息
								sysMsg = string.Format(sysMsgTemp, targetName);
								break;
							case (int)GActionType.MEMBER_KICKED:
								sysMsg = string.Format(sysMsgTemp, targetName);  
								break;
							case (int)GActionType.MEMBER_PROMOTE:
								sysMsg = string.Format(sysMsgTemp, senderName, targetName);
								break;
							case (int)GActionType.MEMBER_DISMISS:
								sysMsg = string.Format(sysMsgTemp, targetName, senderName);
								break;
						}
						lb_systemMsg.text = sysMsg;

						// Text wider than 570 is capped at 570 by 52 and shrunk to fit.
						if (lb_systemMsg.width > 570)
						{
							lb_systemMsg.overflowMethod = UILabel.Overflow.ShrinkContent;
							lb_systemMsg.width = 570;
							lb_systemMsg.height = 52;
							lb_systemMsg.spacingY = 2;
						}
						isReady = true;
					}
				}
			}
		}

	}
	#region socket
	public void SetupBubble(ChatSocket.ChatMessage chatMessage)
	{
		side = chatMessage.uid.Equals(MainGameController.RunningGame.playerInfo.UserID) ? BubbleSide.Player : BubbleSide.Others;
		_senderId = chatMessage.uid;
		petID = chatMessage.leaderPetId;

		setIconImage(chatMessage.leaderPetId);

		var message = chatMessage.message;

		logDate = chatMessage.time;
		var nowDate = GameTime.Instance.ServerTime;

		// The socket path uses the local player's own name, and no rank title.
		if (side == BubbleSide.Player)
		{
			lb_name.text = MainGameController.RunningGame.playerInfo.PlayerName;
		}
		else
		{
			lb_name.text = chatMessage.who;
		}

		string dayText = string.Empty;

		if ((nowDate.Date - logDate.Date).Days == 0)
		{
			dayText = Localization.Get("Today");
		}
		else if ((nowDate.Date - logDate.Date).Days == 1)
		{
			dayText = Localization.Get("lastDay");
		}
		else
		{
			dayText = Localization.Format("chat_day", logDate);
		}
		// The hour is unpadded and the minutes have two digits, for example 9:05.
		lb_time.text = dayText + Utility.newLine + logDate.Hour + ":" + logDate.Minute.ToString ("D2");

		saySomething(message);
	}

	protected void saySomething(string msg)
	{
		// Emoji messages use size 60 and later drop the box and tail.
		isEmoji = UIEmojiLabel.HasEmoji(msg);

		lb_msg.fontSize = isEmoji ? 60 : 26;
		lb_msg.overflowMethod = UILabel.Overflow.ResizeFreely;

		lb_msg.text = msg;
		StartCoroutine(resizeBubble());
	}

	protected IEnumerator resizeBubble()
	{
		// Waits a frame so the label has resized before its width is read.
		yield return new WaitForEndOfFrame();

		// A width of 350 or more switches to ResizeHeight and fixes the width at 350, so text
		// wraps downward. A width under 50 is raised to 50, and anything between is kept.
		if (lb_msg.width >= maxWidth)
		{
			lb_msg.overflowMethod = UILabel.Overflow.ResizeHeight;
			yield return new WaitForEndOfFrame();
			lb_msg.width = maxWidth;
		}
		else if (lb_msg.width < minWidth)
		{
			lb_msg.overflowMethod = UILabel.Overflow.ResizeFreely;
			yield return new WaitForEndOfFrame();
			lb_msg.height = minHeight;
			lb_msg.width = minWidth;

		}

		yield return new WaitForEndOfFrame();

		bubble_body.gameObject.SetActive(!isEmoji);
		buddle_tail.gameObject.SetActive(!isEmoji);

		if (side == BubbleSide.Player)
		{
			// The tail overlaps the top-right corner by 6: body 200 and tail 20 give 104.
			buddle_tail.transform.localPosition = new Vector3((bubble_body.width / 2) + (buddle_tail.width / 2) - 6, (bubble_body.height / 2), 0);
			buddle_tail.flip = UIBasicSprite.Flip.Nothing;
			bubble_body.spriteName = "UI_ChatBox_01";

			yield return new WaitForEndOfFrame();

			// Holds the label's right edge at x = 252; w 350 gives 77.
			lb_msg.transform.localPosition = new Vector3((282 - (lb_msg.width / 2) - 30), 0, 0);

			lb_time.leftAnchor.relative = 0;
			lb_time.leftAnchor.absolute = -100;
			lb_time.rightAnchor.relative = 0;
			lb_time.rightAnchor.absolute = 0;
			lb_time.bottomAnchor.absolute = isEmoji ? 30 : 15;
			lb_time.UpdateAnchors();

			lb_time.alignment = NGUIText.Alignment.Right;

			// The player's own bubbles show neither the icon nor the name.
			chatIconContainer.gameObject.SetActive(false);
			lb_name.gameObject.SetActive(false);
		}
		else if (side == BubbleSide.Others)
		{
			// Mirrors the player case on the left, with the tail flipped and 7 lower.
			buddle_tail.transform.localPosition = new Vector3(-(bubble_body.width / 2) - (buddle_tail.width / 2) + 6, (bubble_body.height / 2) - 7, 0);
			buddle_tail.flip = UIBasicSprite.Flip.Horizontally;
			bubble_body.spriteName = "UI_ChatBox_02";

			yield return new WaitForEndOfFrame();
			// Puts the label's left edge 75 right of the icon container. With the icon at -250 and
			// w 100, x is -125 and the edge is -175.
			lb_msg.transform.localPosition = new Vector3(chatIconContainer.transform.localPosition.x + 40 + lb_msg.width / 2 + 35, 0, 0);

			chatIconContainer.gameObject.SetActive (true);
			lb_name.gameObject.SetActive(true);

			// Places the time in a strip 100 wide past the target's right edge, aligned left, and
			// lifts it 30 for emoji bubbles.
			lb_time.leftAnchor.relative = 1;
			lb_time.leftAnchor.absolute = 0;
			lb_time.rightAnchor.relative = 1;
			lb_time.rightAnchor.absolute = 100;
			lb_time.bottomAnchor.absolute = isEmoji ? 30 : 15;
			lb_time.UpdateAnchors();

			lb_time.alignment = NGUIText.Alignment.Left;
		}

		yield return new WaitForEndOfFrame();

		// Becomes true only once layout has finished.
		isReady = true;
	}

	protected void setIconImage(string PetID)
	{
		// An empty id leaves whatever texture the icon already had.
		if (PetID != "")
		{
			iconImage.mainTexture = AssetsManager.CreatePetIconSpriteWithPetId(PetID, -1, true);
		}
	}

	public void ShowAddFriendPopup()
	{
		// While the friend system is blocked, only its tip is shown.
		if (MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.Friend))
		{
			PopupAlert.ShowAlertMessage(MainGameController.RunningGame.dict_blockSysGuide[GameSystemBlocker.BlockedSystemType.Friend].Tips, 2f, "eb3b1e", PopupAlertType.GenericButton);
			return;
		}


		// Already a friend: the alert text drops its "(10000)" tag and no popup opens.
		if (MainGameController.RunningGame.playerInfo.FriendIDList.Contains(_senderId)) {
			PopupAlert.ShowAlertMessage(Localization.Get("10000_ALREADY_FRIEND").Replace("(10000)",string.Empty), 2f, "eb3b1e", PopupAlertType.GenericButton);
			return;
		}
		// Loads the confirmation prefab from Resources for each request.
		var addFDPopup = Instantiate(Resources.Load("Prefabs/PuzzleGame/Result/AddFDConfirmPopup") as GameObject);

		addFDPopup.transform.parent = MainGameController.RunningGame.pageManager._currentDisplayConetentLayer.transform;

		addFDPopup.transform.localPosition = new Vector3(0, 0, -100);

		// Scale is reset after reparenting so the popup shows at its full size.
		addFDPopup.transform.localScale = Vector3.one;

		var addFDController = addFDPopup.GetComponent<AddFDPopup>();

		if (addFDController != null)
		{
			// The name may include the rank title markup, and addFD runs when the player confirms.
			addFDController.importPlayerData(lb_name.text, petID, addFD);
		}
	}

	/// <summary>
	/// Sends the request for the stored sender id and ignores the passed data.
	/// </summary>
	private void addFD(TeamateData sender)
	{
		Hashtable hashUidToken = new Hashtable();
		hashUidToken.Add("user_id", _senderId);
		APIRequest request = new APIRequest(APIPath.AddFdRequest, NetworkHandler.HTTP_METHOD_POST, hashUidToken);
		request.dontShowDataOutOfSync = true;
		// Every callback hides this indicator, so it never stays up. Only the third callback, when
		// its reply carries friend_id, forwards that id to the chat socket.
		Utility.showLoadingIndicator(false, 0.5f);
		APIRequester.Instance.SendAPIRequestWithResponse(request,
			(responseJSONNode) =>
			{
				Utility.hideHalfLoadingIndicator();
			},
			(www, apiError) =>
			{
				Utility.hideHalfLoadingIndicator();
			},
			(json) =>
			{
				Utility.hideHalfLoadingIndicator();
				if (json["friend_id"] != null)
				{
					ChatSocket.Instance.AcceptFriend((string)json["friend_id"]);
				}
			}, 10f, false);
	}
	#endregion
}
