/*
 * An album cell for one skin. Setup(PetSkinDTO) loads the skin's texture and reads the player's
 * level for that skin from the shared user-skins model. It then shows exactly one of three marks:
 * not obtained, a level label, or the max badge. A click plays a sound and opens the detail page
 * for the stored DTO. The pet-based Setup override leaves the rarity icon hidden and uses the same
 * texture loading.
 */
using System;
using UnityEngine;

public class SkinAlbumBox : AlbumBox
{
    private UserSkinsDataModelAbstract userSkinData = UserSkinsDataModel.Instance;

    private PetSkinDTO petSkinDTO;

    [Header("UI 元件 =======")]
    [SerializeField]
    private UILabel lvLabel;
    [SerializeField]
    private GameObject notObtained, lvMax;

    public override void Setup(GameEngine_Pet.CharacterBaseInfo_v2 pet)
    {
        rarityIcon.gameObject.SetActive(false);
        // A null pet goes to the base setup, which shows the box greyed out.
        if (pet == null)
        {
            //如果資訊沒有某隻英雄則亮成灰灰
            base.Setup(pet);
            return;
        }
        else
        {
            this.pet = pet;
            itemType = ItemType.Pet;
        }

        Texture2D _tex = AssetsManager.CreateSkinPetTeamTexureWithPetId(pet.pet_id, true);
        // The image and button sprite change only when a texture loads; otherwise the box keeps
        // whatever it showed before.
        if (_tex != null)
        {
            this.albumImg.mainTexture = _tex;
            this.albumImg.gameObject.SetActive(true);

            this.GetComponent<UIButton>().normalSprite = "Btn_CollectBox_01";
        }

    }

    public void Setup(PetSkinDTO _dto)
    {
        petSkinDTO = _dto;
        this.itemType = ItemType.Pet;
        Texture2D _tex = AssetsManager.CreateSkinPetTeamTexureWithPetId(_dto.id, true);
        if (_tex != null)
        {
            this.albumImg.mainTexture = _tex;
            this.albumImg.gameObject.SetActive(true);

            this.GetComponent<UIButton>().normalSprite = "Btn_CollectBox_01";
        }

        // All three marks are hidden first so a reused cell never shows marks from an earlier
        // skin.
        lvLabel.gameObject.SetActive(false);
        notObtained.gameObject.SetActive(false);
        lvMax.gameObject.SetActive(false);

        try
        {
            var btn = this.GetComponent<UIButton>();
            // GetSkinLevel returns 0 when the pet or the skin is not found, so a skin the player
            // does not own lands in the not-obtained branch.
            var lv = userSkinData.GetSkinLevel(_dto.pet_id, _dto.id);
            // Levels 0 or below show not obtained, levels 1 to 9 show "Lv.n", and 10 or above
            // shows the max badge, which matches the level cap of 10 used by the skin services.
            if (lv <= 0)
            {
                notObtained.gameObject.SetActive(true);
                btn.enabled = true;
            }
            else if (lv > 0 && lv < 10)
            {
                lvLabel.gameObject.SetActive(true);
                lvLabel.text = "Lv." + lv;
                btn.enabled = true;
            }
            else
            {
                lvMax.gameObject.SetActive(true);
                btn.enabled = true;
            }


        }
        catch (Exception e)
        {
        }
    }

    public void OnSkinAlbumBoxClick()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        SkinUtilitySingleton.Instance.PushSkinDetailPage(this.transform, petSkinDTO.id, petSkinDTO.pet_id);
    }
}
