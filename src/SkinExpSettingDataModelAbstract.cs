/*
 * Stores the skin experience table, one row per level, and answers level queries from it. Set
 * accepts only an exact List<PetSkinEXPDTO>. GetRate reads a level's ability rate, and
 * GetLevelUpExp measures the exp between two levels by subtracting their exp values. Both queries
 * catch their own exceptions and return 0 when the table is unset or a level is missing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class SkinExpSettingDataModelAbstract : DataModelAbstract
{
    private List<PetSkinEXPDTO> settingTable;
    
    public override object Get()
    {
        return this.settingTable;
    }
    
    public override void Set(object _obj)
    {
        if(_obj == null)
        {
            return;
        }
        
        if(_obj.GetType() != typeof(List<PetSkinEXPDTO>))
        {
            return;
        }
        
        try
        {
            List<PetSkinEXPDTO> tempData = (List<PetSkinEXPDTO>)Convert.ChangeType(_obj, typeof(List<PetSkinEXPDTO>));
            if(tempData != null)
            {
                this.settingTable = tempData;
            }
        }
        catch(Exception _e)
        {
            Debug.LogError(" set skin exp setting data mode exception: " + _e.Message);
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

    public virtual float GetRate(int _lv){
        float rate = 0f;

        try{
            PetSkinEXPDTO item = this.settingTable.Where(_item => _item.lv == _lv).FirstOrDefault();
            if(item != null){
                rate = item.ability_rate;
            }
          
        }
        catch(Exception _e) {
            Debug.LogError(_e.Message);
        }

    

        return rate;
    }

    public virtual int GetLevelUpExp(int _fromLv, int _toLv) {
        int exp = 0;
        
        try{
            int indexFrom = -1;
            int indexTo = -1;
            indexFrom = this.settingTable.FindIndex(_item => _item.lv == _fromLv);
            indexTo = this.settingTable.FindIndex(_item => _item.lv == _toLv);

            // Both levels must exist, and the target row must sit later in the table. For example,
            // rows lv1 exp 0 and lv3 exp 250 give 250 going from 1 to 3, while going from 3 to 1
            // gives 0.
            if(indexFrom >= 0 && indexTo >= 0 && indexTo > indexFrom) {
                int expFrom = this.settingTable[indexFrom].exp;
                int expTo = this.settingTable[indexTo].exp;
                
                exp = Mathf.Max(0, expTo - expFrom);
            }
        }
        catch(Exception) {
        }

        return exp;
    }
}
