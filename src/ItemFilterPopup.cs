/*
 * Popup for choosing item filters and sort orders. importSortFilterData converts the caller's enum
 * lists to ints for sortingFilterController, and OnClose converts the selections back and passes
 * them to OnSortingFilterColsed. The enum values cross that boundary as plain ints, so renumbering
 * any member changes which option they map to.
 */
using System.Collections.Generic;
using SimpleJSON;
using Object = UnityEngine.Object;

public class ItemFilterPopup : PopupPageContainer
{
    public enum FilterEnum
    {
        Fragment,
        Item,
        Material,
        Glyph,
        /// <summary>
        /// End is never added to the default filter list in OnClose.
        /// </summary>
        End,
    }
    public enum SortingEnum
    {
        CreateTime,
        Property,
        HP,
        ATK,
        RHP,
        Star,
        Quality,
        CharacterRanking,
        /// <summary>
        /// These members have explicit values from 20 on; each value is the int that
        /// sortingFilterController receives and returns.
        /// </summary>
        JoinDate = 20,
        LoginTime = 21,
        Distribution = 22,
        PVPRank = 23,
        Rank = 24,
        BossRaid = 25,
        PetID = 26,
    }

    public delegate void OnClosedDelegate(List<FilterEnum> filterList, List<SortingEnum> sortingList);

    public OnClosedDelegate OnSortingFilterColsed = null;
    public SortingFilterController sortingFilterController;
    public UILabel chapter1;
    public UILabel chapter2;
    public UILabel chapter3;
    protected override void Start()
    {
        base.Start();
        TitleLabel.text = Localization.Get("Filter");
    }

    /// <summary>
    /// Reads the current selections before closing. An empty filter selection becomes all four
    /// filters, and an empty sort selection becomes CreateTime, so the callback never receives an
    /// empty list.
    /// </summary>
    public override void OnClose()
    {
        List<FilterEnum> filterList = new List<FilterEnum>();
        List<SortingEnum> sortingList = new List<SortingEnum>();
        foreach (int filter in sortingFilterController.SelectedFilterList())
        {
            filterList.Add((FilterEnum)filter);
        }
        foreach (int sorting in sortingFilterController.SelectedSortingList())
        {
            sortingList.Add((SortingEnum)sorting);
        }

        if (filterList.Count <= 0)
        {
            filterList.Add(FilterEnum.Fragment);
            filterList.Add(FilterEnum.Item);
            filterList.Add(FilterEnum.Material);
            filterList.Add(FilterEnum.Glyph);
        }

        if (sortingList.Count <= 0)
            sortingList.Add(SortingEnum.CreateTime);

        // The callback runs before base.OnClose, so it sees the final lists while the popup is
        // still open.
        if (OnSortingFilterColsed != null)
        {
            OnSortingFilterColsed(filterList, sortingList);
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
        base.OnClose();
    }

    /// <summary>
    /// Fills the three chapter labels with chapter numbers 1 to 3 and preselects the given filters
    /// and sorts in the controller.
    /// </summary>
    public void importSortFilterData(List<FilterEnum> filterList, List<SortingEnum> sortingList)
    {
        UILocalize.Set(chapter1, "ChapterName", 1);
        UILocalize.Set(chapter2, "ChapterName", 2);
        UILocalize.Set(chapter3, "ChapterName", 3);

        List<int> filter = new List<int>();
        List<int> sorting = new List<int>();
        foreach (FilterEnum enu in filterList)
        {
            filter.Add((int)enu);
        }
        foreach (SortingEnum enu in sortingList)
        {
            int enu2 = (int)enu;
            sorting.Add(enu2);
        }
        sortingFilterController.importData(filter, sorting);
    }
}
