using System;
using UnityEngine;

/// <summary>
/// One friend in the private chat list: the friend's name and leader pet, marked while a message
/// of the friend is unread; a tap selects the friend to chat with.
/// </summary>
public class ChatFriendCell : MonoBehaviour
{
    public UILabel nameLabel;
    public PetIconController_v2 leaderIcon;
    public GameObject unreadMark;
    public GameObject selectedArrow;
    public TeamateData friendData;

    Action<TeamateData> onSelect;

    public void Setup(TeamateData data, Action<TeamateData> select)
    {
        friendData = data;
        onSelect = select;
        nameLabel.text = data.PlayerName;
        leaderIcon.setupIcon(data.LeaderPetData, PetIconController_v2.Mode.Normal, false, true);
        unreadMark.SetActive((ChatSocket.Instance.SwitchChannel(ChatSocket.ChatType.FriendChat) as ChatSocket.ChatChannel.Friend).HadNewMessage(data.UserID));
    }

    public void OnClick()
    {
        if (onSelect != null) onSelect(friendData);
    }
}
