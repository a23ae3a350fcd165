namespace GameEngine_Pet
{
    /// <summary>
    /// Base information of one god, as the server's god settings give it.
    /// </summary>
    public class GodBaseInfo
    {
    }
}
