/*
 * Removes its own game object once a delay passes, 0.2 s unless it is set otherwise.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(UISprite))]

public class TouchBlockMask : MonoBehaviour
{
	private float _delayTime;
	public float ShowIconDelay
	{
		get { return _delayTime; }
		// Each assignment stops the running timer and starts a new one, so the delay counts from
		// the latest set.
		set 
		{
			_delayTime = value;
			if(_couroutine!=null)
				StopCoroutine(_couroutine);
			_couroutine = displayIconAfterDelay();
			StartCoroutine(_couroutine);
		}
	}
	
	private IEnumerator _couroutine;
	
    void Awake()
	{
		ShowIconDelay = 0.2f;
    }

    /// <summary>
    /// Enabling the object again restarts the full delay.
    /// </summary>
    void OnEnable()
    {
        ShowIconDelay = _delayTime;
    }

    void OnDisable()
    {
        StopCoroutine(_couroutine);
    }

    IEnumerator displayIconAfterDelay()
	{
        yield return new WaitForSeconds(ShowIconDelay);
        Destroy (gameObject);
    }
}
