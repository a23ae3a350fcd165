/*
 * Shows one guild member's row in the donation ranking: the name, the donation points and the
 * experience contributed.
 */
using UnityEngine;

public class GuildDonateRankingCell : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel donatePointLabel;
    public UILabel expLabel;
    public UILabel PVPRaningLabel;
    public UISprite PVPRankingIcon;
    public UISprite PositionBGSprite;

	/// <summary>
	/// Only the three text labels are set here; the PVP ranking label, its icon and the position
	/// background are not changed.
	/// </summary>
	public void importData(string memberName, int donatePointPoint, int exp)
    {
        nameLabel.text = memberName;
        donatePointLabel.text = donatePointPoint.ToString();
        expLabel.text = exp.ToString();
    }
}
