/// <summary>Where a tutorial guide dialog sits on screen.</summary>
public enum GuideDialogPosition
{
    Top,
    Center,
    Bottom
}
