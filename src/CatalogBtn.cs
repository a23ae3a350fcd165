/*
 * Holds the category id that CatalogMenu assigns and reads back.
 */
using UnityEngine;

public class CatalogBtn : MonoBehaviour
{
	private int m_CatID;

	public int CatID
	{
		get
		{
			return m_CatID;
		}
		set
		{
			m_CatID = value;
		}
	}
}
