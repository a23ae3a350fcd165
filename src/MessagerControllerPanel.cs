/*
 * Drives the chat input bar and the sliding panel of emoji and preset messages for battle, lobby,
 * guild, global and private chat. DisplayModeUpdate chooses the mode and the send cooldown. Typed
 * text goes through onSubmit and a picked template through onSendTemplateMessage; both call
 * ChatSocket.Talk or, in guild mode, post to the server and pass the reply to
 * GuildChatRoomPage.setupHistory. A send stores the time speaking is next allowed in a per-channel
 * static counter and sets talkCoolDown. Update then keeps the input disabled, with a countdown,
 * until that time has passed. In battle mode the panel also shows incoming chat over each seat's
 * pet.
 */
using UnityEngine;
using System.Collections;

public class MessagerControllerPanel : MonoBehaviour
{
    /// <summary>
    /// Co-op battle the panel belongs to; when null, the battle checks in Update, openMessager and
    /// the OnClick handlers are skipped.
    /// </summary>
    public Coop_LinkMatch coopgame;

    [SerializeField]
    private GuildChatRoomPage guildChatRoom;

    public enum DisplayMode
    {
        Battle, GuildChat, Lobby, Global, Private
    }

    public DisplayMode mode;

    /// <summary>
    /// Local y the template panel slides to when it opens outside battle mode.
    /// </summary>
    public float templatePanelShowY = -280f;
    public float msgInputPanelShowY = -524f;

    [SerializeField]
    private UIWidget blocker;

    [SerializeField]
    private UIWidget chatTemplateContainer;

    [SerializeField]
    private UIWidget TextInputContainer;

    [SerializeField]
    private UIWidget battleModeContainer;

    [SerializeField]
    private UIInput inputField;

    [SerializeField]
    private UISprite btn_battle_chat;

    //LobbyMode
    public static string iconPetId;

    private bool isOpenTemplate = false;
    public bool IsOpenTemplate { get { return isOpenTemplate; } }

    private ChatTemplateDisplayController.TemplateMode templateMode;

    /// <summary>
    /// Seconds added to server time after a send; DisplayModeUpdate sets 3 for lobby, guild, global
    /// and private, and 0 otherwise.
    /// </summary>
    private long TALK_COOL_DOWN = 3;

    /// <summary>
    /// Static counter raised by ReceivceChat on each message and passed to the bubble; Awake sets
    /// it back to 0.
    /// </summary>
    public static int depthcount = 0;
    /// <summary>
    /// While true, Update recomputes the input state every frame; it is cleared once the current
    /// channel's cooldown time has passed.
    /// </summary>
    private bool talkCoolDown = false;

    /// <summary>
    /// Server Unix times before which each channel stays locked. Because they are static, a
    /// cooldown carries over to any other panel in the same mode.
    /// </summary>
    public static long coopTalkCoolDownCount = 0;
    public static long globaltalkCoolDownCount = 0;
    public static long privateTalkCoolDownCount = 0;
    public static long guildTalkCoolDownCount = 0;

    void Awake()
    {
        // resetPage runs with the mode set on the component, before any DisplayModeUpdate call.
        resetPage();
        inputField.label.text = Localization.Get("chatroom_tips");
        chatTemplateContainer.GetComponent<ChatTemplateDisplayController>().OnSendMessage = onSendTemplateMessage;
        inputField.defaultText = inputField.label.text = Localization.Get("chat_limit50");
        depthcount = 0;
    }

    public void DisplayModeUpdate(DisplayMode mode)
    {
        this.mode = mode;

        switch (mode)
        {
            case DisplayMode.Lobby:
                TALK_COOL_DOWN = 3;
                break;
            case DisplayMode.GuildChat:
            case DisplayMode.Global:
            case DisplayMode.Private:
                TALK_COOL_DOWN = 3;
                break;
            default:
                TALK_COOL_DOWN = 0;
                break;
        }

        // Makes Update re-check the new mode's cooldown on the next frame and set the prompt and
        // collider to match.
        talkCoolDown = true;
    }

