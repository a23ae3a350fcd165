/*
 * Keeps a pet hidden until it is brought on stage. Hide deactivates it, and OnStage reactivates it
 * and animates its entry. BuffSupport reveals its pet when all members die, and removing any
 * hidden buff also reveals it.
 */
using SimpleJSON;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
	public abstract class BuffHidden : StatusLimit
	{
		public new class BuffSupport : BuffHidden
		{
			public override void AllMemberDie()
			{
				base.AllMemberDie();
				OnStage();
			}
		}
		public new class BuffAmbush : BuffHidden
		{
		}
		public override void Setup(CoreGameSystem core, Pet pet, bool passive)
		{
			base.Setup(core, pet, passive);
			isPositive = true;
			isPassive = false;
			dontRemove = true;
		}
		public virtual void Hide()
		{
			pet.IsHidden = true;
			pet.gameObject.SetActive(false);
		}
		public virtual void OnStage()
		{
			// Revealing an already visible pet does nothing, so a second call returns at once.
			if (!pet.IsHidden) {
				return;
			}
			Transform trans = pet.transform.parent;
			Vector3 pos = Vector3.zero;
			if (pet.IsPlayer) {
				// The parent starts 400 units to the pet's side: left for players and right for
				// enemies.
				pos = new Vector3(-400, 0);
			}
			else {
				pos = new Vector3(400, 0);
			}
			trans.localPosition = pos;
			pet.IsHidden = false;
			pet.gameObject.SetActive(true);
			if ((pet.PetData.IsBoss || pet.PetData.withEntry) && pet.HasEntryAnimation()) {
				core.StartCoroutine(Utility.Delay(0.1f, () =>
				{
					trans.localPosition = Vector3.zero;
					pet.EntryPlay();
					pet.soundManager.Voice(string.Format("/pets/Pet{0}/voice_entry_{0}", pet.PetData.pet_id));
				}));
				// Play is blocked and boss entry is flagged while the entry animation runs.
				core._canPlay = false;
				core.isBossEntry = true;
				core.displayAvailableBlocks();
			}
			else {
				core.StartCoroutine(Utility.Delay(0.1f, () =>
				{
					pet.EntryPlay();
					pet.StartCoroutine(Utility.Timer(Config.battlePetMoveInTime * 0.7f, t =>
					{
						// Slides the pet from the offset to the centre over 70% of the move-in
						// time.
						trans.localPosition = Vector3.Lerp(pos, Vector3.zero, t);
					}));
					if (pet.PetData.IsBoss) {
						pet.StartCoroutine(Utility.Delay(Config.battlePetMoveInTime * 0.7f, () =>
						{
							core.BossEntryFinished();
						}));
					}
				}));
			}
		}
		public virtual void AllMemberDie()
		{
		}
		public override void BeforeRemove()
		{
			base.BeforeRemove();
			OnStage();
		}
	}
}
