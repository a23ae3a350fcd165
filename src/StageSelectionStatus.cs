/// <summary>State of a stage icon on the chapter map.</summary>
public enum StageSelectionStatus
{
    StatusNone,
    StatusLocked,
    StatusCleared = 3,
    StatusDisabled,
    /// <summary>The stage to play next: open, as StatusNone shows it (the icon's setter knows that name).</summary>
    StatusCurrent = StatusNone
}