    internal void ReceivceChat(ChatSocket.ChatMessage chat)
    {
        // Messages are dropped after a switch to single play and when they come from kicked
        // players.
        if (coopgame.switchToSingle)
        {
            return;
        }
        if (coopgame.coopKicked.Contains(chat.uid))
        {
            return;
        }

        UIWidget petHolder = coopgame.GetPetHolder(chat.seat);
        depthcount++;
        
        if (petHolder != null)
        {
            ChatBubble bubble = petHolder.GetComponentInChildren<ChatBubble>();
            // Emoji messages are placed at y 32 and get 44 as the second argument; plain text is
            // placed at y 36 and gets 22.
            if (UIEmojiLabel.HasEmoji(chat.message))
            {
                bubble.message.transform.localPosition = new Vector3(0, 32, 0);
                bubble.saySomthing(chat.message, 44, depthcount);
            }
            else
            {
                bubble.message.transform.localPosition = new Vector3(0, 36, 0);
                bubble.saySomthing(chat.message, 22, depthcount);
            }
        }
    }

    void Start()
    {

    }

    void Update()
    {
        if (coopgame != null)
        {
            if (coopgame._gameEnd && isOpenTemplate)
            {
                closeMessager();
            }
        }

        // && binds tighter than ||, so this block runs when a cooldown is pending or when private
        // mode has no target friend.
        if (talkCoolDown || mode == DisplayMode.Private 
            && ChatSocket.Instance.targetFriendUserId == string.Empty)
        {
            if( mode == DisplayMode.Private 
               && ChatSocket.Instance.targetFriendUserId == string.Empty )
            {
                inputField.defaultText = inputField.label.text = Localization.Get("chat_limit50");
                inputField.GetComponent<BoxCollider>().enabled = false;
                return;
            }
            long coolDown = 0;

            // Battle mode has no counter of its own and reads the private one.
            switch (mode)
            {
                case DisplayMode.Lobby:
                    coolDown = coopTalkCoolDownCount;
                    break;
                case DisplayMode.Global:
                    coolDown = globaltalkCoolDownCount;
                    break;
                case DisplayMode.GuildChat:
                    coolDown = guildTalkCoolDownCount;
                    break;
                default:
                    coolDown = privateTalkCoolDownCount;
                    break;
            }

            var currentTime = GameTime.Instance.ServerUnixForCountDown;
            // Strictly less: a send at server time 1000 with a 3-second cooldown stores 1003, so
            // at 1003 the prompt still shows (0) and input opens at 1004.
            if (coolDown < currentTime)
            {
                inputField.defaultText = inputField.label.text = Localization.Get("chat_limit50");
                inputField.GetComponent<BoxCollider>().enabled = true;
                talkCoolDown = false;
                return;
            }
            // Appends the whole seconds left, so coolDown 1003 at time 1001 shows (2); with the
            // collider off the field cannot be clicked.
            inputField.defaultText = inputField.label.text = Localization.Get("chat_limit50") + " (" + Mathf.CeilToInt(coolDown - currentTime).ToString() + ")";
            inputField.GetComponent<BoxCollider>().enabled = false;
        }
    }

    public void closeMessager()
    {
        isOpenTemplate = false;
        StartCoroutine(closeTemplatePanel());
    }

    public void openMessager(ChatTemplateDisplayController.TemplateMode mode)
    {
        if (coopgame != null)
        {
            // In co-op the panel opens only after entry and before the game ends; unlike the
            // OnClick handlers, this path does not check talkCoolDown.
            if (!coopgame.alreadyEntry)
            {
                return;
            }
            if (coopgame._gameEnd)
            {
                return;
            }
        }
        StartCoroutine(showTemplateAnimation(mode == ChatTemplateDisplayController.TemplateMode.Emoji));
    }

