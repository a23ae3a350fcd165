/*
 * A row view for one collection bonus. The concrete class writes the description and count, and
 * switches sprites and colours between an active and an inactive look.
 */
using UnityEngine;

public abstract class SkinAlbumBonusInfoPowerLabelAbstract : MonoBehaviour
{
    public abstract void SetDescription(string _msg);
    public abstract void SetIsActiveUI(bool _b);
    public abstract void SetActiveCount(int _count);
}

public class SkinAlbumBonusInfoPowerLabel : SkinAlbumBonusInfoPowerLabelAbstract
{
    [SerializeField]
    private UILabel descriptionLabel, countLabel;
    [SerializeField]
    private UISprite starSprite, bgSprite, countSprite;

    public override void SetActiveCount(int _count)
    {
        countLabel.text = _count.ToString();
    }

    public override void SetDescription(string _msg)
    {
        descriptionLabel.text = _msg;
    }

    /// <summary>
    /// When active, the star is shown, the description is dark red and the count is white. When
    /// inactive, both texts turn grey and the other background and count-box sprites are used.
    /// </summary>
    public override void SetIsActiveUI(bool _b)
    {
        starSprite.gameObject.SetActive(_b);
        Color mainColor = new Color();
        Color subColor = Color.white;
        ColorUtility.TryParseHtmlString("#320909", out mainColor);
        var bgName = "UI_UnlockBox02_01";
        var countBgName = "UI_AccountNumberBox_02";

        if (!_b)
        {
            ColorUtility.TryParseHtmlString("#939393", out mainColor);
            ColorUtility.TryParseHtmlString("#C7C7C7", out subColor);
            bgName = "UI_UnlockBox02_02";
            countBgName = "UI_AccountNumberBox_01";
        }

        countSprite.spriteName = countBgName;
        bgSprite.spriteName = bgName;
        descriptionLabel.color = mainColor;
        countLabel.color = subColor;
    }
}
