namespace GameEngine_Battle
{
    /// <summary>
    /// One battle (stage) the player can fight.
    /// </summary>
    public class BattleObject
    {
    }
}
