/*
 * Holds the pet-skin setting lists for skins, experience per level and collection bonuses.
 */
using System.Collections.Generic;
public class GetSettingsDTO
{
	public List<PetSkinDTO> pet_skins;
	public List<PetSkinEXPDTO> pet_skin_exp;
	public List<PetSkinAccBonusesDTO> pet_skin_account_bonuses;
}
