/*
 * Animates the shield bar down to a target fill in steps of 0.05 per yield, so going from 1 to 0.6
 * takes 8 steps.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 共鬥戰鬥, 聖盾數值
/// </summary>
public class HolyShield : MonoBehaviour
{
    public UILabel shieldName;
    public UISprite shieldBar;

    const float deltaTime = 0.01f;

    Coroutine running;

    public void SetAmount(float amount)
    {
        if (running != null)
            StopCoroutine(running);
        running = StartCoroutine(Set(amount));
    }

    public IEnumerator Set(float amount)
    {
        while (shieldBar.fillAmount > amount)
        {
            shieldBar.fillAmount = Mathf.Max(shieldBar.fillAmount - 0.05f, amount);
            yield return deltaTime;
        }

        // A target above the current fill skips the loop and is set here at once.
        shieldBar.fillAmount = amount;
    }
}
