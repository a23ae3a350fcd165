/// <summary>State of the player's running expedition (sweep).</summary>
public enum ExpeditionStatus
{
    RUNNING,
    FINISHED
}
