/// <summary>
/// The three base stats of a battle pet (HP, attack, recovery), kept as snapshots of where a
/// pet's numbers came from (its data, clan buildings, bonds).
/// </summary>
public class PetAbility
{
    public float hp;
    public float atk;
    public float rhp;
}
