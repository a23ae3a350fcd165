using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The death-match reward shop tab; keeps the filter and sort chosen in the sort/filter popup.
/// </summary>
public class DeathMatchShopPage : MonoBehaviour
{
    public List<ItemFilterPopup.FilterEnum> current_filterList = new List<ItemFilterPopup.FilterEnum>();
    public List<ItemFilterPopup.SortingEnum> current_sortList = new List<ItemFilterPopup.SortingEnum>();

    public void OpenSortFilterPopup(PopupPageContainer popup)
    {
        ItemFilterPopup filter = popup as ItemFilterPopup;
        if (filter == null) return;
        filter.importSortFilterData(current_filterList, current_sortList);
        filter.OnSortingFilterColsed = (f, s) =>
        {
            current_filterList = f;
            current_sortList = s;
        };
    }
}
