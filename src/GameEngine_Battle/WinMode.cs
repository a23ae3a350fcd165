namespace GameEngine_Battle
{
    /// <summary>
    /// A stage's "mode_type": how the battle is won. Only energy stages are told apart by the code.
    /// </summary>
    public enum WinMode
    {
        normal = 0,
        energy = 1,
    }
}