    public void OnClick_Emoji()
    {
        if (coopgame != null && coopgame._gameEnd)
            return;
        if (talkCoolDown)
            return;
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        StartCoroutine(showTemplateAnimation(true));
    }

    public void OnClick_TemplateMsg()
    {
        if (coopgame != null && coopgame._gameEnd)
            return;
        if (talkCoolDown)
            return;
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        StartCoroutine(showTemplateAnimation(false));
    }

    /// <summary>
    /// Acts as a toggle. The open kind's own button closes the panel, and the other button closes
    /// it and reopens it with the other template set. When the panel is closed, it opens with the
    /// requested kind. isOpenTemplate stays true through a switch.
    /// </summary>
    private IEnumerator showTemplateAnimation(bool isEmoji = false)
    {
        if (isOpenTemplate)
        {
            if (templateMode == ChatTemplateDisplayController.TemplateMode.Emoji && isEmoji || templateMode != ChatTemplateDisplayController.TemplateMode.Emoji && !isEmoji)
            {
                isOpenTemplate = false;
                yield return StartCoroutine(closeTemplatePanel());
            }
            else if (!(templateMode == ChatTemplateDisplayController.TemplateMode.Emoji) && isEmoji)
            {
                templateMode = ChatTemplateDisplayController.TemplateMode.Emoji;
                yield return StartCoroutine(closeTemplatePanel());
                chatTemplateContainer.GetComponent<ChatTemplateDisplayController>().showTemplate(templateMode);
                yield return StartCoroutine(openTemplatePanel());
            }
            else if (templateMode == ChatTemplateDisplayController.TemplateMode.Emoji && !isEmoji)
            {
                templateMode = ChatTemplateDisplayController.TemplateMode.PresetMsg;
                yield return StartCoroutine(closeTemplatePanel());
                chatTemplateContainer.GetComponent<ChatTemplateDisplayController>().showTemplate(templateMode);
                yield return StartCoroutine(openTemplatePanel());
            }
        }
        else
        {
            isOpenTemplate = true;
            if (isEmoji)
            {
                templateMode = ChatTemplateDisplayController.TemplateMode.Emoji;
                chatTemplateContainer.GetComponent<ChatTemplateDisplayController>().showTemplate(templateMode);
                // Not waited on; this coroutine ends while the panel is still sliding in.
                StartCoroutine(openTemplatePanel());
            }
            else
            {
                templateMode = ChatTemplateDisplayController.TemplateMode.PresetMsg;
                chatTemplateContainer.GetComponent<ChatTemplateDisplayController>().showTemplate(templateMode);
                StartCoroutine(openTemplatePanel());
            }
        }
    }

    private IEnumerator closeTemplatePanel()
    {
        // Parks the panel below the screen at y = -568 - height/2 - 20, so a height of 200 gives
        // -688; only battle mode also fades the panel and the text input out.
        CommonMethod.moveTo(chatTemplateContainer.gameObject, new Vector3(0, -568 - chatTemplateContainer.height / 2 - 20, 0), 0.15f, 0, UITweener.Style.Once, UITweener.Method.Linear);
        switch (mode)
        {
            case DisplayMode.Battle:
                CommonMethod.faldInOut(chatTemplateContainer.gameObject, 0f, 0.15f);
                CommonMethod.faldInOut(TextInputContainer.gameObject, 0, 0.2f);
                break;
        }
        yield return new WaitForSeconds(0.15f);
        blocker.gameObject.SetActive(false);
        yield return null;
    }

