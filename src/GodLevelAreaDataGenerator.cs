/*
 * One shared instance is created on first access. ImportData merges a settings node into three
 * dictionaries, and every lookup answers from them. Area-type and material-type entries are
 * replaced by id on each import. Areas are appended to their god's list and kept ordered by
 * FromLevel, so a second import adds to the areas already held. Lookups give null for an unknown
 * type, or an empty list for an unknown god.
 */
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Holds the god level-up settings: each god's level areas, the area types (point shares) and
/// the material types. ImportData takes the settings node ("area_data" list, "area_type" and
/// "material_type" maps keyed by id).
/// </summary>
public class GodLevelAreaDataGenerator
{
    static GodLevelAreaDataGenerator sharedGenerator;

    public static GodLevelAreaDataGenerator SharedGenerator
    {
        get
        {
            if (sharedGenerator == null)
            {
                sharedGenerator = new GodLevelAreaDataGenerator();
            }
            return sharedGenerator;
        }
    }

    /// <summary>
    /// Keyed by God_ID; an area with a null God_ID is filed under the empty string.
    /// </summary>
    Dictionary<string, List<GodLevelUpAreaData>> areasByGod = new Dictionary<string, List<GodLevelUpAreaData>>();
    Dictionary<string, GodLevelUpAreaTypeSetting> areaTypes = new Dictionary<string, GodLevelUpAreaTypeSetting>();
    Dictionary<string, GodLevelUpMaterialTypeSetting> materialTypes = new Dictionary<string, GodLevelUpMaterialTypeSetting>();

    public void ImportData(JSONNode settings)
    {
        if (settings == null)
        {
            return;
        }
        if (settings["area_type"] != null)
        {
            // Each setting is built from its value and its map key, and a repeated id overwrites
            // the earlier entry.
            foreach (KeyValuePair<string, JSONNode> pair in settings["area_type"].JSONDict)
            {
                areaTypes[pair.Key] = new GodLevelUpAreaTypeSetting(pair.Value, pair.Key);
            }
        }
        if (settings["material_type"] != null)
        {
            foreach (KeyValuePair<string, JSONNode> pair in settings["material_type"].JSONDict)
            {
                materialTypes[pair.Key] = new GodLevelUpMaterialTypeSetting(pair.Value, pair.Key);
            }
        }
        if (settings["area_data"] != null)
        {
            foreach (JSONNode node in settings["area_data"].AsArray)
            {
                GodLevelUpAreaData area = new GodLevelUpAreaData(node);
                string godId = area.God_ID ?? "";
                if (!areasByGod.ContainsKey(godId))
                {
                    areasByGod[godId] = new List<GodLevelUpAreaData>();
                }
                areasByGod[godId].Add(area);
                // The list is re-sorted after each add: areas arriving with FromLevel 20 and then
                // 1 end as [1, 20].
                areasByGod[godId].Sort((a, b) => a.FromLevel.CompareTo(b.FromLevel));
            }
        }
    }

    /// <summary>A god's areas by rising level; none for an unknown god.</summary>
    public List<GodLevelUpAreaData> GetAreas(string godId)
    {
        List<GodLevelUpAreaData> areas;
        // The held list itself is returned, so a caller changing it changes the stored data. A
        // null or unknown id gets a new empty list.
        if (godId != null && areasByGod.TryGetValue(godId, out areas))
        {
            return areas;
        }
        return new List<GodLevelUpAreaData>();
    }

    public GodLevelUpAreaTypeSetting getAreaTypeSettingByTypeID(string typeId)
    {
        GodLevelUpAreaTypeSetting setting;
        // A null or unknown type id gives null.
        if (typeId != null && areaTypes.TryGetValue(typeId, out setting))
        {
            return setting;
        }
        return null;
    }

    public GodLevelUpMaterialTypeSetting getMaterialTypeSetting(string materialType)
    {
        GodLevelUpMaterialTypeSetting setting;
        if (materialType != null && materialTypes.TryGetValue(materialType, out setting))
        {
            return setting;
        }
        return null;
    }
}
