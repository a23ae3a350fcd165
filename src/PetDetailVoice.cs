/*
 * Collects the voice clip paths that exist for a pet, summon first and then skill. It shows the
 * button only if at least one exists, and Play cycles through the clips in order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PetDetailVoice : MonoBehaviour
{
	public UISprite button;

	public List<string> voices = new List<string>();

	public int index;

	public virtual void Load(string petID)
	{
		// The list is rebuilt on each load, but index is kept.
		voices.Clear();
		voices.AddUnqiue(GetVoices(petID).ToList());
		button.gameObject.SetActive(voices.Count > 0);
	}

	protected virtual IEnumerable<string> GetVoices(string petID)
	{
		foreach (string path in GetPaths(petID))
		{
			if (SoundManger.Instance.VoiceExists(path))
			{
				yield return path;
			}
		}
	}

	protected virtual IEnumerable<string> GetPaths(string petID)
	{
		yield return SoundManger.Instance.PetSummonVoicePath(petID);
		yield return SoundManger.Instance.PetSkillVoicePath(petID);
	}

	public virtual void Play()
	{
		if (voices.Count > 0)
		{
			// The index is wrapped before use, so a value left from a longer earlier list stays in
			// range. Example: with two voices, index 2 plays voice 0.
			index %= voices.Count;
			SoundManger.Instance.PlayVoice(voices[index], true);
			index++;
		}
	}
}
