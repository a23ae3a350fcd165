/*
 * Builds one companion's static profile from a JSON config node, passing the display texts through
 * Localization.Get, and exposes the id as its lookup key through GenKey.
 */
using UnityEngine;

public struct CompanionSetting : IStructWithKey
{
    public string id;
    public string name;
    public string rarity;
    public string description;
    public string unlock_criteria1;
    public string unlock_criteria2;
    public string unlock_criteria3;
    public string unlock_criteria4;
    public int allow_free_training;
    public bool active;
    public string height;
    public string weight;
    public string birthday;
    public string hobbies;
    public string intro;
    public string race;

    public CompanionSetting(SimpleJSON.JSONNode node)
    {
        id = (string) node["c_id"];
        name = Localization.Get((string) node["name"]);
        rarity = (string) node["rarity"];
        // The description is not read from the node and always starts empty.
        description = "";
        unlock_criteria1 = (string) node["unlock_criteria_1"];
        unlock_criteria2 = (string) node["unlock_criteria_2"];
        unlock_criteria3 = (string) node["unlock_criteria_3"];
        unlock_criteria4 = (string) node["unlock_criteria_4"];
        allow_free_training = node["allow_free_training"].AsInt;
        // Only an active value of exactly 1 counts as active; 0, any other number or a missing
        // field gives false.
        active = node["active"].AsInt == 1 ? true : false;
        height = (string) node["info_height"];
        weight = (string) node["info_weight"];
        birthday = (string) node["info_birthday"];
        hobbies = Localization.Get((string) node["info_hobbies"]);
        intro = Localization.Get((string) node["info_intro"]);
        race = Localization.Get((string) node["info_race"]);
    }

    public string GenKey()
    {
        return id;
    }
}
