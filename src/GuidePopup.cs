using UnityEngine;

/// <summary>The in-battle explanation popup (BattleMode_LinkGame.ShowGameExplain); closing it gives play back.</summary>
public class GuidePopup : MonoBehaviour
{
    public BattleMode_LinkGame core;

    public void OnClick_Close()
    {
        if (core != null)
            core.HideGameExplain();
        else
            Destroy(gameObject);
    }
}
