/*
 * Shows a health bar with a "current/max" label, either set at once or animated over duration
 * seconds along curve. Set clamps its input and starts To, which eases the display fields each
 * frame and writes them out through Assign and UpdateUI. On damage the main bar drops at once
 * while the red bar trails behind it and the white bar fades.
 */
using UnityEngine;
using System.Collections;

public class HpBar : MonoBehaviour {
	#region UI
	[Header("UI")]
	/// <summary>
	/// bar main health bar
	/// </summary>
	public UISprite bar;
	/// <summary>
	/// white feedback
	/// </summary>
	public UISprite white;
	/// <summary>
	/// damage bar
	/// </summary>
	public UISprite red;
	/// <summary>
	/// Number
	/// </summary>
	public UILabel label;

	/// <summary>
	/// Heal position
	/// </summary>
	public Transform healPos;
	#endregion

	#region Runtime Field
	[Header("Runtime")]
	[Tooltip("顯示數值, 并非實際值")]
	public int displayHP = 0;
	[Tooltip("顯示數值, 并非實際值")]
	public int displayMax = 0;
	[Range(0, 1), Tooltip("顯示%, 并非實際值")]
	public float displayBar = 0f;
	#endregion

	#region Animation
	[Header ("Animation")]
	public float duration = 0.3f;
	public AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
	#endregion

	#region Method
	/// <summary>
	/// Clamps hp into 0..max first, so hp 150 with max 100 shows 100/100. An animated Set stops
	/// every running coroutine on this bar before starting a new one.
	/// </summary>
	public void Set (int hp, int max, bool withAnimation = true) {
		if (hp < 0)
			hp = 0;

		if (max < 0)
			max = 0;

		if (hp > max)
			hp = max;

		if (withAnimation) {
			StopAllCoroutines ();
			StartCoroutine (To (hp, max));
			return;
		}

		Assign (hp, max);
		UpdateUI ();
	}

	#endregion

	#region Private Method
	/// <summary>
	/// 血量轉到某處的動畫 (主要更改數字和 bar)
	/// </summary>
	IEnumerator To (int hp, int max) {
		int aHp = displayHP;
		int aMx = displayMax;

		float pa = (float) displayHP / (float) displayMax;
		float pb = (float) hp / (float) max;

		// Healing, or an unchanged value, hides the white and red bars and animates the main bar
		// instead.
		bool isDmg = hp < aHp;

		white.gameObject.SetActive (isDmg);
		red.gameObject.SetActive (isDmg);

		if (isDmg) {
			float ratio = red.fillAmount = white.fillAmount = Mathf.Max (bar.fillAmount, red.fillAmount);
			white.alpha = red.alpha = ratio = 0.8f;
			bar.fillAmount = (float) hp / (float) max;
		}

		var eof = new WaitForEndOfFrame ();
		float st = Time.time;
		float et = st + duration;

		while (Time.time < et) {
			float inv = Mathf.InverseLerp (st, et, Time.time);
			float ce = curve.Evaluate (inv);

			int dhp = Mathf.FloorToInt (Mathf.Lerp (aHp, hp, ce));
			int dmx = Mathf.FloorToInt (Mathf.Lerp (aMx, max, ce));
			Assign (dhp, dmx);

			if (isDmg) {
				white.alpha = Mathf.Lerp (0.8f, 0f, inv);
				red.fillAmount = Mathf.Lerp (pa, pb, ce);
				// The main bar already holds the new ratio, so only the label and the red trail
				// move here.
				UpdateUI (true, false);
			} else {
				UpdateUI ();
			}

			yield return eof;
		}

		Assign (hp, max);
		// The red and white trails collapse onto the main bar, so the next hit starts from it.
		red.fillAmount = white.fillAmount = bar.fillAmount;
		UpdateUI ();
	}

	void Assign (int hp, int max) {
		displayHP = hp;
		displayMax = max;
		displayBar = (float) displayHP / (float) displayMax;
	}

	void UpdateUI (bool label = true, bool bar = true) {
		if (label)
			this.label.text = string.Format ("{0}/{1}",displayHP, displayMax);

		if (bar)
			this.bar.fillAmount = Mathf.Clamp01 (displayBar);
	}
	#endregion


}
