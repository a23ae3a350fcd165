using SimpleJSON;

/// <summary>
/// The fixed configuration of one pet kind from the downloaded pet config: its serial grade, the
/// background story key, the extra glyph of the PvE and PvP glyph boards, and its attack range.
/// Absent keys keep their defaults.
/// </summary>
public class PetConfigData
{
    public string pet_id = "";
    public string Name = "";
    public string grade = "";
    public string background = "";
    public string pve_glyphId = "";
    public string pvp_glpyhId = "";
    public int attackType;

    public PetConfigData(JSONNode node)
    {
        if (node == null) return;
        if (node["pet_id"] != null) pet_id = node["pet_id"].Value;
        if (node["name"] != null) Name = node["name"].Value;
        if (node["grade"] != null) grade = node["grade"].Value;
        if (node["background"] != null) background = node["background"].Value;
        if (node["pve_glyph_id"] != null) pve_glyphId = node["pve_glyph_id"].Value;
        if (node["pvp_glyph_id"] != null) pvp_glpyhId = node["pvp_glyph_id"].Value;
        if (node["attack_range"] != null) attackType = node["attack_range"].AsInt;
    }
}
