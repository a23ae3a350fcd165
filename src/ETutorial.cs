/// <summary>
/// Values of the guided tutorial steps.
/// </summary>
public static class ETutorial
{
    /// <summary>
    /// In the pet level-up step, the finger moves from the add button to confirm once the chosen
    /// target level reaches this level.
    /// </summary>
    public const int TUTORIAL_LEVEL_UP_THREASHOLD = 5;
}
