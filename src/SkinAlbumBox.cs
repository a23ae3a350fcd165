/*
 * Shows one skin in the album grid with its texture and an ownership marker, and opens the skin's
 * detail page when clicked. The DTO overload stores the skin and reads its level from the player's
 * skin model. It then shows exactly one of three markers: not obtained, the level text or the max
 * marker.
 */
using UnityEngine;

public class SkinAlbumBox : AlbumBox
{
	private PetSkinDTO petSkinDTO;

    [Header("UI 元件 =======")]
    [SerializeField]
    private UILabel lvLabel;

    [SerializeField]
    private GameObject notObtained;

    [SerializeField]
    private GameObject lvMax;

    /// <summary>
    /// This is the player's model, so the levels shown are the player's own.
    /// </summary>
    private UserSkinsDataModelAbstract userSkinData = UserSkinsDataModel.Instance;

    public override void Setup(GameEngine_Pet.CharacterBaseInfo_v2 pet)
    {
		rarityIcon.gameObject.SetActive (false);
        if (pet == null)
        {
            base.Setup(pet);
            return;
        }
        this.pet = pet;
        itemType = ItemType.Pet;
        Texture2D texture = AssetsManager.CreateSkinPetTeamTexureWithPetId(pet.pet_id,true);
        if(texture != null)
        {
            albumImg.mainTexture = texture;
            albumImg.gameObject.SetActive(true);
			GetComponent<UIButton>().normalSprite = "Btn_CollectBox_01";
        }
    }

	public void Setup(PetSkinDTO _dto)
	{
		petSkinDTO = _dto;
		itemType = ItemType.Pet;
		Texture2D texture = AssetsManager.CreateSkinPetTeamTexureWithPetId(_dto.id, true);
		if(texture != null)
		{
			albumImg.mainTexture = texture;
			albumImg.gameObject.SetActive(true);
			GetComponent<UIButton>().normalSprite = "Btn_CollectBox_01";
		}

		// All three markers are hidden first, so a reused box shows only the one chosen below.
		lvLabel.gameObject.SetActive(false);
		notObtained.gameObject.SetActive(false);
		lvMax.gameObject.SetActive(false);


		try
		{
			UIButton _btn = GetComponent<UIButton>();

		    int _lv = userSkinData.GetSkinLevel(_dto.pet_id, _dto.id);
			// Level 0 is also returned for skins the player does not own, so it is shown as not
			// obtained. Levels 1 to 9 show "Lv.n", and 10 or above shows the max marker.
			if (_lv <= 0)
			{
				notObtained.gameObject.SetActive(true);
                _btn.enabled = true;
            }
            else if (_lv > 0 && _lv < 10)
			{
				lvLabel.gameObject.SetActive(true);
				lvLabel.text = "Lv." + _lv;
                _btn.enabled = true;
            }
            else
			{
				lvMax.gameObject.SetActive(true);
                _btn.enabled = true;

            }
		}
		catch (System.Exception)
		{
		}
	}


    /// <summary>
    /// Uses the DTO stored by Setup(PetSkinDTO), so that overload must run before the box is
    /// clicked.
    /// </summary>
    public void OnSkinAlbumBoxClick()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        SkinUtilitySingleton.Instance.PushSkinDetailPage(transform, petSkinDTO.id, petSkinDTO.pet_id);
    }
}
