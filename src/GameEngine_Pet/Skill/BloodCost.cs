/*
 * Punishes destroying a chosen rune type: each destroyed block whose type is in accepts raises
 * count, and every full group of runeNum matches damages the player. The damage is damageValue per
 * group, scaled through CalcVU against the player's maximum HP and then floored. Setup must run
 * first, because it builds accepts from targetRune. LetsDestroyBlocks damages per batch and keeps
 * only the remainder in count, DestroyBlocksFinished applies damage again from the current count,
 * and WhenRoundEnd resets count to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class BloodCost : BlockDestroyTrigger
{
    /// <summary>
    /// Matching blocks needed per damage hit; it is an integer divisor in both damage paths, so a
    /// zero value would throw.
    /// </summary>
    public SecretInt runeNum = 1;
    public SecretInt targetRune = 17;
    public SecretInt damageValue = 10;
    private List<BlockType> accepts;
    /// <summary>
    /// Running tally of matching destroyed blocks; leftovers carry across batches until
    /// WhenRoundEnd clears it.
    /// </summary>
    private SecretInt count = 0;
    private string runeDesc = string.Empty;

    public override void Setup(CoreGameSystem core, Pet pet, bool passive)
    {
        base.Setup(core, pet, passive);
        isPositive = false;
        isNegative = true;
        defaultIcon = "s4";

        // Fills accepts and runeDesc from targetRune; LetsDestroyBlocks reads accepts, so it must
        // be set before any block is destroyed.
        accepts = core.SC_AcceptRunes((int)targetRune, out runeDesc);
    }

    public override void WhenRoundEnd()
    {
        base.WhenRoundEnd();

        count.Value = 0;
    }

    public override void LetsDestroyBlocks(List<Block> stack, int combo, bool isTrigger = false)
    {
        base.LetsDestroyBlocks(stack, combo, isTrigger);
        foreach (Block b in stack)
            if (accepts.Contains((BlockType)b._type))
                count++;
        // With runeNum 3 and count 7, affect is 2, nuke is twice damageValue, and the modulo below
        // leaves count at 1.
        int affect = (int)count / (int)runeNum;
        if (affect > 0)
        {
            int nuke = ((int)damageValue) * affect;
            int maxHp = core.Mode.GetPlayerHPMax();
            // CalcVU gets unit 1 with max HP as its base, and the result is floored before it is
            // applied.
            float totalDmg = UnityEngine.Mathf.Floor(CalcVU(nuke, 1, maxHp));
            core.damageOnPlayer(totalDmg);
            count = (int)count % (int)runeNum;
        }
        
    }

    public override void DestroyBlocksFinished()
    {
        base.DestroyBlocksFinished();
        
        int affect = (int)count / (int)runeNum;
        {
            int nuke = ((int)damageValue) * affect;
            int maxHp = core.Mode.GetPlayerHPMax();
            float totalDmg = UnityEngine.Mathf.Floor(CalcVU(nuke, 1, maxHp));
            core.damageOnPlayer(totalDmg);
        }
    }

    public override string GetDescription()
    {
        return Localization.Format("buff_121_desc", runeNum, Block.GetRuneNameA((int)targetRune), damageValue);
    }


    #region 連携
      public override void WriteFull(BattleBuffWriter writer)
    {
        base.WriteFull(writer);
        writer["v1"] = new JSONData(runeNum.Value);
        writer["r1"] = new JSONData(targetRune.Value);
        writer["v2"] = new JSONData(damageValue.Value.ToString("0.0##"));
        writer["count"] = new JSONData(count.Value);
    }
    #endregion
}
}
