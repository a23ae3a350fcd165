/*
 * Shows or hides a gacha animation object, and isGachaAnimEnd mirrors the hidden state. ShowAnim
 * turns the object off before on, so it is re-enabled even when already visible.
 */
using UnityEngine;

public class GachaAnim : MonoBehaviour {  

	public bool isGachaAnimEnd;
	
	public void ShowAnim()
	{
		if(gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}
		SetActive(true);
	}
	public void SetActive(bool active){
		isGachaAnimEnd = !active;
        gameObject.SetActive(active);
	}

	public void GachaAnimEnd()
	{
		Debug.Log("Gacha Anim End");
		SetActive(false);
	}
}
