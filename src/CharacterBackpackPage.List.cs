using System.Collections.Generic;
using System.Linq;
using GameEngine_Pet;
using UnityEngine;

/// <summary>
/// The character list page: the owned (summoned) pets, the pets not yet summoned or the gods, as a
/// grid of pet icons. Tapping an icon opens that character's detail page, or in a selection mode
/// hands the chosen characters to onConfirmSelection.
/// </summary>
public partial class CharacterBackpackPage
{
    private const string ICON_PREFAB = "Prefabs/Common/PetIconPrefab";

    [SerializeField]
    protected UIGrid grid;

    [SerializeField]
    protected UIScrollView listScrollView;

    [SerializeField]
    protected UILabel countLabel;

    public ConfirmSelectionDelegate onConfirmSelection;

    protected CharacterBackpackMode mode = CharacterBackpackMode.PetBackpack_summoned;

    protected readonly List<PetIconController_v2> icons = new List<PetIconController_v2>();

    protected readonly List<CharacterBaseInfo_v2> selected = new List<CharacterBaseInfo_v2>();

    /// <summary>The owned pets shown pass every one of these (CharacterFilterAction.checkFilter).</summary>
    protected readonly List<CharacterFilterAction> filterActions = new List<CharacterFilterAction>();

    /// <summary>The team the filters compare with (FilterMode.TeamUp).</summary>
    protected PlayerBattleTeam filterTeam;

    /// <summary>The sort popup's choice, applied in order; empty keeps rarity, then id.</summary>
    protected List<ItemFilterPopup.SortingEnum> sortList = new List<ItemFilterPopup.SortingEnum>();

    private const string SORT_POPUP_PREFAB = "Prefabs/Popup/ItemFilterPopup";

    public CharacterBackpackMode Mode
    {
        get { return mode; }
        set { mode = value; }
    }

    public override void pageSignature()
    {
        signature = PageSignature.CharacterBackpackPage;
    }

    /// <summary>Lists the owned pets (true) or the pets not yet summoned (false).</summary>
    public void setupPetListOutMode(bool summoned)
    {
        mode = summoned ? CharacterBackpackMode.PetBackpack_summoned : CharacterBackpackMode.PetBackpack_nonSummoned;
        selected.Clear();
        filterActions.Clear();
    }

    /// <summary>
    /// Lists the owned pets; with selectOne a tap picks that pet for onConfirmSelection instead of
    /// opening its detail page.
    /// </summary>
    public void setupOnePetMode(bool selectOne)
    {
        mode = selectOne ? CharacterBackpackMode.PetSelectOne : CharacterBackpackMode.PetBackpack_summoned;
        selected.Clear();
        filterActions.Clear();
    }

    /// <summary>
    /// Lists the owned pets that pass the filters (for a team slot: not the slot's pet, not in
    /// the team); a tap hands the chosen pet to onConfirmSelection.
    /// </summary>
    public void setupTeamSelectionMode(PlayerBattleTeam team, params CharacterFilterAction[] filters)
    {
        mode = CharacterBackpackMode.BattleTeamSelection;
        selected.Clear();
        filterTeam = team;
        filterActions.Clear();
        filterActions.AddRange(filters);
    }

    public override void Awake()
    {
        base.Awake();
        startupTitleUIMode = NavBar.TtileBarUIMode._1SortFilterButton;
    }

    public override void TitleBarBeforeIn()
    {
        base.TitleBarBeforeIn();
        ItemFilterPopup popup = Resources.Load<ItemFilterPopup>(SORT_POPUP_PREFAB);
        NavBar.Instance.setupTitleBarMode(NavBar.TtileBarUIMode._1SortFilterButton, popup != null ? popup.gameObject : null, Localization.Get("Filter"), false);
        NavBar.Instance.sortFilterButton.openSortFilter = OpenSortFilterPopup;
    }

    public void OpenSortFilterPopup(PopupPageContainer popup)
    {
        ItemFilterPopup filterPopup = popup as ItemFilterPopup;
        if (filterPopup == null)
        {
            return;
        }
        filterPopup.importSortFilterData(new List<ItemFilterPopup.FilterEnum>(), sortList);
        filterPopup.OnSortingFilterColsed = delegate (List<ItemFilterPopup.FilterEnum> filterList, List<ItemFilterPopup.SortingEnum> sortingList)
        {
            sortList = sortingList;
            Refresh();
        };
    }

    public override void didAppear()
    {
        base.didAppear();
        Refresh();
    }

    /// <summary>The characters this mode shows, strongest rarity first, then highest level.</summary>
    public virtual List<CharacterBaseInfo_v2> CollectList()
    {
        PlayerData player = MainGameController.RunningGame.playerInfo;
        IEnumerable<CharacterBaseInfo_v2> list;
        switch (mode)
        {
            case CharacterBackpackMode.AllGodBackpack:
            case CharacterBackpackMode.GodOneShootSelection:
                list = player.GodPetList.Values.Cast<CharacterBaseInfo_v2>();
                break;
            case CharacterBackpackMode.PetBackpack_nonSummoned:
                HashSet<string> owned = new HashSet<string>(player.PetList.Values.Select(p => p.pet_id));
                Dictionary<string, CharacterBaseInfo_v2> all = ServerSettingManager.Instance.dict_AllPetBaseInfo;
                list = all == null ? Enumerable.Empty<CharacterBaseInfo_v2>() : all.Values.Where(p => !owned.Contains(p.pet_id));
                break;
            default:
                list = player.PetList.Values.Where(p => filterActions.All(f => f.checkFilter(p, filterTeam))).Cast<CharacterBaseInfo_v2>();
                break;
        }
        IOrderedEnumerable<CharacterBaseInfo_v2> sorted = list.OrderBy(p => 0);
        foreach (ItemFilterPopup.SortingEnum sort in sortList)
        {
            sorted = SortBy(sorted, sort);
        }
        return sorted.ThenByDescending(p => (int)p.rarity).ThenBy(p => p.pet_id).ToList();
    }

