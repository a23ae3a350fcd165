/// <summary>
/// Kinds of team figure; TeamPropertyIcon builds its sprite name from the member name,
/// "TeamProperty_Speed".
/// </summary>
public enum TeamPropertyType
{
    Speed
}
