/// <summary>
/// Kind of a summon machine's pool, the machine's "type_id". Only the number is kept: no caller
/// tells one kind from another.
/// </summary>
public enum GachaPool
{
    None = 0,
}
