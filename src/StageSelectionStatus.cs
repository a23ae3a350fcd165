/// <summary>State of a stage icon on the chapter map.</summary>
public enum StageSelectionStatus
{
    StatusNone,
    StatusLocked,
    StatusCurrent,
    StatusCleared,
    StatusDisabled
}
