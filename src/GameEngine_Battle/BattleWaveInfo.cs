namespace GameEngine_Battle
{
    /// <summary>Named by BattleMode_Normal's using aliases only; no code reads it.</summary>
    public class BattleWaveInfo
    {
    }
}
