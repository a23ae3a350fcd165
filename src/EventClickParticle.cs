/*
 * Destroys its own game object once more than one second of frame time has built up.
 */
using UnityEngine;

public class EventClickParticle : MonoBehaviour
{
	private float time;

	private void Update()
	{
		time += Time.deltaTime;
		if (time > 1f)
		{
			Object.Destroy(base.gameObject);
		}
	}
}
