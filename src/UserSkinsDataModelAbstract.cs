/*
 * Holds one user's skins grouped by pet ID, built by Set from a flat list of skin records. The
 * read methods look in this dictionary for a pet's equipped skin, a skin's level, owned and
 * max-level counts, the user ID, and a pet's skin IDs. Each read method catches errors, so before
 * Set has run they return 0, an empty string or an empty list. Equipping, level-up, listeners and
 * notifying are left to subclasses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class UserSkinsDataModelAbstract : DataModelAbstract
{
    /// <summary>
    /// Keyed by pet_id; each list keeps its records in input order. It stays null until a Set call
    /// succeeds.
    /// </summary>
    protected Dictionary<string, List<UserPetSkinsDTO>> settingDict;

    public abstract void SetSkinEquiped(string _petID, string _skinID, bool _equiped);
    public abstract void LevelUpSkin(string _petID, string _skinID, string _matID, int _matValue);

    public abstract void AddListener(Action _a);
    public abstract void RemoveListener(Action _a);
    public abstract void Invoke();

    public override object Get()
    {
        return settingDict;
    }

    public override void Set(object _obj)
    {
        if (_obj == null)
            return;

        // Only an exact List<UserPetSkinsDTO> is accepted; anything else returns quietly and
        // leaves the current data in place.
        if (_obj.GetType() != typeof(List<UserPetSkinsDTO>))
            return;

        try
        {
            var dto = (List<UserPetSkinsDTO>)Convert.ChangeType(_obj, typeof(List<UserPetSkinsDTO>));
            if (dto == null)
                return;

            // A new dictionary replaces the old one, so Set is a full replacement rather than a
            // merge; duplicate records are all kept.
            settingDict = new Dictionary<string, List<UserPetSkinsDTO>>();
            foreach (var d in dto)
            {
                if (!settingDict.ContainsKey(d.pet_id))
                    settingDict.Add(d.pet_id, new List<UserPetSkinsDTO>());

                settingDict[d.pet_id].Add(d);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(" set skin bonuses setting data mode exception: " + e.Message);
        }
    }

    /// <summary>
    /// Counts pets that have at least one record, not skins; the result is 0 before Set has run.
    /// </summary>
    public override int TotalCount()
    {
        var rs = 0;
        try
        {
            rs = settingDict.Count;
        }
        catch (Exception e)
        {
        }
        return rs;
    }

    public virtual string GetEquipedSkin(string _petID)
    {
        var rs = "";
        try
        {
            if (settingDict != null &&
                settingDict.ContainsKey(_petID))
            {
                // The first record with is_equip equal to 1 wins; if none has it, the result is an
                // empty string.
                var skinDTO = settingDict[_petID].Where(x => x.is_equip == 1).FirstOrDefault();
                if (skinDTO != null)
                    rs = skinDTO.pet_skin_id;
            }
        }
        catch (Exception e)
        {
        }

        return rs;
    }

    public virtual int GetSkinLevel(string _petID, string _skinID)
    {
        var rs = 0;

        try
        {
            // A missing pet throws KeyNotFoundException and a missing skin makes FirstOrDefault
            // return null; both land in the catch and give 0.
            rs = settingDict[_petID].Where(x => x.pet_skin_id == _skinID).FirstOrDefault().lv;
        }
        catch (Exception e)
        {
            return rs;
        }

        return rs;
    }

    /// <summary>
    /// Counts every record under every pet, duplicates included.
    /// </summary>
    public virtual int GetOwnSkinsCount()
    {
        var rs = 0;
        try
        {
            var count = 0;
            foreach(var s in settingDict)
            {
                for(var i=0; i< s.Value.Count; i++)
                {
                    count++;
                }
            }
            rs = count;
        }
        catch (Exception e)
        {
            
        }
        return rs;
    }

    public virtual int GetFullLevelSkinCount()
    {
        var rs = 0;
        try
        {
            var count = 0;
            foreach (var s in settingDict)
            {
                foreach (var skin in s.Value)
                {
                    // Level 10 or above counts as full level, the cap used by the skin services.
                    if(skin.lv>=10)
                        count++;
                }
            }
            rs = count;
        }
        catch (Exception e)
        {
        }
        return rs;
    }

    public virtual string GetUserID()
    {
        var rs = "";
        try
        {
            // Returns the user_id of the first non-empty list found, on the rule that all records
            // belong to one user.
            foreach (var dict in settingDict)
            {
                if (dict.Value != null)
                {
                    var skinDTO = dict.Value.FirstOrDefault();
                    if (skinDTO != null)
                    {
                        rs = skinDTO.user_id;
                        break;
                    }
                }
            }
        }
        catch(Exception e)
        {
        }

        return rs;
    }

    public virtual List<string> GetOwnPetSkins(string _petID)
    {
        var rs = new List<string>();
        try
        {
            if(settingDict.ContainsKey(_petID))
            {
                foreach (var skin in settingDict[_petID])
                {
                    // Null records are skipped; an unknown pet gives an empty list.
                    if (skin != null)
                        rs.Add(skin.pet_skin_id);
                }
            }
        }
        catch (Exception e)
        {
        }

        return rs;
    }
}
