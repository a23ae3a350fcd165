/*
 * Fetches the player's friend list when the page appears, shows it in a pooled scroll list ordered
 * by unread messages, pinning and last message time, and lets the user pick one friend to chat
 * with. The chosen friend's ID is kept in ChatSocket.Instance.targetFriendUserId, which the cells,
 * the sort and the history lookup all read. Picking a friend or receiving a message for them
 * rebuilds the bubble table from ChatSocket's stored messages through one restartable coroutine. A
 * callback set on MainSceneController after the list loads drives those refreshes, and OnDisable
 * removes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class PrivateChatRoomPage : PageControllerBase {

	public static PrivateChatRoomPage instance;
	public UILabel nameLabel;
	public UILabel friendCountLabel;
	[SerializeField]
	private  UIScrollView scrollView;
	[SerializeField]
	private  UITable table;
	[SerializeField]
	private  UIProgressBar progressBar;
	public UIScrollModule friendScrollView;
	public UIProgressBar friendProgressBar;

	[SerializeField]
	private  GameObject chatBubblePrefab;
	[SerializeField]
	private  GameObject manageMessagePrefab;
	/// <summary>The input that sends to the chosen friend over the chat socket.</summary>
	[SerializeField]
	private MessagerControllerPanel messager;
	/// <summary>
	/// Bubbles in the same order as the stored messages, so bubble i is compared with message i
	/// when the history is rebuilt.
	/// </summary>
	List<ChatBubble_Private> bubbleList = new List<ChatBubble_Private>();
	/// <summary>
	/// Holds TeamateData entries typed as object so the list can be passed to the scroll module.
	/// </summary>
	List<object> friendDataList = new List<object>();
	public ChatSocket.ChatType chatType = ChatSocket.ChatType.FriendChat;
	/// <summary>
	/// Running counter used only to give each new bubble object a distinct name.
	/// </summary>
	public int index = 0;
	public int currentChatID = -1;
	/// <summary>
	/// Lets the render order be raised once, on the first didAppear only.
	/// </summary>
	public bool isFirstTime = true;

	#region pagectrl
		public override void pageSignature () 
		{
			signature = PageSignature.GuildChatRoomPage;
		}

		void Awake () {
			// Awake sets the static instance and didDisappear clears it.
			instance = this;
		}

		void Start()
		{
			Title = Localization.Get("private_chatroom");
			PlayerData data = MainGameController.RunningGame.playerInfo;
			destroyWhenPop = true;
			messager.DisplayModeUpdate(MessagerControllerPanel.DisplayMode.Private);
		}

		void OnDestroy() 
		{
		}

		protected override IEnumerator loading()
		{
			yield break;
		}

		public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
		{
		}

		public void ClearBubbleList () {
			// GetComponentsInChildren also returns the table's own transform, which must be kept,
			// and all deeper descendants, not just direct children.
			foreach (Transform child in table.GetComponentsInChildren<Transform>()) {
				if (child != table.transform) {
					Destroy (child.gameObject);
				}
			}
			// Destroy is deferred to the end of the frame, so the list is cleared now to keep
			// later rebuilds from reusing dying bubbles.
			bubbleList.Clear ();
		}

		public override void didDisappear()
		{
			base.didDisappear ();
			instance = null;
		}

		public override void didAppear ()
		{
			// reset bubble scroll, so user will watch in first time
			ClearBubbleList  ();
			SetUpFriendList ();
			// Clears these two MainSceneController callbacks while this page is shown.
			MainSceneController.Instance.ReceviceCallBack = MainSceneController.Instance.TalkCallBack = null;

			if (isFirstTime) {
				Utility.AddRenderOrder (gameObject, 10);
				isFirstTime = !isFirstTime;
			}
		}

		public void SetUpFriendList(){
			Utility.showLoadingIndicator (false, 0.5f);
			// The pool is set up before the request so the scroll list is ready when the data
			// arrives.
			StartCoroutine (friendScrollView.initPool (9, UpdateFriendCell, 1));

			APIRequest.APICall (
				path: APIPath.AddedFdList,
				method: NetworkHandler.HTTP_METHOD_GET,
				data: null,
				callback: response => {
					Utility.hideHalfLoadingIndicator();
					if (response ["fd_list"] != null) {
						// Emptied before refilling so the ID list matches the server response
						// exactly.
						MainGameController.RunningGame.playerInfo.FriendIDList.Clear();
						friendCountLabel.text = MainGameController.RunningGame.playerInfo.CurrentFriendCount.ToString () + "/" + MainGameController.RunningGame.playerInfo.FriendLimit.ToString ();

						if (response != null) {
							friendDataList = new List<object>();

							foreach(var data in response ["fd_list"].AsArray){
								TeamateData teamate = PlayerDataManager.Manager.AddPlayer (data);
								if (teamate.LeaderPetData != null) {
									object _teamate = teamate;
									// Only friends with leader pet data are displayed, but every
									// returned friend's ID still goes into FriendIDList.
									friendDataList.Add (_teamate);
								}
								MainGameController.RunningGame.playerInfo.FriendIDList.Add (teamate.UserID);
							}
							(ChatSocket.Instance.SwitchChannel (ChatSocket.ChatType.FriendChat) as ChatSocket.ChatChannel.Friend).CheckUnUseNotice (friendDataList);
							friendDataList.Sort (SortFriend);
							if (friendDataList.Count > 0) {
								// An empty result leaves the scroll list's previous data
								// untouched.
								friendScrollView.SetDataList (friendDataList);
							}

							MainSceneController.Instance.ReceviceFriendChatCallBack = (senderId , error)=>{
								// Any non-empty error shows an alert and stops the handler, so no
								// history or list refresh happens for it.
								if(error != string.Empty){
									switch (error){
									case "280050":
										Utility.ShowAlertMessageBox(Localization.Get("notice") , Localization.Get("chat_message_over_limit"));
										break;
										case"280005":
										Utility.ShowAlertMessageBox(Localization.Get("notice") , Localization.Get("chat_channel_not_found") , "" , ()=>{
											// For "280005" the target is cleared and the whole
											// friend list is fetched again once the alert is
											// closed.
											SelectFriend(null);
											SetUpFriendList ();
										});
										break;
									default:
										Utility.ShowAlertMessageBox(Localization.Get("notice") , Localization.Get("download_error_unknown"));
										break;
									}
									return;
								}

								// A message from the current target or from the player rebuilds
								// the open history; a message from anyone else only re-sorts the
								// list, which moves a sender with new messages toward the top.
								if(ChatSocket.Instance.targetFriendUserId == senderId || MainGameController.RunningGame.playerInfo.UserID == senderId){
									SetUpHistory();

									// Re-sorting is skipped when the current target is already
									// first in the list.
									if(ChatSocket.Instance.targetFriendUserId != (friendDataList.First () as TeamateData).UserID){
										friendScrollView.dataList.Sort (SortFriend);
										friendScrollView.RefreshDisplayData();
									}
								}else{
									friendScrollView.dataList.Sort (SortFriend);
									friendScrollView.RefreshDisplayData();
								}
							};
						}
					}
				},
				onFailCallback: () => {
					Utility.hideHalfLoadingIndicator();
								
				});
		}

		public void UpdateFriendCell(GameObject go, object data){
			ChatFriendCell friendCell = go.GetComponent<ChatFriendCell> ();
			friendCell.Setup (data as TeamateData , SelectFriend);
			// The arrow is shown only on the cell of the friend currently being chatted with.
			if(friendCell.selectedArrow != null)
			friendCell.selectedArrow.SetActive (friendCell.friendData.UserID == ChatSocket.Instance.targetFriendUserId);
		}

		public void SelectFriend(TeamateData friend){
			// Every pooled cell's arrow is cleared first, including when the same friend is chosen
			// again.
			foreach(GameObject ele in friendScrollView.elementPool){
				ChatFriendCell friendCell = ele.GetComponent<ChatFriendCell> ();
				if(friendCell.selectedArrow != null)
					friendCell.selectedArrow.SetActive (false);
			}

			if(friend == null){
				ChatSocket.Instance.targetFriendUserId = nameLabel.text =  string.Empty;
				ClearBubbleList();
				return;
			}

			// Choosing the current target again returns early, so the history is not rebuilt.
			if (ChatSocket.Instance.targetFriendUserId == friend.UserID) {
				return;
			}
			ChatSocket.Instance.targetFriendUserId = friend.UserID;
			ClearBubbleList();
			nameLabel.text = friend.PlayerName;
			SetUpHistory ();
		}

		public int SortFriend(object a , object b){
			TeamateData A = a as TeamateData;
			TeamateData B = b as TeamateData;
			var chatChannel = ChatSocket.Instance.SwitchChannel (ChatSocket.ChatType.FriendChat) as ChatSocket.ChatChannel.Friend;
			bool haveNewA = chatChannel.HadNewMessage(A.UserID);
			bool haveNewB = chatChannel.HadNewMessage (B.UserID);
			double msgTimeA = chatChannel.GetLastMsgTime(A.UserID);
			double msgTimeB =  chatChannel.GetLastMsgTime (B.UserID);
			// Scaled by 10 so that last message time outweighs the UserID tiebreak. Example: A at
			// time 200, B at 100 gives -1 * 10 = -10, and adding the UserID comparison keeps it
			// negative, so A sorts first. Equal times give 0, leaving only the UserID comparison.
			int retA = msgTimeB.CompareTo (msgTimeA) * 10;

			// Friends with unread messages come first, whatever their pin state or time.
			if(haveNewA && !haveNewB) return -1;
			if(!haveNewA && haveNewB) return 1;
			if(A.chatSortTop == B.chatSortTop)
				return retA + A.UserID.CompareTo(B.UserID);
			// If only one of them is pinned with chatSortTop, that one comes first.
			if (A.chatSortTop && !B.chatSortTop) {
				return -1;
			} else if(!A.chatSortTop && B.chatSortTop) {
				return 1;
			} else {
				return 0;
			}
		}

		IEnumerator _setHistoryCoroutine;
		public void SetUpHistory()
		{
			// Any rebuild already running is stopped, so only one coroutine ever adds bubbles to
			// the table.
			if(_setHistoryCoroutine != null)
				StopCoroutine(_setHistoryCoroutine);
			_setHistoryCoroutine = setupHistory();
			StartCoroutine(_setHistoryCoroutine);
		}

		public IEnumerator setupHistory()
		{
			// int.MaxValue asks for the full stored history with the current target; no history
			// leaves the table unchanged.
			List<ChatSocket.ChatMessage> messages = ChatSocket.Find (chatType ,ChatSocket.Instance.targetFriendUserId , int.MaxValue );
			if (messages != null) {
					Utility.showLoadingIndicator(false, 0.5f);
				if (messages.Count > 0 && bubbleList.Count == messages.Count) {  // the bubble is all in.
					// remove first bubble to prevent from keeping too many bubbles.
					var firstbubbleGo = bubbleList[0].gameObject;
					bubbleList.RemoveAt (0);
					Destroy (firstbubbleGo);
				}

				// After the removal above, the remaining bubbles are matched to messages by
				// position, and any whose sender or text differs is set up again; new bubbles are
				// made only for positions past the end of bubbleList.
				if(messages.Count > bubbleList.Count){
					for (int i = 0; i < messages.Count; ++i) {
						ChatSocket.ChatMessage curMsg = messages [i];
						if (i >= bubbleList.Count) {
							GameObject bubbleGo = Instantiate (chatBubblePrefab) as GameObject;
							bubbleGo.name = "chatBubble_" + index;
							++index;
							if (bubbleGo != null) {
								// New bubbles are placed far off screen until table.Reposition
								// gives them their real place.
								bubbleGo.transform.localPosition = new Vector3 (-5000, -5000, 0);
								ChatBubble_Private bubble = bubbleGo.GetComponent<ChatBubble_Private> ();
								if (bubble != null) {
									bubble.SetupBubble (curMsg);
									bubbleList.Add (bubble);
									bubble.transform.parent = table.transform;
									bubble.transform.localPosition = new Vector3 (-5000, -5000, 0);
									bubble.transform.localScale = Vector3.one;
								}
							}
						} else {
							ChatBubble_Private bubble = bubbleList [i];
							if (bubble.senderName != curMsg.who || bubble.message != curMsg.message) {
								bubble.SetupBubble (curMsg);
							}
						}
					}
				}
				if (bubbleList != null && bubbleList.Count > 0) {
					for (int i = 0; i < bubbleList.Count; i++) {
						// Waits one frame at a time until each bubble reports isReady, so the
						// table is laid out only once every bubble is ready.
						while (!bubbleList [i].isReady) {
							yield return new WaitForEndOfFrame ();
						}
					}
				}
				table.Reposition ();
				scrollView.ResetPosition ();
				// Turning the scroll view off and on again triggers its OnDisable and OnEnable
				// after the layout change.
				scrollView.gameObject.SetActive (false);
				scrollView.gameObject.SetActive (true);
				// Sets the bar to 1, its end value, after the rebuild.
				progressBar.value = 1;

				Utility.hideHalfLoadingIndicator();
			}
		}
			
		void OnEnable(){
			nameLabel.text = string.Empty;
			nameLabel.transform.localScale = Vector3.one;
			nameLabel.gameObject.SetActive (true);
		}

		void OnDisable(){
			// Clearing the target and the callback stops incoming friend messages from rebuilding
			// this page while it is disabled.
			ChatSocket.Instance.targetFriendUserId = string.Empty;
			MainSceneController.Instance.ReceviceFriendChatCallBack = null;
			nameLabel.gameObject.SetActive (false);
		}
	#endregion
}
