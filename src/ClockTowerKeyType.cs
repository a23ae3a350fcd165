/// <summary>The key items that unlock clock-tower (event) stages; Converter maps them to item ids.</summary>
public enum ClockTowerKeyType
{
    CHAPTER_MATERIALS = 0,
    CHAPTER_ENERGY = 1,
}
