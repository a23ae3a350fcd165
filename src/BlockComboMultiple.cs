using GameEngine_Pet.Skill;

/// <summary>
/// A buff that raises the combo damage multiple while it is on a player's pet:
/// CoreGameSystem.GetComboMultiple adds what each one returns for the combo count to the base
/// multiple (each is handed the base, not a running total).
/// </summary>
public abstract class BlockComboMultiple : Status_Buff
{
    public abstract float GetComboMultiple(int combo, float baseMultiple);
}
