/// <summary>
/// One level row: its exp mark, the next-level exp and the ability rate.
/// </summary>
public class PetSkinEXPDTO
{
	public string id;
	public int lv;
	public int exp;
	public int nextExp;
	public float ability_rate;
}
