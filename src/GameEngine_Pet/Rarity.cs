namespace GameEngine_Pet
{
    /// <summary>
    /// Rarity of a pet, lowest first, as the server numbers it (1 = N ... 5 = SSR+, 6 = event pet).
    /// </summary>
    public enum Rarity
    {
        N = 1,
        R = 2,
        SR = 3,
        SSR = 4,
        SSR_Plus = 5,
        Event = 6
    }
}
