using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A board block the enemy puts on the board: an ice block (411) covering the block stored as
/// CustomInfo["root_type"], a death block (401) or an enemy block that takes several hits. Links
/// wear down its destruction level; its countdown drops once a round and once per destroy phase.
/// </summary>
public class EnemyBlock : Block
{
    public Dictionary<string, int> CustomInfo = new Dictionary<string, int>();
    public int DestructiontLevel = 1;
    public int cd;
    public UILabel cdLabel;
    public UILabel levelLabel;

    /// <summary>Set once the level reached 0: the board removes the block.</summary>
    public bool destroyed;

    public void DecreaseCD()
    {
        if (cd > 0)
            cd--;
        if (cdLabel != null)
            cdLabel.text = cd > 0 ? cd.ToString() : string.Empty;
    }

    /// <summary>The per-round countdown.</summary>
    public void CountDown()
    {
        DecreaseCD();
    }

    public void DecreaseDestructionLevel()
    {
        if (DestructiontLevel > 0)
            DestructiontLevel--;
        if (levelLabel != null)
            levelLabel.text = DestructiontLevel > 0 ? DestructiontLevel.ToString() : string.Empty;
        if (DestructiontLevel <= 0)
            DestroyThisBlock();
    }

    /// <summary>Marks the block as gone and lets it be taken in the next destroy step.</summary>
    public void DestroyThisBlock()
    {
        destroyed = true;
        DestructiontLevel = 0;
        CanDestroy = true;
        isTriggerred = true;
    }
}
