/// <summary>
/// The player's PvP tower run. One shared instance, created on first use; Reset (at logout)
/// replaces it, dropping the run's state.
/// </summary>
public class PVPTowerManager
{
    static PVPTowerManager _instance;

    public static PVPTowerManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PVPTowerManager();
            }
            return _instance;
        }
    }

    public static void Reset()
    {
        _instance = new PVPTowerManager();
    }
}
