/*
 * Shows a signed number that rises and fades, then removes its own object. Play(int) sets the text
 * and colour and starts the timed coroutine; zero, disabling, or the end of the animation destroy
 * the object.
 */
using System.Collections;
using UnityEngine;

public class TeamIconAddByGod : MonoBehaviour
{
	public UIWidget widget;
	public UILabel label;

	[Range(0f, 1f)] public float t;

	void OnDisable()
	{
		SelfDestroy();
	}

	public void Play(int v)
	{
		string symbol = string.Empty;
		Color color = Color.white;
		switch (v.CompareTo(0))
		{
			case 0:
				SelfDestroy();
				return;
			case 1:
				symbol = "+";
				color = Color.green;
				break;
			case -1:
				symbol = "-";
				color = Color.red;
				break;
		}
		label.text = string.Format("{0}{1}", symbol, Mathf.Abs(v));
		label.color = color;
		StartCoroutine(Play(0.5f, 1.5f));
	}
	public void SelfDestroy()
	{
		Destroy(gameObject);
		widget.alpha = 0f;
	}

	/// <summary>
	/// With 0.5 and 1.5: over the first 0.5 s t1 goes from 0 to 1, lifting the label 20 units while
	/// t2 stays 0; fading then runs from 0.5 s to 2 s.
	/// </summary>
	public IEnumerator Play(float d1, float d2)
	{
		WaitForEndOfFrame eof = new WaitForEndOfFrame();
		
		float st = Time.time;
		float e1 = st + d1;
		float e2 = e1 + d2;
		float t1 = 0f;
		float t2 = 0f;
		
		Vector3 va = Vector3.zero;
		Vector3 vb = Vector3.up * 20f;
        
		while (Time.time.CompareTo(e2) < 0)
		{
			t1 = Mathf.InverseLerp(st, e1, Time.time);
			t2 = Mathf.InverseLerp(e1, e2, Time.time);
            
			this.transform.localPosition = Vector3.Lerp(va, vb, t1);
			widget.alpha = Mathf.Lerp(1f, 0f, t2);
            
			yield return eof;
		}

		SelfDestroy();
	}
}
