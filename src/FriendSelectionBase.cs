using System;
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

    public virtual void importTeamateData(TeamateData data)
    {
        teamateData = data;
    }

    public void OnClick()
    {
        if (SelectionType == PlayerSelectionType.FriendManage)
        {
            FdListBase list = GetComponentInParent<FdListBase>();
            if (list != null) list.OnFdListCellTapped(this);
        }
    }
}
