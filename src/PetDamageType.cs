/// <summary>
/// How a hit's damage was computed: scaled by attack (Normal), fixed (Pure) or a share of HP (Percent).
/// </summary>
public enum PetDamageType
{
    Normal,
    Pure,
    Percent,
}
