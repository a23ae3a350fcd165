/*
 * Scales each grid child between the min and max scale by its distance from the panel's centre, up
 * to one cell width.
 */
using UnityEngine;

public class ScaleChild : MonoBehaviour
{
	public UIGrid m_Grid;

	public float m_MaxScale = 1f;

	public float m_MinScale = 0.7f;

	public void ReScaleChild()
	{
		if (GetComponent<UIPanel>() != null)
		{
			float num = base.gameObject.transform.localPosition.x;
			float cellWidth = m_Grid.cellWidth;
			float num2 = m_MaxScale - m_MinScale;
			foreach (Transform child in m_Grid.GetChildList())
			{
				// With panel x -100, cell width 300 and min 0.7, max 1: a child at x 100 gets
				// scale 1, at x 250 gets 0.85, and any farther gets 0.7.
				float num3 = Mathf.Abs(num + child.localPosition.x);
				float num4 = 1f - Mathf.Min(num3, cellWidth) / cellWidth;
				float num5 = m_MinScale + num2 * num4;
				child.localScale = new Vector3(num5, num5);
			}
		}
	}
}
