/*
 * Serializable record naming a battle's chapter, stage and reward type, defaulting to pet
 * fragments.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleReward
{
    public string key;
    public string chapter;
    public string stage;
    public string battle;
    public RewardType type = RewardType.PetFragment;

    public BattleReward()
    {
    }
}
