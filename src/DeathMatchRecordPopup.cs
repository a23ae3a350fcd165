using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Popup listing the player's recent death matches.
/// </summary>
public class DeathMatchRecordPopup : PopupPageContainer
{
    public List<DeathMatchFinal32Record> recordList = new List<DeathMatchFinal32Record>();

    /// <summary>Clears the list before records are set.</summary>
    public void initPage()
    {
        recordList = new List<DeathMatchFinal32Record>();
    }

    public void SetupRecordList(List<DeathMatchFinal32Record> list)
    {
        recordList = list ?? new List<DeathMatchFinal32Record>();
    }
}
