/// <summary>
/// The pet (intimacy) events and the player's progress in them. One shared instance, created on
/// first use; Reset (at logout) replaces it, dropping every loaded setting and record.
/// </summary>
public class EventManager
{
    static EventManager _instance;

    public static EventManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EventManager();
            }
            return _instance;
        }
    }

    public static void Reset()
    {
        _instance = new EventManager();
    }
}
