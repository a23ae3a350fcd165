/*
 * Fills a popup with two parallel label texts, one of stat names and one of bonus values, where
 * line n of each belongs together. Setup first writes the pet's glyph battle totals: three lines,
 * or eight in PVP. It then adds one line per distinct glyph effect id, summing the current values
 * of all equipped glyph effects that share that id. In PVP, effects whose types
 * CheckPVPEffectRemove lists are left out of the sums.
 */
using com.mod.mvvmframe.localization;
using System.Linq;
using System.Collections.Generic;

public class GlyphAbilitySumPopup : PopupPageContainer
{
    public UILabel AbiNameLabel = null;
    public UILabel AbiSumLabel = null;

    public void Setup(GameEngine_Pet.PetSerializedData_v2 petData, bool isPVP)
    {
        BattleAbility battleAbility = GlyphHelper.PetGlyphBattleAbility(petData, isPVP);
        string strAbiName = string.Empty;
        string strAbiSum = string.Empty;

        strAbiName += Localization.Get("attackPower");
        strAbiName += "\n" + Localization.Get("hp");
        strAbiName += "\n" + Localization.Get("recoverHp");

        strAbiSum += "+" + battleAbility.atk.ToString();
        strAbiSum += "\n+" + battleAbility.hp.ToString();
        strAbiSum += "\n+" + battleAbility.rhp.ToString();

        if (isPVP)
        {
            strAbiName += "\n" + Localization.Get("GlyphEffect_Speed");
            strAbiName += "\n" + Localization.Get("GlyphEffect_CritRate");
            strAbiName += "\n" + Localization.Get("GlyphEffect_CritDamage");
            strAbiName += "\n" + Localization.Get("GlyphEffect_BlockRate");
            strAbiName += "\n" + Localization.Get("GlyphEffect_BlockPercent");

            strAbiSum += "\n+" + battleAbility.speed.ToString();
            strAbiSum += "\n+" + battleAbility.critRate.ToString() + "%";
            strAbiSum += "\n+" + battleAbility.critDamage.ToString() + "%";
            strAbiSum += "\n+" + battleAbility.blockRate.ToString() + "%";
            strAbiSum += "\n+" + battleAbility.blockPercent.ToString() + "%";
        }

        // Keyed by effectId so that several glyphs giving the same effect collapse into one line;
        // for example, values 1.5 and 2.25 sum to 3.75.
        Dictionary<string, float> summedUps = new Dictionary<string, float>();
        List<GlyphEffect> effectList = GlyphHelper.GetEquipedGlyph(petData, isPVP, false).SelectMany((g) => GlyphHelper.ListOfEffect(g)).ToList();
        // valueList is paired with effectList by index, which holds only while both
        // GetEquipedGlyph calls return the glyphs in the same order and each glyph yields as many
        // values as effects.
        List<float> valueList = GlyphHelper.GetEquipedGlyph(petData, isPVP, false).SelectMany((g) => GlyphHelper.ListOfEffectCurrentValue(g)).ToList();

        for (int i = 0; i < effectList.Count; i++)
        {
            // 水晶球技能 PVP會廢掉
            if (isPVP && CheckPVPEffectRemove(effectList[i]))
                continue;

            if (summedUps.ContainsKey(effectList[i].effectId))
            {
                summedUps[effectList[i].effectId] += valueList[i];
            }
            else
            {
                summedUps[effectList[i].effectId] = valueList[i];
            }
        }

        foreach (var item in summedUps)
        {
            // The first effect with this id supplies the description and type for the whole line.
            var match = effectList.Find( g => g.effectId == item.Key );
            // Localization.Format fills the description's placeholder with an empty string, and
            // '+' and '%' are stripped because the value label prints its own.
            strAbiName += "\n" + Localization.Format(match.description, "").Replace("+", "").Replace("%", "");
            // Rounded to two decimals, so 3.756 shows as 3.76.
            strAbiSum += "\n+" + System.Math.Round(item.Value, 2);

            if (match.IsPercentages(match.effectType))
                strAbiSum += "%";
        }
        AbiNameLabel.text = strAbiName;
        AbiSumLabel.text = strAbiSum;
    }

    /// <summary>
    /// Setup calls this only in PVP; a true result drops the effect from the summed lines.
    /// </summary>
    public bool CheckPVPEffectRemove(GlyphEffect glyphEffect)
    {
        GlyphEffectType type = glyphEffect.effectType;
        // 加速 爆擊率 爆擊傷害 格檔 格檔比例 水晶球移除
        if (type == GlyphEffectType.IncSpeed
            || type == GlyphEffectType.IncCritRate || type == GlyphEffectType.IncCritDamage
            || type == GlyphEffectType.BlockRate || type == GlyphEffectType.IncBlockPercent)
            return true;

        return false;
    }
}
