/*
 * Holds one level's row of companion configuration read from a JSON node: the companion id, level,
 * four chat lines and two image paths.
 */
using System.Collections.Generic;
using UnityEngine;

public struct CompanionLevelSetting
{
    public string id;
    public int level;
    public string chat1;
    public string chat2;
    public string chat3;
    public string chat4;
    public string spinePath;
    public string training_img;

    public List<string> chatList;

    public CompanionLevelSetting(SimpleJSON.JSONNode node)
    {
        id = (string) node["c_id"];
        level = node["level"].AsInt;
        chat1 =  (string) node["chat_1"];
        chat2 = (string) node["chat_2"];
        chat3 = (string) node["chat_3"];
        chat4 = (string) node["chat_4"];
        spinePath = (string) node["main_img"];
        training_img = (string) node["training_img"];
        
        // All four chat slots go in, empty or not; GetChatList drops the empty ones when it merges
        // levels.
        chatList = new List<string>()
        {
            chat1, chat2, chat3, chat4
        };
    }

    public enum ChatMsg
    {
        ChatMsg1,
        ChatMsg2,
        ChatMsg3,
        ChatMsg4,
        ChatMsgCnt
    }
}
