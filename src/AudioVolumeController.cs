/*
 * Sets the attached audio source's volume from the stored sound-effects setting on Awake.
 */
using UnityEngine;

public class AudioVolumeController : MonoBehaviour {
	public AudioSource audioSource;
	// Use this for initialization
	void Awake () {
		audioSource.volume = Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat;
	}
	
	void Start () {
	
	}
}
