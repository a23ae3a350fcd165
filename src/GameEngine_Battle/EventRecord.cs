namespace GameEngine_Battle
{
    /// <summary>An event record a battle carries (BattleMeta.eventRecord); no code reads its fields.</summary>
    public class EventRecord
    {
    }
}
