/*
 * Shows the first done stars and hides the rest; for example, done 2 shows stars 0 and 1.
 */
using UnityEngine;

public class MissionProgressController : MonoBehaviour
{
	public UISprite[] star = new UISprite[3];
	
	public void setStar(int done)
	{
		for(int i = 0; i < star.Length; i++)
			star[i].gameObject.SetActive(i < done);
	}
}
