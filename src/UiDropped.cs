/*
 * Base for reward drops on the battle screen. Drop spawns a subclass-made icon under the top UI
 * and runs PlayDrop, which bounces and squashes the icon and flies it into the counter icon. It
 * then plays the subclass sound, destroys the icon and adds the reward to count, shown by the
 * change label. Each drop has its own coroutine, so several can run at once.
 */
using System.Collections;
using UnityEngine;

public abstract class UiDropped : MonoBehaviour
{
	public BattlePrefabs prefabs;
	public BattleUI ui;

	[Header("- UI -")]
	public UIWidget widget;
	/// <summary>
	/// 圖示
	/// </summary>
	public UISprite icon;
	/// <summary>
	/// 數字
	/// </summary>
	public NumberLabel change;
	public int count;

	protected abstract GameObject DropIcon();
	protected virtual SoundManger.SoundEffectType sound { get { return SoundManger.SoundEffectType.None; } }

	/// <summary>
	/// Renames the sprite inside the coins prefab itself, so every coin spawned afterwards uses it,
	/// even when this is called on the chest drop.
	/// </summary>
	internal void SetDropIcon(string name)
	{
		UISprite sprite = this.prefabs.coins.GetComponentInChildren<UISprite>();
		if (sprite != null)
			sprite.spriteName = name;
	}

	internal void Drop(Vector3 pos, int value)
	{
		// Zero or negative values spawn nothing and leave count unchanged.
		if (value > 0) {
			GameObject obj = this.DropIcon();
			obj.transform.parent = ui.top_UI;
			obj.transform.Reset();
			obj.transform.localPosition = pos;

			StartCoroutine(this.PlayDrop(obj, value));
		}
	}

	protected IEnumerator PlayDrop(GameObject go, int rewardAmount = 1)
	{
		Vector3 randomPos = Vector3.zero;
		// Random.Range with ints excludes its max, so x moves by -30..29, and y, subtracting
		// -30..-11, rises by 11..30.
		randomPos.x += UnityEngine.Random.Range(-30, 30);
		randomPos.y -= UnityEngine.Random.Range(-30, -10);

		yield return new WaitForSeconds(100 * 0.001f);// 隨機出現的時間間隔

		//隨機移動
		TweenPosition TP = CommonMethod.moveTo(go, go.transform.localPosition + randomPos,
                            0.15f,//duration
                            0,//delay
                            UITweener.Style.Once,
                            UITweener.Method.EaseOut,
                            null);
		TP.tweenGroup = 1;
		CommonMethod.scaleTo(go, new Vector3(0.8f, 1.2f, 0),
                            0.15f,
                            0,
                            UITweener.Style.Once,
                            UITweener.Method.Linear,
                            null);
		yield return new WaitForSeconds(150 * 0.001f);
		CommonMethod.scaleTo(go, new Vector3(1.2f, 0.8f, 0),
                            0.05f,
                            0,
                            UITweener.Style.Once,
                            UITweener.Method.Linear,
                            null);
		yield return new WaitForSeconds(50 * 0.001f);
		CommonMethod.scaleTo(go, new Vector3(1f, 1f, 0),
                            0.02f,
                            0,
                            UITweener.Style.Once,
                            UITweener.Method.Linear,
                            null);

		yield return new WaitForSeconds(500 * 0.001f);
		float duration = 0.40f;

		// The final true makes this a world-space tween, matching icon.transform.position.
		TweenPosition IP = TweenPosition.Begin(go, duration, icon.transform.position, true);
		CommonMethod.scaleTo(go, new Vector3(0.2f, 0.2f, 1f),
		                    duration - 0.1f,
		                    0.1f,
		                    UITweener.Style.Once,
		                    UITweener.Method.EaseOut,
		                    null);
		yield return new WaitForSeconds(duration);
		SoundManger.PlaySound (sound);
		CommonMethod.scaleTo(go, Vector3.zero, 0.15f, 0, UITweener.Style.Once, UITweener.Method.Linear, null);
		CommonMethod.scaleTo(change.gameObject, new Vector3(1.2f, 1.2f, 1f), 0.15f, 0, UITweener.Style.Once, UITweener.Method.Linear, null);

		yield return new WaitForSeconds(150 * 0.001f);
		Destroy(go);
		// count grows only once the icon lands, about 1.35 seconds after Drop: 0.1 + 0.15 + 0.05 +
		// 0.5 + 0.4 + 0.15.
		count += rewardAmount;
		change.SetNumberTo(count);
		CommonMethod.scaleTo(change.gameObject, new Vector3(1f, 1f, 1f), 0.1f, 0, UITweener.Style.Once, UITweener.Method.Linear, null);
    }
}
