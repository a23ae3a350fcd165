/*
 * Shows the round as "round/limit". A limit of zero or less becomes 1, and round is clamped into
 * 1..limit, so 7 of 5 shows 5/5.
 */
using UnityEngine;

public class UiRoundLimit : MonoBehaviour
{
    public UIWidget widget;
    public UILabel label;

	public int round;
	public int limit;
	[Range(0f, 1f)]
	public float percent;

	public void SetRound(int r)
	{
		if (limit <= 0)
			limit = 1;

		round = Mathf.Clamp(r, 1, limit);
		percent = Mathf.Clamp01((float)round / (float)limit);

        label.text = string.Format("{0}/{1}", round, limit);
	}

}