    /// <summary>
    /// One sort of the popup: newest first, element, or the highest HP, ATK, RHP, star, quality or
    /// rarity first. A character not owned counts its base stats and no star or quality.
    /// </summary>
    static IOrderedEnumerable<CharacterBaseInfo_v2> SortBy(IOrderedEnumerable<CharacterBaseInfo_v2> list, ItemFilterPopup.SortingEnum sort)
    {
        switch (sort)
        {
            case ItemFilterPopup.SortingEnum.CreateTime:
                return list.ThenByDescending(p => p.create_time);
            case ItemFilterPopup.SortingEnum.Property:
                return list.ThenBy(p => p.PropertyList.Count > 0 ? (int)p.PropertyList[0].ID : int.MaxValue);
            case ItemFilterPopup.SortingEnum.HP:
                return list.ThenByDescending(p => Stat(p, 0));
            case ItemFilterPopup.SortingEnum.ATK:
                return list.ThenByDescending(p => Stat(p, 1));
            case ItemFilterPopup.SortingEnum.RHP:
                return list.ThenByDescending(p => Stat(p, 2));
            case ItemFilterPopup.SortingEnum.Star:
                return list.ThenByDescending(p => p is PetSerializedData_v2 ? ((PetSerializedData_v2)p).starId : p is GodSerializedData ? ((GodSerializedData)p).starData.Id : -1);
            case ItemFilterPopup.SortingEnum.Quality:
                return list.ThenByDescending(p => p is PetSerializedData_v2 ? ((PetSerializedData_v2)p).qualityId : -1);
            case ItemFilterPopup.SortingEnum.CharacterRanking:
                return list.ThenByDescending(p => (int)p.rarity);
            default:
                return list;
        }
    }

    /// <summary>HP (0), ATK (1) or RHP (2) of an owned pet or god, else the base value.</summary>
    static float Stat(CharacterBaseInfo_v2 p, int which)
    {
        PetSerializedData_v2 pet = p as PetSerializedData_v2;
        if (pet != null)
        {
            return which == 0 ? pet.FullHP : which == 1 ? pet.Attack : pet.RecoveryHP;
        }
        GodSerializedData god = p as GodSerializedData;
        if (god != null)
        {
            return which == 0 ? god.FullHP : which == 1 ? god.Attack : god.RecoveryHP;
        }
        return which == 0 ? p.base_hp : which == 1 ? p.base_atk : p.base_rhp;
    }

    public void Refresh()
    {
        List<CharacterBaseInfo_v2> list = CollectList();
        GameObject prefab = Resources.Load(ICON_PREFAB) as GameObject;
        while (icons.Count < list.Count && prefab != null)
        {
            PetIconController_v2 icon = Instantiate(prefab, grid.transform).GetComponent<PetIconController_v2>();
            icon._iconClicked = OnIconClicked;
            icons.Add(icon);
        }
        for (int i = 0; i < icons.Count; i++)
        {
            bool used = i < list.Count;
            icons[i].gameObject.SetActive(used);
            if (used)
            {
                icons[i].setupIcon(list[i], PetIconController_v2.Mode.Normal);
            }
        }
        if (countLabel != null)
        {
            countLabel.text = list.Count.ToString();
        }
        grid.Reposition();
        if (listScrollView != null)
        {
            listScrollView.ResetPosition();
        }
    }

    protected virtual void OnIconClicked(PetIconController_v2 icon)
    {
        int index = icons.IndexOf(icon);
        List<CharacterBaseInfo_v2> list = CollectList();
        if (index < 0 || index >= list.Count)
        {
            return;
        }
        CharacterBaseInfo_v2 data = list[index];
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        switch (mode)
        {
            case CharacterBackpackMode.PetSelectOne:
            case CharacterBackpackMode.BattleTeamSelection:
            case CharacterBackpackMode.GodOneShootSelection:
                selected.Clear();
                selected.Add(data);
                if (onConfirmSelection != null)
                {
                    onConfirmSelection(new List<CharacterBaseInfo_v2>(selected));
                }
                PagesManager.TapBackButton();
                break;
            case CharacterBackpackMode.PetBackpack_summoned:
            case CharacterBackpackMode.PetBackpack_nonSummoned:
                OpenPetDetail(data);
                break;
        }
    }

    protected void OpenPetDetail(CharacterBaseInfo_v2 data)
    {
        PetDetailPage_v2 petDetail = MainSceneController.Instance.GetPetDetail(true).GetComponent<PetDetailPage_v2>();
        petDetail.changeMode(mode == CharacterBackpackMode.PetBackpack_summoned ? PetDetailPage_v2.DisplayMode.SummonedPet : PetDetailPage_v2.DisplayMode.Summoning, false);
        petDetail.importData(data);
        petDetail.onPetDetailClose = delegate(CharacterBaseInfo_v2 petDetailData, bool hadUpdate)
        {
            if (hadUpdate)
            {
                Refresh();
            }
        };
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(petDetail, transform, true);
    }
}
