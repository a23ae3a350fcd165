/*
 * A partial section of the backpack page that declares its selection modes and the callback type
 * used to pass back the chosen pet data list.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using LitJson;
using Newtonsoft.Json;

public partial class CharacterBackpackPage : PageControllerBase
{

	public enum CharacterBackpackMode{
        PetBackpack_summoned,
        PetBackpack_nonSummoned,
		BattleTeamSelection,
		GodOneShootSelection,
        AllGodBackpack,
        PetSelectOne,
        PVPTowerPetPoolSelection
    };

	public delegate void ConfirmSelectionDelegate(List<GameEngine_Pet.CharacterBaseInfo_v2> selectedPetDatalist = null);

}
