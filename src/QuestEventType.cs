/// <summary>
/// Kind of a quest event ("event_type"); 0 is sent for no particular kind.
/// </summary>
public enum QuestEventType
{
    Carnival = 1,
}
