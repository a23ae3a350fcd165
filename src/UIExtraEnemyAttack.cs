/*
 * Shows a whole-number percent with a sign, so 20 becomes "20%".
 */
using UnityEngine;

/// <summary>
/// 共鬥戰鬥中, 顯示 "協鬥機制造成攻擊減少的 debuff"
/// </summary>
public class UIExtraEnemyAttack : MonoBehaviour
{
	public UIWidget widget;
	public UILabel label;

	public void SetPercent(int percent)
	{
		label.text = string.Format("{0}%", percent);
	}
}
