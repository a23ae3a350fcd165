using UnityEngine;

/// <summary>
/// The lobby / world chat page that the chat hub opens. chatType picks the channel; isLobbyRoom
/// tells ChatSocket that world messages arrive here. The channel's messages, those kept and each
/// one said or heard while the page is open, are shown as bubbles; its input sends over the chat
/// socket.
/// </summary>
public class ChatRoomPage : PageControllerBase
{
    public static ChatRoomPage instance;

    public ChatSocket.ChatType chatType = ChatSocket.ChatType.LobbyChat;
    public UITable table;
    public GameObject chatBubblePrefab;
    [SerializeField]
    private MessagerControllerPanel messager;

    public bool isLobbyRoom
    {
        get { return chatType == ChatSocket.ChatType.LobbyChat || chatType == ChatSocket.ChatType.GlobalChat; }
    }

    public override void pageSignature()
    {
        signature = PageSignature.ChatTamplatePage;
    }

    public override void Awake()
    {
        instance = this;
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
        Title = Localization.Get("chatroom");
        messager.DisplayModeUpdate(chatType == ChatSocket.ChatType.GlobalChat ? MessagerControllerPanel.DisplayMode.Global : MessagerControllerPanel.DisplayMode.Lobby);
        ChatSocket.Instance.Register();
        foreach (ChatSocket.ChatMessage message in ChatSocket.Get(chatType))
        {
            AddBubble(message);
        }
        ChatSocket.Instance[chatType].handle.AddListener(AddBubble);
    }

    /// <summary>A message shows once its channel holds it: a world message the server sends back, not the one just typed.</summary>
    void AddBubble(ChatSocket.ChatMessage message)
    {
        if (!ChatSocket.Get(chatType).Contains(message))
        {
            return;
        }
        ChatBubble_Room bubble = Instantiate(chatBubblePrefab).GetComponent<ChatBubble_Room>();
        bubble.transform.parent = table.transform;
        bubble.transform.localScale = Vector3.one;
        bubble.SetupBubble(message);
        table.Reposition();
    }

    public override void didDisappear()
    {
        base.didDisappear();
        if (NavBar.Instance != null)
        {
            NavBar.Instance.ShowChatButton(true, false);
        }
    }

    void OnDestroy()
    {
        ChatSocket.Instance[chatType].handle.RemoveListener(AddBubble);
        if (instance == this)
        {
            instance = null;
        }
    }
}
