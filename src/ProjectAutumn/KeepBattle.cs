namespace ProjectAutumn
{
    /// <summary>
    /// Bundles kept for the battle scenes (link match, PvP, guild raid).
    /// </summary>
    public class KeepBattle : KeepBundles
    {
        static KeepBattle instance;

        public static KeepBattle GetInstance()
        {
            if (instance == null)
            {
                instance = new KeepBattle();
            }
            return instance;
        }
    }
}
