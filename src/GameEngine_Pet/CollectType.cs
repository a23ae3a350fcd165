namespace GameEngine_Pet
{
    /// <summary>
    /// How a pet kind is collected; the server sends it as "collect_type".
    /// </summary>
    public enum CollectType
    {
        None = 0,
        Summon = 1
    }
}
