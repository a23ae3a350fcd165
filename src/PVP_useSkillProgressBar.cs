/*
 * Makes a progress bar play a skill-use effect when it drops from full to empty. setProgress
 * remembers the last requested value; a drop from exactly 1 to zero or below hides the gauge and
 * starts playUseSkillAnimation, and every other change goes to the base class. The coroutine
 * spawns a particle under the skill icon, pulses the bar's scale, and only then resets the fill
 * through the base class.
 */
using System.Collections;
using UnityEngine;

public class PVP_useSkillProgressBar : AnimatedProgressBar
{
	[SerializeField]
	private UISprite useSkillGuageSprite;

	[SerializeField]
	private UISprite skillCDIcon;

	[SerializeField]
	private GameObject useSkillParticle;

	private GameObject useSkillAnimation;

	private float lastProgress;

	public override void setProgress(float toProgress, float duration = 0f)
	{
		// Only an exact previous value of 1 counts as full: 1 → 0 plays the effect, but 0.99 → 0
		// just animates down through the base class.
		if (toProgress <= 0f && lastProgress == 1f)
		{
			useSkillGuageSprite.alpha = 0f;
			StartCoroutine(playUseSkillAnimation());
		}
		else
		{
			base.setProgress(toProgress, duration);
		}
		// This is recorded on both paths, so the call right after the effect compares against the
		// new value rather than 1.
		lastProgress = toProgress;
	}

	protected virtual IEnumerator playUseSkillAnimation()
	{
		useSkillGuageSprite.alpha = 0f;
		// The spawned particle is destroyed after one second, and Unity then reports it as null,
		// so a later skill use spawns a fresh one.
		if (useSkillAnimation == null)
		{
			useSkillAnimation = Object.Instantiate(useSkillParticle);
			AudioSource[] componentsInChildren = useSkillAnimation.GetComponentsInChildren<AudioSource>();
			foreach (AudioSource obj in componentsInChildren)
			{
				obj.volume = Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat;
			}
			useSkillAnimation.transform.parent = skillCDIcon.transform;
			useSkillAnimation.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
			useSkillAnimation.transform.localPosition = new Vector3(0f, 0f, 0f);
			Utility.ResetRenderOrder(useSkillAnimation, 10, recursive: true);
			Object.Destroy(useSkillAnimation.gameObject, 1f);
		}
		CommonMethod.faldInOut(useSkillGuageSprite.gameObject, 1f, 0.2f);
		CommonMethod.scaleTo(base.gameObject, new Vector3(1.15f, 1.15f, 1.15f), 0.3f);
		yield return new WaitForSeconds(0.3f);
		// This calls the base class directly, so the override's full-to-empty check cannot fire
		// again.
		base.setProgress(0f, 0f);
		CommonMethod.scaleTo(base.gameObject, new Vector3(0.9f, 0.9f, 0.9f), 0.1f);
		CommonMethod.faldInOut(useSkillGuageSprite.gameObject, 0f, 0.1f);
		yield return new WaitForSeconds(0.1f);
		CommonMethod.scaleTo(base.gameObject, Vector3.one, 0.05f);
	}
}
