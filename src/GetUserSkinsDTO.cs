/*
 * Wraps a list of per-user pet-skin records.
 */
using System.Collections.Generic;
public class GetUserSkinsDTO
{
	public List<UserPetSkinsDTO> user_pet_skins;
}
