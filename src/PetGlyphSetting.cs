/*
 * Reads one pet's glyph layout from JSON. That is five slot shapes for pve and five for pvp, plus
 * the set-skill ids for each mode. The setting is keyed by pet id, so there is one entry per pet.
 * Slots one to four are cast straight from their integer values. The fifth slots and both skill
 * lists get fallbacks when their entries are absent.
 */
using SimpleJSON;
using System.Linq;

public struct PetGlyphSetting : IStructWithKey
{
    public string petId;
    public GlyphShape slot_1;
    public GlyphShape slot_2;
    public GlyphShape slot_3;
    public GlyphShape slot_4;
    public GlyphShape slot_5;
    public GlyphShape pvp_slot_1;
    public GlyphShape pvp_slot_2;
    public GlyphShape pvp_slot_3;
    public GlyphShape pvp_slot_4;
    public GlyphShape pvp_slot_5;
    public int[] pvp_skills;
    public int[] pve_skills;

    public PetGlyphSetting(JSONNode json)
    {
        petId = json["pet_id"];
        slot_1 = (GlyphShape)json["pve_slot_shape_1"].AsInt;
        slot_2 = (GlyphShape)json["pve_slot_shape_2"].AsInt;
        slot_3 = (GlyphShape)json["pve_slot_shape_3"].AsInt;
        slot_4 = (GlyphShape)json["pve_slot_shape_4"].AsInt;

        // The fifth slot may be absent; when its string form is null or empty the shape becomes
        // GlyphShape.None instead of a cast value.
        if (!string.IsNullOrEmpty(json["pve_slot_shape_5"]))
        {
            slot_5 = (GlyphShape)json["pve_slot_shape_5"].AsInt;
        }
        else
        {
            slot_5 = GlyphShape.None;
        }
        pvp_slot_1 = (GlyphShape)json["pvp_slot_shape_1"].AsInt;
        pvp_slot_2 = (GlyphShape)json["pvp_slot_shape_2"].AsInt;
        pvp_slot_3 = (GlyphShape)json["pvp_slot_shape_3"].AsInt;
        pvp_slot_4 = (GlyphShape)json["pvp_slot_shape_4"].AsInt;

        if (!string.IsNullOrEmpty(json["pvp_slot_shape_5"]))
        {
            pvp_slot_5 = (GlyphShape)json["pvp_slot_shape_5"].AsInt;            
        }
        else
        {
            pvp_slot_5 = GlyphShape.None;
        }
        // When the entry or its array is missing, an empty array is stored, so after this
        // constructor both skill fields are non-null.
        if (json["pvp_set_skills"] != null && json["pvp_set_skills"].AsArray != null)
        {
            pvp_skills = json["pvp_set_skills"].AsArray.Childs.Select(x => x.AsInt).ToArray();
        }
        else
        {
            pvp_skills = new int[0];
        }
        if (json["pve_set_skills"] != null && json["pve_set_skills"].AsArray != null)
        {
            pve_skills = json["pve_set_skills"].AsArray.Childs.Select(x => x.AsInt).ToArray();
        }
        else
        {
            pve_skills = new int[0];
        }
    }

    /// <summary>
    /// Pet ids serve as keys, so two entries for one pet produce the same key.
    /// </summary>
    public string GenKey()
    {
        return petId;
    }
}
