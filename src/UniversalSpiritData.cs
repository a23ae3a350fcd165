/*
 * Reads one JSON record of an item id and its rarity, property, clan and gender numbers; a null
 * node leaves every field at its default.
 */
using SimpleJSON;

public class UniversalSpiritData
{
    public string item_id;
    public bool forGod;
    public int rarity;
    public int property;
    public int clan;
    public int gender;

    public UniversalSpiritData(JSONNode dataNode)
    {
        if (dataNode != null)
        {
            item_id = dataNode["item_id"].Value;
            // for_pet_god is read as an integer, so any nonzero value such as 1 sets forGod.
            forGod = dataNode["for_pet_god"].AsInt != 0;
            rarity = dataNode["rarity"].AsInt;
            property = dataNode["property"].AsInt;
            clan = dataNode["clan"].AsInt;
            gender = dataNode["gender"].AsInt;
        }
    }
} // class UniversalSpiritData
