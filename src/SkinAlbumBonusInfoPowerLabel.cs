/*
 * Draws one bonus row: its description, its threshold count and an active or inactive look.
 */
using UnityEngine;

public class SkinAlbumBonusInfoPowerLabel : SkinAlbumBonusInfoPowerLabelAbstract
{

    [SerializeField]
    private UILabel descriptionLabel;

    [SerializeField]
    private UILabel countLabel;
    
    [SerializeField]
    private UISprite starSprite;

    [SerializeField]
    private UISprite bgSprite;
    
    [SerializeField]
    private UISprite countSprite;

    public override void SetActiveCount(int _count)
    {
        countLabel.text = _count.ToString();

    }

    public override void SetDescription(string _msg)
    {
        descriptionLabel.text = _msg;

    }

    /// <summary>
    /// Starts from the active look and swaps the sprites and both colors only when inactive. The
    /// star is shown only when active, and the count text stays white when active.
    /// </summary>
    public override void SetIsActiveUI(bool _b)
    {
        starSprite.gameObject.SetActive(_b);

        Color _color;
        _color = new Color();
        Color _c2 = Color.white;

        ColorUtility.TryParseHtmlString("#320909", out _color);
        string _bgSpriteName = "UI_UnlockBox02_01";
        var _countSpriteName = "UI_AccountNumberBox_02";

        if (_b == false)
        {
            ColorUtility.TryParseHtmlString("#939393", out _color);
            ColorUtility.TryParseHtmlString("#C7C7C7", out _c2);

            _bgSpriteName = "UI_UnlockBox02_02";
            _countSpriteName = "UI_AccountNumberBox_01";
        }

        countSprite.spriteName = _countSpriteName;
        bgSprite.spriteName = _bgSpriteName;

        descriptionLabel.color = _color;
        countLabel.color = _c2;

    }
}
