/*
 * Plays Spine animations on an event character. Before each one, it moves the character's own
 * transform to the position, rotation and scale stored for that animation. SetAnimation replaces
 * track 0 at once, while PlayAnimation queues after the current entry with a delay. Both use a
 * zero default mix, and both do nothing when the skeleton has no animation named after the enum
 * value.
 */
using System;
using UnityEngine;

public class PetEventAnimationProxy : MonoBehaviour
{
	[SerializeField]
	public PetEventAniNameTransformDictionary animationTransformMaping;

	[SerializeField]
	public Spine.Unity.SkeletonAnimation skeleton;

	public void SetAnimation(PetEventAnimationName ani, bool loop = true)
	{
		if (HasAnimation(ani))
		{
			Transform transform = base.gameObject.transform;
			transform.localPosition = GetTransformSetting(ani, PetEventAnimationTransform.Position);
			transform.localRotation = Quaternion.Euler(GetTransformSetting(ani, PetEventAnimationTransform.Rotation));
			transform.localScale = GetTransformSetting(ani, PetEventAnimationTransform.Scale);
			// A zero default mix means one pose switches to the next with no crossfade.
			skeleton.state.Data.DefaultMix = 0f;
			// Setting TrackTime to 0 restarts the new animation from its first frame.
			skeleton.state.SetAnimation(0, ani.ToString(), loop).TrackTime = 0f;
		}
	}

	public void PlayAnimation(PetEventAnimationName ani, bool loop = true, float delay = 0.3f)
	{
		if (HasAnimation(ani))
		{
			Transform transform = base.gameObject.transform;
			transform.localPosition = GetTransformSetting(ani, PetEventAnimationTransform.Position);
			transform.localRotation = Quaternion.Euler(GetTransformSetting(ani, PetEventAnimationTransform.Rotation));
			transform.localScale = GetTransformSetting(ani, PetEventAnimationTransform.Scale);
			skeleton.state.Data.DefaultMix = 0f;
			skeleton.state.AddAnimation(0, ani.ToString(), loop, delay);
		}
	}

	public bool HasAnimation(PetEventAnimationName ani)
	{
		return skeleton != null && skeleton.state != null && skeleton.state.Data.skeletonData.FindAnimation(ani.ToString()) != null;
	}

	public Vector3 GetTransformSetting(PetEventAnimationName name, PetEventAnimationTransform transform)
	{
		if (animationTransformMaping.ContainsKey(name) && animationTransformMaping[name].ContainsKey(transform))
		{
			return animationTransformMaping[name][transform];
		}
		// A "_touch" animation with no entry falls back to the settings of the same name with
		// "idle" in place of "touch"; Enum.Parse throws if that name is not a member.
		if (name.ToString().Contains("_touch"))
		{
			return GetTransformSetting((PetEventAnimationName)Enum.Parse(typeof(PetEventAnimationName), name.ToString().Replace("touch", "idle")), transform);
		}
		// With no setting at all, scale defaults to one and position and rotation default to zero.
		if (transform == PetEventAnimationTransform.Scale)
		{
			return new Vector3(1f, 1f, 1f);
		}
		return new Vector3(0f, 0f, 0f);
	}
}
