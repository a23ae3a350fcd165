/*
 * One row in the level-up or star-up popup, showing an effect's current value and its next value
 * or range. The first Setup covers the base stats (attack, hp, recovery) by comparing the glyph
 * before and after. The second covers an extra effect from a GlyphEffect record and a total. With
 * isResult set, both hand off to StarUpUpdate, which rewrites the current value in a highlight
 * color.
 */
using UnityEngine;

public class GlyphEffectCell : MonoBehaviour
{
    public UISprite statusIcon;
    public UISprite arrowIcon;
    public GameObject currentGroup;
    public UILabel effectNameLabel;
    public UILabel currentAbiLabel;
    public UILabel newAbiLabel;
    public UISprite newSprite;

    float currentAbi;
    float nextAbi;
    GlyphEffect glyphEffect;
    public void Setup(GlyphLevelUpPopup.LevelUpMode mode, UserGlyph befroeGlyph, UserGlyph afterGlyph, GlyphEffectType glyphEffectType, bool isResult = false)
    {
        // Result mode reads only the before glyph's stat; effect types other than the three base
        // stats leave the row unchanged.
        if (isResult)
        {
            var abi = GlyphHelper.BattleAbility(befroeGlyph);
            switch (glyphEffectType)
            {
                case GlyphEffectType.IncreaseAtk:
                    this.StarUpUpdate((int)abi.atk, false, false);
                    break;
                case GlyphEffectType.IncHp:
                    this.StarUpUpdate((int)abi.hp, false, false);
                    break;
                case GlyphEffectType.IncRHP:
                    this.StarUpUpdate((int)abi.rhp, false, false);
                    break;
                default:
                    break;
            }
        }
        else
        {
            var beforeAbi = GlyphHelper.BattleAbility(befroeGlyph);
            var afterAbi = GlyphHelper.BattleAbility(afterGlyph);
            switch (glyphEffectType)
            {
                case GlyphEffectType.IncreaseAtk:
                    this.effectNameLabel.text = "[FAE5A6FF]" + Localization.Get("attackPower") + "[-]";
                    this.statusIcon.spriteName = "Icon_Attack";
                    // Values are truncated by the int cast, e.g. 12.7 becomes 12, and then stored
                    // as float.
                    this.currentAbi = (int)beforeAbi.atk;
                    this.nextAbi = (int)afterAbi.atk;
                    break;
                case GlyphEffectType.IncHp:
                    this.effectNameLabel.text = "[FAE5A6FF]" + Localization.Get("hp") + "[-]";
                    this.statusIcon.spriteName = "Icon_HP";
                    this.currentAbi = (int)beforeAbi.hp;
                    this.nextAbi = (int)afterAbi.hp;
                    break;
                case GlyphEffectType.IncRHP:
                    this.effectNameLabel.text = "[FAE5A6FF]" + Localization.Get("recoverHp") + "[-]";
                    this.statusIcon.spriteName = "Icon_Recovery";
                    this.currentAbi = (int)beforeAbi.rhp;
                    this.nextAbi = (int)afterAbi.rhp;
                    break;
            }
            switch (mode)
            {
                case GlyphLevelUpPopup.LevelUpMode.LevelUp:
                    this.currentAbiLabel.text = "[FAE5A6FF]+[-]" + currentAbi;
                    this.newAbiLabel.text = "+" + nextAbi;
                    break;
                case GlyphLevelUpPopup.LevelUpMode.StarUp:
                    // Star-up looks up the before glyph's first effect and caches it; its
                    // star_up_range sets the preview range.
                    var s = InfoManagerOf<GlyphEffect>.instance.Get(befroeGlyph.info.effectId_1);
                    this.glyphEffect = s;
                    this.arrowIcon.gameObject.SetActive(false);
                    this.currentAbiLabel.text = "[FAE5A6FF]+[-]" + currentAbi;
                    // The range runs from current plus a fifth of star_up_range, rounded to two
                    // places, up to current plus the whole range; e.g. current 100 and range 10
                    // shows "+102 ~ +110".
                    float extraEffectNewValue = currentAbi + s.star_up_range;
                    var cur = System.Math.Round(currentAbi + s.star_up_range / 5, 2);
                    this.newAbiLabel.text = "+" + cur + " ~ +" + extraEffectNewValue;
                    break;
            }
        }
    }

    public void Setup(GlyphLevelUpPopup.LevelUpMode mode, GlyphEffect glyphEffect, float total, bool isResult = false, bool isNew = false)
    {
        this.glyphEffect = glyphEffect;

        // A finished, non-new extra effect only refreshes its value, with "%" added for percentage
        // types, and returns early.
        if (isResult && !isNew)
        {
            this.StarUpUpdate(total, glyphEffect.IsPercentages(glyphEffect.effectType), true);
            return;
        }

        this.statusIcon.gameObject.SetActive(false);
        this.currentGroup.transform.localPosition = new Vector3(-250, -25f, 0f);
        this.currentAbi = total;
        // E.g. total 5 and range 2.5 give a next value of 7.5; star-up then shows "+5.5 ~ +7.5",
        // with "%" on both ends for percentage effects.
        this.nextAbi = total + glyphEffect.star_up_range;
        switch (mode)
        {
            case GlyphLevelUpPopup.LevelUpMode.LevelUp:
                this.newAbiLabel.text = "+" + nextAbi;
                break;
            case GlyphLevelUpPopup.LevelUpMode.StarUp:
                this.arrowIcon.gameObject.SetActive(false);
                var cur = System.Math.Round(total + glyphEffect.star_up_range / 5, 2);
                if (glyphEffect.IsPercentages(glyphEffect.effectType))
                {
                    this.newAbiLabel.text = "+" + cur + "% ~ +" + nextAbi + "%";
                }
                else
                {
                    this.newAbiLabel.text = "+" + cur + " ~ +" + nextAbi;
                }
                break;
        }
        // The separate current label is hidden because the current value is shown inside the
        // formatted description.
        this.currentAbiLabel.gameObject.SetActive(false);
        this.effectNameLabel.text = "[FAE5A6FF]" + Localization.Format(glyphEffect.description, new object[] {
            "[FFFFFFFF]" + currentAbi + "[-]"
        }) + "[-]";
        // A new effect shows newSprite instead of a next value.
        if (isNew)
        {
            this.newAbiLabel.gameObject.SetActive(false);
            this.newSprite.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Replaces the stored current value and label; with isExtraEffect it also rewrites the
    /// description, which reads the glyphEffect cached by an earlier Setup.
    /// </summary>
    public void StarUpUpdate(float newAbi, bool isPercent = false, bool isExtraEffect = false)
    {
        currentAbi = newAbi;
        var amount = isPercent ? currentAbi.ToString() + "%" : currentAbi.ToString();
        this.currentAbiLabel.text = "[FAE5A6FF]+[-][07C9FBFF]" + amount + "[-]";
        if (isExtraEffect)
        {
            effectNameLabel.text = "[FAE5A6FF]" + Localization.Format(glyphEffect.description, new object[] {
            "[07C9FBFF]" + currentAbi + "[-]"
        }) + "[-]";
        }
    }

}
