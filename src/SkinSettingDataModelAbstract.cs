/*
 * Stores the pet-skin table and answers lookups by pet or skin id. Set accepts only an exact
 * List<PetSkinDTO> and logs an error for a null or any other type. SetScrollModuleData is left to
 * the concrete model. Every lookup catches its own exceptions, so an unset table or an unknown
 * skin id gives an empty list, 0 or an empty string instead of throwing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public abstract class SkinSettingDataModelAbstract : DataModelAbstract
{

    protected List<PetSkinDTO> settingTable;    
    
    public abstract void SetScrollModuleData(UIScrollModule _sm);
    
    public override object Get()
    {
        return this.settingTable;
    }
    
    public override void Set(object _obj)
    {
        if(_obj == null)
        {
            Debug.LogError("obj is null");
            return;
        }
        
        if(_obj.GetType() != typeof(List<PetSkinDTO>))
        {
            Debug.LogError("obj is wrong type");
            return;
        }
        
        try
        {
            List<PetSkinDTO> tempData = (List<PetSkinDTO>)Convert.ChangeType(_obj, typeof(List<PetSkinDTO>));
            if(tempData != null)
            {
                this.settingTable = tempData;
            }
        }
        catch(Exception _e)
        {
            Debug.LogError(" set skin setting data mode exception: " + _e.Message);
        }
    }
    
    public override int TotalCount()
    {
        int count = 0;
        try
        {
            count = this.settingTable.Count;
        }
        catch(Exception)
        {
            
        }
        return count;
    }

    /// <summary>
    /// Returns the pet's skin ids in table order, or an empty list when none match.
    /// </summary>
    public virtual List<string> GetPetSkins(string _petid) {
        List<string> skins = new List<string>();

        try {
            List<string> tempSkins = this.settingTable.Where(_x => _x.pet_id == _petid).Select(_x => _x.id).ToList();
            if(tempSkins != null) {
                skins = tempSkins;
            }

        }
        catch(Exception) {
            return skins;
        }

        return skins;
    }

    public virtual int GetPetBaseStatus(string _key, string _skinID) {
        int value = 0;

        try {
            // An unknown skin id makes skin null, so reading a stat throws and the catch leaves 0;
            // a key that matches no stat also gives 0.
            PetSkinDTO skin = this.settingTable.Where(_x => _x.id == _skinID).FirstOrDefault();
            if(_key.ToLower().Equals("atk")) {
                value = skin.base_atk;
            }
            else if(_key.ToLower().Equals("def")) {
                value = skin.base_def;
            }
            else if(_key.ToLower().Equals("hp")) {
                value = skin.base_hp;
            }
        }
        catch(Exception ) {
        }

        return value;
    }

    /**
    * 取得升級所需材料 id
    *
    */
    public virtual string GetSkinLevelUpItem(string _skinID) {
        string itemid = "";

        try {
            // Uses the first skin with this id; an unknown id throws on the null result, and the
            // catch returns the empty string.
            itemid = this.settingTable.Where(_x => _x.id == _skinID).FirstOrDefault().dedicate_item;
        }
        catch(Exception ) {
        }

        return itemid;
    }

    public virtual string GetSkinName(string _skinID) {
        string skinname = "";

        try {
            // Same lookup as for the level-up item, returning the skin's name or the empty string.
            skinname = this.settingTable.Where(_x => _x.id == _skinID).FirstOrDefault().name;
        }
        catch(Exception) {
        }

        return skinname;
    }

    public virtual string GetSkinDescription(string _skinID) {
        string description = "";

        try {
            // Returns the first matching skin's description, or the empty string for an unknown
            // id.
            description = this.settingTable.Where(_x => _x.id == _skinID).FirstOrDefault().description;
        }
        catch(Exception) {
        }

        return description;
    }
}
