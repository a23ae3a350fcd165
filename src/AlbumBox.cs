using UnityEngine;

/// <summary>
/// One cell of a collection album: the character's team picture and its rarity badge. Subclasses
/// (SkinAlbumBox) show other kinds of entries in the same cell layout.
/// </summary>
public class AlbumBox : MonoBehaviour
{
    public enum ItemType
    {
        None,
        Pet,
    }

    [SerializeField]
    protected UITexture albumImg;

    [SerializeField]
    protected UISprite rarityIcon;

    protected GameEngine_Pet.CharacterBaseInfo_v2 pet;

    protected ItemType itemType = ItemType.None;

    public GameEngine_Pet.CharacterBaseInfo_v2 Pet
    {
        get { return pet; }
    }

    public ItemType Type
    {
        get { return itemType; }
    }

    /// <summary>
    /// A null pet clears the cell. Otherwise the rarity badge ("rare_" + rarity) and the pet's
    /// team picture are shown; the picture stays hidden when its file is missing.
    /// </summary>
    public virtual void Setup(GameEngine_Pet.CharacterBaseInfo_v2 pet)
    {
        this.pet = pet;
        if (pet == null)
        {
            itemType = ItemType.None;
            rarityIcon.gameObject.SetActive(false);
            albumImg.gameObject.SetActive(false);
            return;
        }
        itemType = ItemType.Pet;
        rarityIcon.spriteName = "rare_" + pet.rarity.ToString().ToLower();
        rarityIcon.gameObject.SetActive(true);
        Texture2D texture = AssetsManager.CreatePetTeamTextureWithPetId(pet.pet_id, 1, true);
        albumImg.mainTexture = texture;
        albumImg.gameObject.SetActive(texture != null);
    }
}
