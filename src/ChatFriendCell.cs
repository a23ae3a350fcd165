using System;
using UnityEngine;

/// <summary>
/// One friend in the private chat list; a tap selects the friend to chat with.
/// </summary>
public class ChatFriendCell : MonoBehaviour
{
    public GameObject unreadMark;
    public GameObject selectedArrow;
    public TeamateData friendData;

    Action<TeamateData> onSelect;

    public void Setup(TeamateData data, Action<TeamateData> select)
    {
        friendData = data;
        onSelect = select;
    }

    public void OnClick()
    {
        if (onSelect != null) onSelect(friendData);
    }
}
