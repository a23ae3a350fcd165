/// <summary>
/// Battle-log record of one buff: each Status_Buff writes its id, type, flags and own values
/// into it (WriteFull / WriteReflect) through the BattleWriter indexer.
/// </summary>
public class BattleBuffWriter : BattleWriter
{
}
