using System.Collections;
using UnityEngine;

/// <summary>
/// Popup with one player's details, opened from the friend lists, and its two actions: a friend
/// can be given AP or removed, a request accepted or rejected, a found player asked to be a
/// friend. The friend list opens it in Friend mode for its requests too: a player who is not a
/// friend there is a request. After an action the open friend lists reload.
/// </summary>
public class FdDetailPage : PopupPageContainer
{
    public enum DetailPageMode
    {
        Friend,
        Request,
        Search
    }

    public TeamateData teamateData;
    public DetailPageMode mode;
    public UILabel nameLabel;
    public UILabel levelLabel;
    public PetIconController_v2 petIcon;
    /// <summary>The first and second action buttons.</summary>
    public FdDetailAction[] actions;

    public void importTeamateData(TeamateData data, DetailPageMode mode)
    {
        teamateData = data;
        if (mode == DetailPageMode.Friend && data.playerType != PlayerData.PlayerDataType.Friend)
        {
            mode = DetailPageMode.Request;
        }
        this.mode = mode;
        nameLabel.text = data.PlayerName;
        levelLabel.text = "Lv." + data.Level;
        if (data.LeaderPetData != null)
        {
            petIcon.setupIcon(data.LeaderPetData, PetIconController_v2.Mode.Normal, false, true);
        }
        switch (mode)
        {
            case DetailPageMode.Friend:
                SetAction(actions[0], FdDetailAction.FdActionType.Normal, "giveAP", a => Send(APIPath.GiveFriendAP, "fd_user_id", () => teamateData.CanGiveAP = false));
                actions[0].Button.isEnabled = data.CanGiveAP;
                SetAction(actions[1], FdDetailAction.FdActionType.Desctruction, "removeFriend", a => Send(APIPath.DeleteFd, "user_id", () => ChatSocket.Instance.RemoveFriend(teamateData.UserID)));
                break;
            case DetailPageMode.Request:
                SetAction(actions[0], FdDetailAction.FdActionType.Request, "accept", a => Send(APIPath.AcceptFdRequest, "user_id", () => ChatSocket.Instance.AcceptFriend(teamateData.UserID)));
                SetAction(actions[1], FdDetailAction.FdActionType.Desctruction, "reject", a => Send(APIPath.CancelFdrequest, "user_id", null));
                break;
            default:
                SetAction(actions[0], FdDetailAction.FdActionType.Request, "addFrdRequest", a => Send(APIPath.AddFdRequest, "user_id", () => teamateData.FdStatus = TeamateData.FriendRequestStatus.PENDING));
                actions[0].Button.isEnabled = data.FdStatus == TeamateData.FriendRequestStatus.NONE;
                SetAction(actions[1], FdDetailAction.FdActionType.Close, "close", a => OnClose());
                break;
        }
    }

    static void SetAction(FdDetailAction action, FdDetailAction.FdActionType type, string text, FdDetailAction.OnClickedDelegate onClicked)
    {
        action.ActionType = type;
        action.TextLabel.text = Localization.Get(text);
        action.OnClicked = onClicked;
    }

    /// <summary>Posts the action with the player's id, then closes and reloads the friend lists.</summary>
    void Send(string route, string idField, System.Action done)
    {
        Hashtable param = new Hashtable();
        param.Add(idField, teamateData.UserID);
        APIRequest.APICall(route, NetworkHandler.HTTP_METHOD_POST, param, response =>
        {
            if (done != null) done();
            foreach (FdListBase list in FindObjectsOfType<FdListBase>())
            {
                list.OnDetailPageDelegate();
            }
            OnClose();
        });
    }
}
