/// <summary>
/// Kind of lucky wheel; the server sends it as "wheel_type" and takes it back as "type".
/// </summary>
public enum WheelType
{
    Normal = 0,
    Rich = 1,
}
