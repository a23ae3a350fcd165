/// <summary>Story chapter difficulty; its number is the %DIFFICULTY% of APIPath.MapGroup.</summary>
public enum ChapterDifficulty
{
    Normal = 0,
    Normcal = Normal,
    Hard = 1,
    Expert = 2
}
