/// <summary>
/// Life cycle of one state of a simple state machine.
/// </summary>
public enum SimpleStateStatus
{
    Init,
    Update,
    Finish
}
