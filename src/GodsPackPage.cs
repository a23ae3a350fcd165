/*
 * The page starts in all-gods mode before the base Awake runs. In that mode a tap finds the god at
 * the icon's position in CollectList and opens its GodLevelUpPage as a new navigation layer. The
 * list refreshes on close only if something changed. In other modes the tap is handled by the base
 * page.
 */
using GameEngine_Pet;

/// <summary>
/// The god list: the character list page in its god modes (all gods, or pick one god). Tapping a
/// god opens its level-up board.
/// </summary>
public class GodsPackPage : CharacterBackpackPage
{
    public override void Awake()
    {
        mode = CharacterBackpackMode.AllGodBackpack;
        base.Awake();
    }

    public override void pageSignature()
    {
        signature = PageSignature.GodsPackPage;
    }

    protected override void OnIconClicked(PetIconController_v2 icon)
    {
        if (mode != CharacterBackpackMode.AllGodBackpack)
        {
            base.OnIconClicked(icon);
            return;
        }
        // Icon and list positions are taken to match. An index outside the list, or an entry that
        // is not a god, is ignored.
        int index = icons.IndexOf(icon);
        var list = CollectList();
        if (index < 0 || index >= list.Count)
        {
            return;
        }
        GodSerializedData god = list[index] as GodSerializedData;
        if (god == null)
        {
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        GodLevelUpPage page = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Pages UI/GodLevelUpPage") as UnityEngine.GameObject).GetComponent<GodLevelUpPage>();
        // The list refreshes only when the level-up page reports an update.
        page.pageIsClosed = delegate(GodSerializedData godData, bool hadUpdate)
        {
            if (hadUpdate)
            {
                Refresh();
            }
        };
        page.importGodData(god);
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page, transform, true);
    }
}