    private IEnumerator openTemplatePanel()
    {
        switch (mode)
        {
            case DisplayMode.Battle:
                // In battle the panel slides to y -327 over 0.3 s and fades in from 0.15 s, and
                // the blocker is enabled at 0.3 s.
                CommonMethod.moveTo(chatTemplateContainer.gameObject, new Vector3(0, -327, 0), 0.3f, 0, UITweener.Style.Once , UITweener.Method.EaseOut);   
                yield return new WaitForSeconds(0.15f);
                CommonMethod.faldInOut(chatTemplateContainer.gameObject, 1f, 0.15f);
                yield return new WaitForSeconds(0.15f);
                blocker.gameObject.SetActive(true);
                yield break;
        }
        // Other modes slide to templatePanelShowY with no fade and enable the blocker after 0.15
        // s.
        CommonMethod.moveTo(chatTemplateContainer.gameObject, new Vector3(0, templatePanelShowY, 0), 0.15f, 0, UITweener.Style.Once, UITweener.Method.EaseOut);
        yield return new WaitForSeconds(0.15f);
        blocker.gameObject.SetActive(true);
    }

    private void resetPage()
    {     
        blocker.gameObject.SetActive(false);
        // Lobby and guild start parked at the closed position at full alpha, with the template
        // controller's bottom hidden; global and private keep their layout; battle is hidden at y
        // -705 with both containers transparent.
        switch (mode)
        {
            case DisplayMode.Lobby:
            case DisplayMode.GuildChat:
                chatTemplateContainer.transform.localPosition = new Vector3(0, -568 - chatTemplateContainer.height / 2 - 20, 0);
                chatTemplateContainer.alpha = 1f;
                chatTemplateContainer.GetComponent<ChatTemplateDisplayController>().bottom.gameObject.SetActive(false);
                TextInputContainer.alpha = 1f;
                break;
            case DisplayMode.Global:
            case DisplayMode.Private:
                break;
            default:
                chatTemplateContainer.transform.localPosition = new Vector3(0, -705, 0);
                chatTemplateContainer.alpha = 0;
                TextInputContainer.alpha = 0;
                break;
        }
    }

    private void onSendTemplateMessage(string msg)
    {
        switch (mode)
        {
            // Battle template sends set no cooldown and leave talkCoolDown as it is.
            case DisplayMode.Battle:
                ChatSocket.Talk(msg, ChatSocket.ChatType.Battle, "");
                break;
            case DisplayMode.Lobby:
            case DisplayMode.Global:
            case DisplayMode.Private:
                switch (mode)
                {
                    case DisplayMode.Lobby:
                        ChatSocket.Talk(msg, ChatSocket.ChatType.LobbyChat, iconPetId);
                        coopTalkCoolDownCount = GameTime.Instance.ServerUnixForCountDown + TALK_COOL_DOWN;
                        break;
                    case DisplayMode.Global:
                        // Global chat needs player level 20; below it only an alert is shown and
                        // no cooldown is stored.
                        if (MainGameController.RunningGame.playerInfo.Level < 20)
                        {
                            PopupAlert.ShowAlertMessage(Localization.Format("unlock_require_18", new object[] { 20 }), 2f, "eb3b1e");
                        }
                        else
                        {
                            ChatSocket.Talk(msg, ChatSocket.ChatType.GlobalChat, iconPetId);
                            globaltalkCoolDownCount = GameTime.Instance.ServerUnixForCountDown + TALK_COOL_DOWN;
                        }
                        break;
                    case DisplayMode.Private:
                        if (ChatSocket.Instance.targetFriendUserId != "")
                        {
                            ChatSocket.Talk(msg, ChatSocket.ChatType.FriendChat, "");
                            privateTalkCoolDownCount = GameTime.Instance.ServerUnixForCountDown + TALK_COOL_DOWN;
                        }
                        else
                        {
                            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
                        }
                        break;
                }
                // Set even when the send was refused; if the stored time has already passed,
                // Update re-enables input on the next frame.
                talkCoolDown = true;
                break;
            case DisplayMode.GuildChat:
                // The guild cooldown starts at once, before the server replies.
                guildTalkCoolDownCount = GameTime.Instance.ServerUnixForCountDown + TALK_COOL_DOWN;
                talkCoolDown = true;
                StartCoroutine(sendToServer(msg));
                break;
        }
        // Every pick closes the panel, including refused sends.
        closeMessager();
    }

