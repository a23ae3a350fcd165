/*
 * Spins the attached object 10 degrees clockwise about z every frame, so the speed depends on the
 * frame rate.
 */
using UnityEngine;


namespace TORVATRA.Unity.Sample
{
	public class Loading : MonoBehaviour
	{
	    void Update()
	    {
	        transform.Rotate(new Vector3(0, 0, -10));
	    }
	}
}
