/// <summary>
/// One banner of a summon machine ("banner_details" entry): its picture path and, optionally, an
/// add-on drawn over it (a pet's animation, Data = that pet's id).
/// </summary>
public class BannerData
{
    public enum EAddon
    {
        None = 0,
        PetAnimation = 1,
    }

    public string BannerLink = "";
    public EAddon AddonType = EAddon.None;
    public string Data = "";
}
