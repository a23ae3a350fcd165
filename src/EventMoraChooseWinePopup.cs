using UnityEngine;

/// <summary>
/// Lists the running Mora event's wines, one EventMoraWineCell each, for the page's wine choice.
/// </summary>
public class EventMoraChooseWinePopup : PopupPageContainer
{
    public UIGrid wineGrid;
    public GameObject wineCellPrefab;

    public void Setup(EventMoraMainPage page)
    {
        Utility.DestroyChildren(wineGrid.transform);
        foreach (WineSetting wine in page.eventMoraSetting.wineDataList)
        {
            GameObject cell = Instantiate(wineCellPrefab, wineGrid.transform);
            cell.transform.localScale = Vector3.one;
            cell.SetActive(true);
            cell.GetComponent<EventMoraWineCell>().Setup(wine, page, this);
        }
        wineGrid.Reposition();
    }
}
