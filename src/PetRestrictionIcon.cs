/*
 * Turns a pet restriction into an icon sprite. Depending on the type, the restriction's value is
 * read as a pet clan or a block color, which gives a base name. Cooldown types add the suffix C
 * and disable types add B. For stat types, the optional arrow shows when param is zero or more.
 * Unknown types hide the object and blank the sprite.
 */
using UnityEngine;
using GameEngine_Pet;
using GameEngine_Battle;

public class PetRestrictionIcon : MonoBehaviour
{
    public UISprite typeIcon;
    public UISprite arrow;
    
    public void setRestriction(PetRestriction restriction)
    {
        gameObject.SetActive(true);

        // The tween is switched off on every call before the sprite changes.
        typeIcon.GetComponent<TweenAlpha>().enabled = false;


        string typeIconSpriteName = "";

        switch (restriction.getRestrictionType())
        {
            case PetRestrictionType.ClanStatModify:
                // For example, a value that casts to PetClanEnum.Heal gives Btn_Sort_Cure, and
                // param -10 hides the arrow.
                typeIconSpriteName = getClanSpritePreix(((PetClanEnum)restriction.value));
                typeIcon.spriteName = typeIconSpriteName;

			if(arrow != null)
				arrow.gameObject.SetActive(restriction.param >= 0);
                break;
            // The cooldown and disable branches leave the arrow as it was.
            case PetRestrictionType.ClanCDModify:
                typeIconSpriteName = getClanSpritePreix(((PetClanEnum)restriction.value)) + "C";
                typeIcon.spriteName = typeIconSpriteName;
                break;
            case PetRestrictionType.ColorStatModify:
                typeIconSpriteName = getPropertyPrefix((BlockType)restriction.value);
                typeIcon.spriteName = typeIconSpriteName;

			if(arrow != null)
				arrow.gameObject.SetActive(restriction.param >= 0);
                break;
            case PetRestrictionType.ColorCDMOdify:
                typeIconSpriteName = getPropertyPrefix((BlockType)restriction.value) + "C";
                typeIcon.spriteName = typeIconSpriteName;
                break;
            case PetRestrictionType.ClanDisable:
                typeIconSpriteName = getClanSpritePreix(((PetClanEnum)restriction.value)) + "B";
                typeIcon.spriteName = typeIconSpriteName;
                break;
            case PetRestrictionType.ColorDisable:
                typeIconSpriteName = getPropertyPrefix((BlockType)restriction.value) + "B";
                typeIcon.spriteName = typeIconSpriteName;
                break;
            default:
                gameObject.SetActive(false);
                typeIcon.spriteName = "";
                break;
        }
    }

    string getPropertyPrefix(BlockType blockType)
    {
        switch (blockType)
        {
            case BlockType.COLOR_RED:
				return "UI_Sort_Fire";
            case BlockType.COLOR_BLUE:
				return "UI_Sort_Water";
            case BlockType.COLOR_YELLOW:
				return "UI_Sort_Earth";
            case BlockType.COLOR_GREEN:
				return "UI_Sort_Wind";
            default:
                // An unlisted color gives an empty base, so a suffixed case yields just C or B.
                return "";
        }
    }

    string getClanSpritePreix(PetClanEnum clan)
    {
        switch (clan)
        {
            case PetClanEnum.Support:
                return "Btn_Sort_Aid";
            case PetClanEnum.Damage:
                return "Btn_Sort_Atk";
            case PetClanEnum.Heal:
                return "Btn_Sort_Cure";
            case PetClanEnum.Defence:
                return "Btn_Sort_Def";
            default:
                // An unlisted clan likewise gives an empty base.
                return "";
        }
    }

    /// <summary>
    /// 額外增加mask issue 漏黑
    /// </summary>
    public void disableTween()
    {
        typeIcon.GetComponent<TweenAlpha>().enabled = false;
    }

    public void setTeamRestriction()
    {
        // Changes only the sprite; it neither activates the object nor stops the tween.
        typeIcon.spriteName = "StageList_LimitedPetID";
    }
}
