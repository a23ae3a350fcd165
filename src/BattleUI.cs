using UnityEngine;

/// <summary>
/// The battle screen's widgets that the modes and the core switch on and fill: HP bars, wave,
/// round limit, drop counters, the pause/chat/auto/pass buttons, the story player and the
/// layers that effects are drawn into.
/// </summary>
public class BattleUI : MonoBehaviour
{
    public HpBar playerHpBar;
    public HpBar enemyHpBar;
    public UiWave battleWave;
    public UiRoundLimit roundLimit;
    public UIExtraEnemyAttack extraEnemyAttack;
    public UiDroppedCoins dropCoins;
    public UiDroppedChest dropChest;

    public UIButton btnPause;
    public UIButton btnChat;
    public ButtonAuto btnAuto;
    public ButtonAuto btnSemiAuto;
    public ButtonAuto btnPass;

    public StoryPlayer Story;

    /// <summary>Layer above the board (popups of a mode such as the game explanation).</summary>
    public Transform drawAfter;
    /// <summary>Top layer that dropped rewards fly in.</summary>
    public Transform top_UI;
}
