/*
 * List element holding an icon, a closed marker and a name label for one item location.
 */
using UnityEngine;

public class LocationCell : ListEleBase
{
    [SerializeField]
    protected UISprite m_LocationIcon;
    [SerializeField]
    protected UISprite m_Closed;
    [SerializeField]
    protected UILabel m_ItemName;

    void Start()
    {
       
    }

    void Update()
    {

    }

}
