namespace Assets.Scripts.Framework.Utils
{
    /// <summary>Named by BattleMode_Normal's using alias only; no code calls it.</summary>
    public static class Console
    {
    }
}
