/*
 * Declares the backpack page's viewing modes and the callback signature for confirming a
 * selection, which receives the selected pets and defaults to null when none are passed.
 */
#region

using System.Collections.Generic;
using GameEngine_Pet;

#endregion

public partial class CharacterBackpackPage : PageControllerBase
{
    public enum CharacterBackpackMode
    {
        PetBackpack_summoned,
        PetBackpack_nonSummoned,
        BattleTeamSelection,
        GodOneShootSelection,
        AllGodBackpack,
        PetSelectOne,
        PVPTowerPetPoolSelection,
    }
    
    public delegate void ConfirmSelectionDelegate(List<CharacterBaseInfo_v2> selectedPetDatalist = null);
}
