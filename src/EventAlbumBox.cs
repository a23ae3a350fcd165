/*
 * Shows one event album tile. Setup stores the pet and artwork id and loads an icon only for CG or
 * Spine items, and clicking such a tile opens the album panel for that artwork. Unclaimed tiles
 * keep whatever texture they already had and ignore clicks.
 */
using UnityEngine;
using GameEngine_Pet;

public class EventAlbumBox : MonoBehaviour {

	public Texture lockedTexture;

	public CharacterBaseInfo_v2 pet;
	public UserCompanionRecord companion;

	public AlbumItemType itemType = AlbumItemType.UnClaimedCgOrSpine;

	private string cgId;
    
	public void Setup(CharacterBaseInfo_v2 pet, string cgId, AlbumItemType itemType) {
		this.pet = pet;
		this.cgId = cgId;
		this.itemType = itemType;

		Texture2D img = null;
		if (itemType != AlbumItemType.UnClaimedCgOrSpine) {
			img = AssetsManager.CreatePetCgIconSprite(pet.pet_id, cgId);
		}
		
		// A failed icon load also leaves the current texture in place.
		if (img != null) {
			this.GetComponent<UITexture>().mainTexture = img;
		}
	}

	public void OnBoxClick() {
		if (itemType != AlbumItemType.UnClaimedCgOrSpine) {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);

            var panel = (GameObject)Instantiate(Resources.Load("Prefabs/Pages UI/Event/EventAlbum/EventAlbumPanelRENVIBEX"));
			var albumPanel = panel.GetComponent<EventAlbumPanel>();
			albumPanel.importData(this.pet.pet_id, this.cgId, this.itemType);

			MainGameController.RunningGame.pageManager.PushNewNavPageLayer(albumPanel, this.transform, true);
		}
	}

	public enum AlbumItemType
	{
		UnClaimedCgOrSpine,
		CG,
		Spine
	}
}
