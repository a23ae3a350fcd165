/// <summary>
/// One bonus tier: hp, atk and def amounts, each with a type code, unlocked by count.
/// </summary>
public class PetSkinAccBonusesDTO
{
	public string id;
	public int count;
	public int hp_bonus;
	public int hp_type;
	public int atk_bonus;
	public int atk_type;
	public int def_bonus;
	public int def_type;
	public string descrption;
}
