using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sort and filter toggles of a sort/filter popup. Options travel as ints (the popup's enum
/// values); each toggle under this object is named by its option, "Filter_3" or "Sorting_20".
/// importData ticks the given options; SelectedFilterList / SelectedSortingList give the ticked
/// ones in toggle order (the imported lists as they were, when there are no toggles of that kind).
/// </summary>
public class SortingFilterController : MonoBehaviour
{
    public const string FilterPrefix = "Filter_";
    public const string SortingPrefix = "Sorting_";

    List<int> filters = new List<int>();
    List<int> sortings = new List<int>();

    public void importData(List<int> filterList, List<int> sortingList)
    {
        filters = filterList != null ? new List<int>(filterList) : new List<int>();
        sortings = sortingList != null ? new List<int>(sortingList) : new List<int>();
        foreach (UIToggle toggle in GetComponentsInChildren<UIToggle>(true))
        {
            int value;
            if (TryOption(toggle.name, FilterPrefix, out value))
                toggle.value = filters.Contains(value);
            else if (TryOption(toggle.name, SortingPrefix, out value))
                toggle.value = sortings.Contains(value);
        }
    }

    public List<int> SelectedFilterList()
    {
        return Selected(FilterPrefix, filters);
    }

    public List<int> SelectedSortingList()
    {
        return Selected(SortingPrefix, sortings);
    }

    List<int> Selected(string prefix, List<int> imported)
    {
        bool anyToggle = false;
        List<int> selected = new List<int>();
        foreach (UIToggle toggle in GetComponentsInChildren<UIToggle>(true))
        {
            int value;
            if (!TryOption(toggle.name, prefix, out value))
                continue;
            anyToggle = true;
            if (toggle.value && !selected.Contains(value))
                selected.Add(value);
        }
        return anyToggle ? selected : new List<int>(imported);
    }

    static bool TryOption(string name, string prefix, out int value)
    {
        value = 0;
        return name != null && name.StartsWith(prefix) && int.TryParse(name.Substring(prefix.Length), out value);
    }
}
