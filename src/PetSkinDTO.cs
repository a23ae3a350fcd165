/// <summary>
/// One skin's settings: owning pet, order, base stats, level-up item and text.
/// </summary>
public class PetSkinDTO
{
	public string id;
	public string name;
	public string pet_id;
	public int order_id;
	public int base_hp;
	public int base_atk;
	public int base_def;
	public string dedicate_item; // 進化道具 id
	public string description;
}
