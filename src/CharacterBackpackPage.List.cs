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
    }

    /// <summary>
    /// Lists the owned pets; with selectOne a tap picks that pet for onConfirmSelection instead of
    /// opening its detail page.
    /// </summary>
    public void setupOnePetMode(bool selectOne)
    {
        mode = selectOne ? CharacterBackpackMode.PetSelectOne : CharacterBackpackMode.PetBackpack_summoned;
        selected.Clear();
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
                list = player.PetList.Values.Cast<CharacterBaseInfo_v2>();
                break;
        }
        return list.OrderByDescending(p => (int)p.rarity).ThenBy(p => p.pet_id).ToList();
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
