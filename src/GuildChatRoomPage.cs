/*
 * Shows the guild chat history as a list of bubbles and keeps it updated. loading clears the list,
 * asks the server for history with log_id 0 and hands the returned array to setupHistory.
 * getNewMessageLoop repeats that request every 15 seconds with currentChatID, and
 * MessagerControllerPanel passes the reply to each sent message to setupHistory. setupHistory
 * builds new bubbles off screen under the page, caps bubbleDict at Config.chatRoomMaxMessage, then
 * moves the bubbles into the table in chatID order and lays it out again. creatingList keeps two
 * builds from running at once, and currentChatID carries the highest log_id seen into the next
 * poll or send.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using SimpleJSON;

public class GuildChatRoomPage : PageControllerBase
{
    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private UITable table;
    [SerializeField]
    private SymeniaDragScrollView _dragScrollView;
    [SerializeField]
    private UIProgressBar progressBar;

    [SerializeField]
    private GameObject chatBubblePrefab;

    [SerializeField]
    private GameObject manageMessagePrefab;

    /// <summary>The input that sends to the guild chat (guild/create_guild_message).</summary>
    [SerializeField]
    private MessagerControllerPanel messager;

    /// <summary>
    /// Bubbles currently built, keyed by the chatID each bubble reports after setupBubble;
    /// setupHistory uses it to stop at an entry already shown and to trim the list.
    /// </summary>
    private Dictionary<int, ChatBubble_Room> bubbleDict = new Dictionary<int, ChatBubble_Room>();
    /// <summary>
    /// Read only by setupHistory's in-loop size check; loading sets it false before its first
    /// request, and every finished build sets it false again.
    /// </summary>
    private bool isFirstSetHistory = true;
    /// <summary>
    /// Highest log_id from the last processed history array; -1 until setupHistory runs, and 0
    /// after a build of an empty array. Sent as log_id by the poll and by
    /// MessagerControllerPanel.sendToServer.
    /// </summary>
    public int currentChatID = -1;

    /// <summary>
    /// True while setupHistory is building; another setupHistory call then does nothing, and the
    /// poll skips its request.
    /// </summary>
    public bool creatingList;

    public bool forceStopSetup;

    public override void pageSignature()
    {
        signature = PageSignature.GuildChatRoomPage;
    }

	public override void Start () 
    {
        base.Start();
        Title = Localization.Get("guild_chatroom");
        destroyWhenPop = true;
        messager.DisplayModeUpdate(MessagerControllerPanel.DisplayMode.GuildChat);
    }

    void OnDestroy()
    {
        // Ends loading and the poll loop; setupHistory runs started on other objects' coroutines
        // keep going.
        StopAllCoroutines();
    }

    public void Loading()
    {
        StartCoroutine(loading());
        StartGetNewMessageLoop();
    }

    public void ClearBubbleList()
    {
        // GetComponentsInChildren returns the table itself and every active descendant, so the
        // table is skipped; Destroy takes effect at end of frame.
        foreach(var item in table.GetComponentsInChildren<Transform>())
        {
            if(item != table.transform)
            {
                Destroy(item.gameObject);
            }
        }
        bubbleDict.Clear();
    }

    /// <summary>
    /// PlayerPrefs key of the form UserID_GuildId_chatID, holding the last log_id seen.
    /// </summary>
    protected string saveKey;

    protected override IEnumerator loading()
    {
        // With this false, setupHistory skips its cap check inside the loop and relies on the trim
        // after it.
        isFirstSetHistory = false;
        bool isGetHistoryEnd = false;
        ClearBubbleList();

        Hashtable argvDict = new Hashtable();
        argvDict.Add("log_id", 0);
        APIRequest request = new APIRequest(APIPath.GuildChatRoom_GetHistory, NetworkHandler.HTTP_METHOD_GET, argvDict);
        Utility.showLoadingIndicator(false);
        APIRequester.Instance.SendAPIRequestWithResponse(request, delegate(JSONNode responseJSONNode)
        {
            // Both fields must be present; join_date lets setupHistory drop entries dated before
            // the player joined.
            if( responseJSONNode["message"] != null && responseJSONNode["join_date"] != null )
            {
                StartCoroutine(setupHistory(responseJSONNode["message"], responseJSONNode["join_date"].AsInt));
            }

            
            isGetHistoryEnd = true;
            
        }, delegate(WWW www, APIError apiError)
        {
            Utility.Trace("Update chat room fail!!!!!");
            Utility.hideHalfLoadingIndicator();
           
        });
        // Waits frame by frame for the success callback; the build it starts continues as its own
        // coroutine.
        while (!isGetHistoryEnd)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    public override void didDisappear()
    {
        base.didDisappear();
        NavBar.Instance.ShowChatButton(true, true);
    }

    public override void didAppear()
    {
        NavBar.Instance.navTitleBar.Visible(true, true);
        StartGetNewMessageLoop();
    }

    // Only the previous poll is stopped: a history still being set up would keep creatingList set.
    private Coroutine newMessageLoop;

    public void StartGetNewMessageLoop()
    {
        if (newMessageLoop != null) StopCoroutine(newMessageLoop);
        newMessageLoop = StartCoroutine(getNewMessageLoop());
    }

    /// <summary>
    /// joinGuildTime defaults to 0, so callers that pass none, such as sendToServer, filter nothing
    /// by date.
    /// </summary>
    public IEnumerator setupHistory(JSONNode historyNode, int joinGuildTime = 0)
    {
        bool hasChange = true;

        if (forceStopSetup)
            yield break;

        if (historyNode.AsArray != null && !creatingList)
        {
            PlayerData info = MainGameController.RunningGame.playerInfo;
            saveKey = info.UserID + "_" + info.GuildId + "_chatID";

            Utility.showLoadingIndicator(false);
            creatingList = true;

            int lastID = 0;
            hasChange = false;

            int count = 0;

            currentChatID = 0;

            foreach (var history in historyNode.AsArray)
            {
                // Running maximum, taken before the stop check below, so the entry that stops the
                // loop still counts: log_ids 5, 7, 6 give 5, 7, 7.
                lastID = currentChatID = Mathf.Max(history["log_id"].AsInt, lastID);
                PlayerPrefs.SetInt(saveKey, lastID);
                PlayerPrefs.Save();

                // Stops at the first entry already in bubbleDict, the first dated before
                // joinGuildTime, or, on a first build, once the cap is reached; later entries are
                // never read.
                if (bubbleDict.ContainsKey( history["log_id"].AsInt )
                   || (joinGuildTime > history["log_date"].AsInt)
                    || (isFirstSetHistory && bubbleDict.Count >= Config.chatRoomMaxMessage))
                    break;

                GameObject target = null;

                switch (history["action_id"].AsInt)
                {
                    case 9://聊天訊息
                        target = Instantiate(chatBubblePrefab);
                        break;
                    case 1://加入公會
                    case 2://離開公會
                        break;
                    case 3://申請加入
                    case 4://同意加入公會
                    case 5://邀請加入
                    case 6://踢除公會
                    case 7://退出
                    case 8://拒絕入會
                    default:
                        target = Instantiate(manageMessagePrefab);
                        break;
                }

                if (target != null)
                {
                    // New objects wait off screen under the page, not the table, so the table does
                    // not lay them out until all bubbles are moved in below.
                    target.transform.localPosition = new Vector3(-5000, -5000, 0);
                    target.transform.parent = transform;

                    var bubble = target.GetComponent<ChatBubble_Room>();
                    if (bubble != null)
                    {
                        bubble.setupBubble(history);
                        bubbleDict[bubble.chatID] = bubble;
                    }
                    hasChange = true;
                }
                yield return null;
                // One frame per entry, plus an extra end-of-frame wait every 10th entry, spreads
                // instantiation over frames.
                if((++count)%10 == 0){
                    yield return new WaitForEndOfFrame();
                }
            }

            isFirstSetHistory = false;

            // Trims by dropping the lowest chatIDs: with a cap of 50 and 53 bubbles, the three
            // smallest keys are destroyed and removed.
            if (bubbleDict.Count > Config.chatRoomMaxMessage)
            {
                List<int> keys = new List<int>(bubbleDict.Keys);
                
                keys.Sort();
                while (keys.Count > Config.chatRoomMaxMessage)
                {
                    int key = keys[0];
                    keys.RemoveAt(0);
                    var obj = bubbleDict[key];
                 
                    if (obj != null)
                    {
                        Destroy(obj.gameObject);
                        hasChange |= true;
                    }
                    bubbleDict.Remove(key);
                    yield return null;
                }
                yield return new WaitForEndOfFrame();
            }

            if (hasChange)
            {
                // Reparents in ascending chatID, so each bubble becomes the table's last child in
                // turn; scale is reset because setting transform.parent keeps world scale.
                foreach (var bubbleNode in bubbleDict.OrderBy(t => t.Value.chatID))
                {
                    var bubble = bubbleNode.Value;

                    bubble.transform.parent = table.transform;
                    bubble.transform.localPosition = new Vector3(-5000, -5000, 0);
                    bubble.transform.localScale = Vector3.one;
                   
                    // Waits for each bubble to report ready before moving on, so Reposition below
                    // works on finished bubbles.
                    while (!bubble.isReady)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }

                table.Reposition();
                yield return new WaitForEndOfFrame();
                scrollView.ResetPosition();
                scrollView.gameObject.SetActive(false);        
                yield return new WaitForEndOfFrame();
                scrollView.gameObject.SetActive(true);

                _dragScrollView.resizeCollisionBox();

                progressBar.value = 1f;
            }
            creatingList = false;

            Utility.hideHalfLoadingIndicator();
        }
    }

    protected IEnumerator getNewMessageLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(15.0f);
            if(!creatingList)
            {
                bool isGetHistoryEnd = false;
                
                Hashtable argvDict = new Hashtable();
                argvDict.Add("log_id", currentChatID);
                APIRequest request = new APIRequest(APIPath.GuildChatRoom_GetHistory, NetworkHandler.HTTP_METHOD_GET, argvDict);
                APIRequester.Instance.SendAPIRequestWithResponse(request, delegate(JSONNode responseJSONNode)
                {
                    if( responseJSONNode["message"] != null && gameObject.activeSelf)
                    {
                        // The build runs on the current content layer's coroutines, so this page's
                        // StopAllCoroutines and the StopCoroutine on this loop do not stop it.
                        MainGameController.RunningGame.pageManager._currentDisplayConetentLayer.StartCoroutine(setupHistory(responseJSONNode["message"],responseJSONNode["join_date"].AsInt));
                    }

                    
                    isGetHistoryEnd = true;
                    Utility.hideHalfLoadingIndicator();
                }, delegate(WWW www, APIError apiError)
                {
                    Utility.Trace("Update chat room fail!!!!!");
                    isGetHistoryEnd = true;
                    Utility.hideHalfLoadingIndicator();

                });
                // The loop waits for either callback before its next 15-second wait.
                while (!isGetHistoryEnd)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

        }
    }
}
