namespace ProjectAutumn
{
    /// <summary>
    /// Bundles kept for the main (menu) scene.
    /// </summary>
    public class KeepMenu : KeepBundles
    {
        static KeepMenu instance;

        public static KeepMenu GetInstance()
        {
            if (instance == null)
            {
                instance = new KeepMenu();
            }
            return instance;
        }
    }
}
