using UnityEngine;

/// <summary>
/// The lobby / world chat page that the nav bar's chat button opens. chatType picks the channel;
/// isLobbyRoom tells ChatSocket that world messages arrive here.
/// </summary>
public class ChatRoomPage : PageControllerBase
{
    public static ChatRoomPage instance;

    public ChatSocket.ChatType chatType = ChatSocket.ChatType.LobbyChat;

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
        if (instance == this)
        {
            instance = null;
        }
    }
}
