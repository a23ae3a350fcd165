using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A player cell (friend, helper or guild raid ranking): shows the player and hands taps to its
/// list; the ranking labels are used by the ranking lists.
/// </summary>
public class FriendSelectionBase : MonoBehaviour
{
    public enum PlayerSelectionType
    {
        FriendSelection,
        FriendManage,
        GuildBossMemberRanking
    }

    public delegate void OnTeamdateChangedDelegate();

    public PlayerSelectionType SelectionType = PlayerSelectionType.FriendSelection;
    public OnTeamdateChangedDelegate OnTeamdateChanged;
    public Action giveAPCallBack;
    public TeamateData teamateData;
    public UILabel PVPRaningLabel;
    public UISprite PVPRankingIcon;
    public UISprite PositionBGSprite;
    public UILabel nameLabel;
    public UILabel levelLabel;
    public PetIconController_v2 leaderIcon;
    /// <summary>Sends today's AP gift to this friend; enabled while one may be sent.</summary>
    public UIButton giveAPBtn;

    /// <summary>Shows the player's name, level and leader pet.</summary>
    public virtual void importTeamateData(TeamateData data)
    {
        teamateData = data;
        if (data == null)
        {
            return;
        }
        nameLabel.text = data.PlayerName;
        levelLabel.text = "Lv." + data.Level;
        if (data.LeaderPetData != null)
        {
            leaderIcon.setupIcon(data.LeaderPetData, PetIconController_v2.Mode.Normal, false, true);
        }
        giveAPBtn.gameObject.SetActive(SelectionType == PlayerSelectionType.FriendManage);
        giveAPBtn.isEnabled = data.playerType == PlayerData.PlayerDataType.Friend && data.CanGiveAP;
    }

    /// <summary>Gives AP to this friend, then tells the list (giveAPCallBack).</summary>
    public void OnGiveAPClicked()
    {
        if (teamateData == null || !teamateData.CanGiveAP)
        {
            return;
        }
        Hashtable param = new Hashtable();
        param.Add("fd_user_id", teamateData.UserID);
        APIRequest.APICall(APIPath.GiveFriendAP, NetworkHandler.HTTP_METHOD_POST, param, node =>
        {
            teamateData.CanGiveAP = false;
            giveAPBtn.isEnabled = false;
            if (giveAPCallBack != null) giveAPCallBack();
        });
    }

    public void OnClick()
    {
        if (SelectionType == PlayerSelectionType.FriendManage)
        {
            FdListBase list = GetComponentInParent<FdListBase>();
            if (list != null) list.OnFdListCellTapped(this);
        }
        else
        {
            SearchFdPanel search = GetComponentInParent<SearchFdPanel>();
            if (search != null) search.OnCellTapped(this);
        }
    }
}
