/*
 * Builds a chat bubble from either a stored log entry as JSON (setupBubble) or a live socket
 * message (SetupBubble). Chat entries fill the name and time labels, then call saySomething, which
 * sets the font and starts resizeBubble. That coroutine waits frames so NGUI can measure the text,
 * clamps the width, lays the tail, text and time out by side, and only then sets isReady. Guild
 * event entries write to lb_systemMsg instead and become ready at once.
 */
using LitJson;
using System.Collections;
using UnityEngine;

public class ChatBubble_Private : MonoBehaviour 
{
    /// <summary>
    /// Pixel limits for the message label. resizeBubble wraps text wider than maxWidth and widens
    /// text narrower than minWidth.
    /// </summary>
    private const int maxWidth = 250;
    private const int minWidth = 50;
    private const int minHeight = 0;

	public int chatID = -1;
    private Color myMsgColor = new Color(168.0f / 255.0f, 231.0f / 255.0f, 228.0f / 255.0f);
    private Color theirsMsgColor = Color.white;
    private string _senderId = string.Empty;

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

    private bool isEmoji;

    public bool isReady;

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
            // Free resizing lets the label's width follow its text so resizeBubble can measure it.
            // Parking it at (-1000, -1000) keeps it out of view until the layout step moves it.
            lb_msg.overflowMethod = UILabel.Overflow.ResizeFreely;
            lb_msg.transform.localPosition = new Vector3(-1000, -1000);
        }

        if (lb_name != null)
            lb_name.gameObject.SetActive(false);
    }

	public void setupBubble(SimpleJSON.JSONNode node)
	{
        // A node without action_id is ignored, which leaves the bubble blank and isReady false.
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
                // A message counts as the player's own when the sender id matches the local
                // player's UserID.
                side = node["user_id_sender"].Value.Equals(MainGameController.RunningGame.playerInfo.UserID) ? BubbleSide.Player : BubbleSide.Others;

                _senderId = node["user_id_sender"].Value;

                var message = node["message"].Value;
                 string position = "";
                // Ranks 1 and 2 add a colored title after the name. Any other value adds nothing.
                if (node["sender_position"].AsInt == 1)//代表該訊息發送者是會長
                {
                    position = string.Format(" [9DE308FF]({0})[-]", Localization.Get("president"));
                }
                else if (node["sender_position"].AsInt == 2)//代表該訊息發送者是副會長
                {
                    position = string.Format(" [9DE308FF]({0})[-]", Localization.Get("vicePresident"));
                }
                lb_name.text = senderName + position;

                string dayText = string.Empty;

                // Compares calendar dates, not elapsed time. A message sent at 23:50 and viewed at
                // 00:10 counts as one day back and shows lastDay. Older dates, or a date after
                // now, fall to the chat_day format.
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
            else {
                // Guild events clear the sender id and fill only the system label. If that label
                // is missing, nothing is set.
                if (lb_systemMsg != null)
                {
                    _senderId = string.Empty;
                    int actionID = node["action_id"].AsInt;
                    // These two codes are skipped, so isReady stays false for them.
                    if (actionID != (int)ServerTranslateCode.GUILD_ALTER_INFO_SUCCESS && actionID != (int)ServerTranslateCode.GUILD_ALTER_INFO_FAILD)
                    {
                        string sysMsgTemp = "";
                        string sysMsg = "";

                        // The template key pads the id to two digits, so 7 gives Action_ID_07.
                        sysMsgTemp = Localization.Get("Action_ID_" + actionID.ToString("D2"));

                        // Each case fills the placeholders in its own order: promote passes sender
                        // then target, and dismiss passes target then sender. An id with no case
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
                        
                        // Text wider than 650 is capped at 650 by 52 and shrunk to fit.
                        if (lb_systemMsg.width > 650)
                        {
                            lb_systemMsg.overflowMethod = UILabel.Overflow.ShrinkContent;
                            lb_systemMsg.width = 650;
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
        // Socket messages carry no rank, so the name gets no title here.
        side = chatMessage.uid.Equals(MainGameController.RunningGame.playerInfo.UserID) ? BubbleSide.Player : BubbleSide.Others;
        _senderId = chatMessage.uid;

        var message = chatMessage.message;

        logDate = chatMessage.time;
        var nowDate = GameTime.Instance.ServerTime;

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
        // The time is built by hand: the hour is unpadded and the minutes have two digits, giving
        // for example 9:05.
        lb_time.text = dayText + Utility.newLine + logDate.Hour + ":" + logDate.Minute.ToString("D2");

            saySomething(message);
    }

    protected void saySomething(string msg)
    {
        // Emoji messages get font size 60 and later hide the body and tail, so the emoji shows
        // without a box.
        isEmoji = UIEmojiLabel.HasEmoji(msg);

        lb_msg.fontSize = isEmoji ? 60 : 26;
        lb_msg.overflowMethod = UILabel.Overflow.ResizeFreely;

        lb_msg.text = msg;
        StartCoroutine(resizeBubble());
    }

    protected IEnumerator resizeBubble()
    {
        // Waiting until the end of the frame lets the label resize to its text before its width is
        // read.
        yield return new WaitForEndOfFrame();

        // A width of 250 or more switches to ResizeHeight and fixes the width at 250, so lines
        // wrap and the height grows. For example, a 400-wide line becomes 250 wide and taller.
        // Text under 50 is widened to 50, and widths in between stay as measured.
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
            // Puts the tail at the body's top-right, overlapping by 6. A body 200 wide and a tail
            // 20 wide give x = 100 + 10 - 6 = 104, and integer division drops odd halves.
            buddle_tail.transform.localPosition = new Vector3((bubble_body.width / 2) + (buddle_tail.width / 2) - 6, (bubble_body.height / 2), 0); 
            buddle_tail.flip = UIBasicSprite.Flip.Nothing;
            bubble_body.spriteName = "UI_ChatBox_01";

            yield return new WaitForEndOfFrame();

            // Keeps the label's right edge at x = 155 for any width: w 250 gives 30, and w 50
            // gives 130.
            lb_msg.transform.localPosition = new Vector3(((200) - (lb_msg.width / 2) - 45), 0, 0);

            // Places the time in a strip 100 wide left of its anchor target's left edge and aligns
            // it right. Emoji bubbles lift it 30 instead of 15, and UpdateAnchors applies the
            // change right away.
            lb_time.leftAnchor.relative = 0;
            lb_time.leftAnchor.absolute = -100;
            lb_time.rightAnchor.relative = 0;
            lb_time.rightAnchor.absolute = 0;
            lb_time.bottomAnchor.absolute = isEmoji ? 30 : 15;
            lb_time.UpdateAnchors();

            lb_time.alignment = NGUIText.Alignment.Right;

            lb_name.gameObject.SetActive(false);
        }
        else if (side == BubbleSide.Others)
        {
            // Mirrors the player case on the left, with the tail flipped and 7 lower.
            buddle_tail.transform.localPosition = new Vector3(-(bubble_body.width / 2) - (buddle_tail.width / 2) + 6, (bubble_body.height / 2) - 7, 0); 
            buddle_tail.flip = UIBasicSprite.Flip.Horizontally;
            bubble_body.spriteName = "UI_ChatBox_02";

            yield return new WaitForEndOfFrame();
            // Keeps the label's left edge at x = -145; for example, w 100 gives -95.
            lb_msg.transform.localPosition = new Vector3(-(200 - (lb_msg.width / 2) - 55), 0, 0);

            // Moves the time strip to 100 past the target's right edge and aligns it left.
            lb_time.leftAnchor.relative = 1;
            lb_time.leftAnchor.absolute = 0;
            lb_time.rightAnchor.relative = 1;
            lb_time.rightAnchor.absolute = 100;
            lb_time.bottomAnchor.absolute = isEmoji ? 30 : 15;
            lb_time.UpdateAnchors();

            lb_time.alignment = NGUIText.Alignment.Left;
        }

        yield return new WaitForEndOfFrame();
        
        // Set only after every layout step has run, so a bubble read earlier is not yet laid out.
        isReady = true;
    }
    #endregion

}
