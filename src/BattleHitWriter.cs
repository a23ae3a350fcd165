/// <summary>
/// Battle-log records of hits; Attack is one hit, passed along when damage is reflected.
/// </summary>
public class BattleHitWriter : BattleWriter
{
    public class Attack : BattleWriter
    {
    }
}
