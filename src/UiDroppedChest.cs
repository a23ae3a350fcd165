/*
 * Chest drop: spawns the chest prefab and plays the treasure chest sound when it lands.
 */
using UnityEngine;

public class UiDroppedChest : UiDropped
{
    protected override SoundManger.SoundEffectType sound {
        get { return SoundManger.SoundEffectType.battle_treasure_chest; }
    }

    protected override GameObject DropIcon()
    {
        return GameObject.Instantiate(this.prefabs.chest);
    }
}
