using UnityEngine;

/// <summary>
/// The chat hub the nav bar opens for guild members: its buttons open the guild chat room, the
/// world chat room, the private chats and the chat phrase settings, each as a page pushed over
/// this one.
/// </summary>
public class ChatGroupPage : PageControllerBase
{
    public override void pageSignature()
    {
        signature = PageSignature.ChatTamplatePage;
    }

    public override void Start()
    {
        base.Start();
        Title = Localization.Get("chat");
    }

    public void OnClick_GuildChat()
    {
        Push<GuildChatRoomPage>(NavBar.Instance.guildChatRoomPrefab);
    }

    public void OnClick_WorldChat()
    {
        ChatRoomPage page = Push<ChatRoomPage>(NavBar.Instance.chatRoomPrefab);
        if (page != null)
        {
            page.chatType = ChatSocket.ChatType.GlobalChat;
        }
    }

    public void OnClick_PrivateChat()
    {
        Push<PrivateChatRoomPage>(Resources.Load("Prefabs/Pages/PrivateChatRoomPage") as GameObject);
    }

    public void OnClick_ChatTemplates()
    {
        Push<ChatTemplatePage>(Resources.Load("Prefabs/Pages/ChatTemplatePage") as GameObject);
    }

    T Push<T>(GameObject prefab) where T : PageControllerBase
    {
        if (prefab == null)
        {
            return null;
        }
        T page = Instantiate(prefab).GetComponent<T>();
        if (page != null)
        {
            pageManager.PushNewNavPageLayer(page);
        }
        return page;
    }
}
