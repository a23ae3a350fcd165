/*
 * Plain pair of category id and sprite file path, which CatalogMenu turns into buttons.
 */
using UnityEngine;

public class CatalogData
{
    private int m_CatID;
    private string m_SpriteName;
    public int CatID { get { return m_CatID; } set { m_CatID = value; } }
    public string SpriteName { get { return m_SpriteName; } set { m_SpriteName = value; } }
}