    public void onInputChanged()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_valueChange);
        // Rewrites the field through Config.RemoveEmoji on every change.
        inputField.value = Config.RemoveEmoji(inputField.value);
    }

    public void onSubmit()
    {
        // Trimmed only for the empty check; the untrimmed field value is what gets sent.
        string textValue = inputField.value.Trim();

        if (isOpenTemplate)
        {
            closeMessager();
        }

        if (!string.IsNullOrEmpty(textValue))
        {
            switch (mode)
            {
                // Typed text is not sent in battle mode, and the field keeps it.
                case DisplayMode.Battle:
                    break;
                case DisplayMode.Lobby:
                case DisplayMode.Global:
                case DisplayMode.Private:

                    switch (mode)
                    {
                        case DisplayMode.Lobby:

                            ChatSocket.Talk(inputField.value, ChatSocket.ChatType.LobbyChat, iconPetId);

                            coopTalkCoolDownCount = GameTime.Instance.ServerUnixForCountDown + TALK_COOL_DOWN;
                            break;
                        case DisplayMode.Global:
                            if (MainGameController.RunningGame.playerInfo.Level < 20)
                            {
                                PopupAlert.ShowAlertMessage(Localization.Format("unlock_require_18" ,new object[] { 20 }), 2f, "eb3b1e");
                            }
                            else
                            {
                                ChatSocket.Talk(inputField.value, ChatSocket.ChatType.GlobalChat, iconPetId);

                                globaltalkCoolDownCount = GameTime.Instance.ServerUnixForCountDown + TALK_COOL_DOWN;
                            }
                            break;
                        case DisplayMode.Private:
                            if (ChatSocket.Instance.targetFriendUserId != "")
                            {
                                ChatSocket.Talk(inputField.value, ChatSocket.ChatType.FriendChat, iconPetId);

                                privateTalkCoolDownCount = GameTime.Instance.ServerUnixForCountDown + TALK_COOL_DOWN;
                            }
                            else
                            {
                                SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
                            }
                            break;
                    }

                    // Lobby, global and private clear the field at once, even when the send was
                    // refused.
                    inputField.value = "";
                    talkCoolDown = true;
                    if (IsOpenTemplate)
                    {
                        closeMessager();
                    }
                    break;
                case DisplayMode.GuildChat:
                    // Guild mode keeps the text until sendToServer's success callback clears it,
                    // so after a failed post it stays in the field.
                    guildTalkCoolDownCount = GameTime.Instance.ServerUnixForCountDown + TALK_COOL_DOWN;
                    talkCoolDown = true;
                    StartCoroutine(sendToServer(inputField.value));
                    break;
            }
        }
    }

    private IEnumerator sendToServer(string msg)
    {
        Hashtable argvDict = new Hashtable();
        argvDict.Add("log_id", guildChatRoom.currentChatID);
        // The text passes through Config.MessageRule with 150 before it is posted together with
        // the room's current highest log_id.
        argvDict.Add("message", Config.MessageRule(msg, 150));
        APIRequest request = new APIRequest(APIPath.GuildChatRoom_SendMessage, NetworkHandler.HTTP_METHOD_POST, argvDict);
        Utility.showLoadingIndicator(false);
        APIRequester.Instance.SendAPIRequestWithResponse(request, delegate(SimpleJSON.JSONNode responseJSONNode)
        {
            if( responseJSONNode["message"] != null && guildChatRoom != null)
            {
                // The reply goes to setupHistory with no join date, so no entry is filtered by
                // date; it runs on this panel's coroutines and does nothing while the room is
                // mid-build.
                StartCoroutine(guildChatRoom.setupHistory(responseJSONNode["message"]));
            }
            inputField.value = "";
            Utility.hideHalfLoadingIndicator();
        }, delegate(WWW www, APIError apiError)
        {
            Utility.Trace("Update chat room fail!!!!!");
            Utility.hideHalfLoadingIndicator();
          
        }, null, 10f, true);
        // Returns at once; all further work happens in the callbacks.
        yield break;
    }
}
