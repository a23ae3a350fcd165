/// <summary>
/// One skin a user holds, with its level, exp, equip flag and timestamps.
/// </summary>
public class UserPetSkinsDTO
{
	public string id;
	public string user_id;
	public string pet_id;
	public string pet_skin_id;
	public int lv;
	public int exp;
	public int is_equip;
	public string create_time;
	public string last_updated_time;
}
