/*
 * Coin drop: spawns the coins prefab, whose sprite SetDropIcon can change, and plays the coin
 * sound.
 */
using UnityEngine;

public class UiDroppedCoins : UiDropped
{
    protected override SoundManger.SoundEffectType sound {
        get { return SoundManger.SoundEffectType.battle_get_coin; }
    }

	protected override GameObject DropIcon()
	{
		return GameObject.Instantiate(this.prefabs.coins);
	}
}
