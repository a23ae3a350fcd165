using UnityEngine;

/// <summary>
/// Popup with one player's details, opened from the friend lists.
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

    public void importTeamateData(TeamateData data, DetailPageMode mode)
    {
        teamateData = data;
        this.mode = mode;
    }
}
