/*
 * Stores the collection-bonus tiers and answers bonus queries from them. Set replaces the table
 * only when given exactly a List<PetSkinAccBonusesDTO>. Every query catches its own exceptions, so
 * before Set each one returns an empty or zero result. A tier unlocks when its count is at or
 * below a given level, and GetAccBonuses sums the unlocked amounts for one stat into two slots by
 * type code.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
public class SkinBonusesSettingDataModelAbstract : DataModelAbstract
{

    protected List<PetSkinAccBonusesDTO> settingTable;
    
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
        
        // The type must match exactly: a null, a subclass or any other type leaves the old table
        // in place.
        if(_obj.GetType() != typeof(List<PetSkinAccBonusesDTO>))
        {
            return;
        }
        
        try
        {
            List<PetSkinAccBonusesDTO> tempData = (List<PetSkinAccBonusesDTO>)Convert.ChangeType(_obj, typeof(List<PetSkinAccBonusesDTO>));
            if(tempData != null)
            {
                this.settingTable = tempData;
            }
        }
        catch(Exception _e)
        {
            Debug.LogError(" set skin bonuses setting data mode exception: " + _e.Message);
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

    // all skin bonus description
    public virtual List<string> GetBonusesDescriptions(){
        List<string> descriptions = new List<string>();

        try{
            // Descriptions come out in ascending count order, the same order in which
            // GetBonuseCondition returns the counts.
            List<PetSkinAccBonusesDTO> orderByCountData = this.settingTable.OrderBy(_item => _item.count).ToList();
            
            foreach(var item in orderByCountData){
                descriptions.Add(item.descrption);
            }
        }
        catch(Exception){
                
        }

    

        return descriptions;
    }

    public virtual List<int> GetBonuseCondition (){
        List<int> conditions = new List<int>();

        
        try{
        foreach(var item in this.settingTable){
            conditions.Add(item.count);
        }
        }
        catch(Exception) {
        }
        conditions = conditions.OrderBy(_c => _c).ToList();
        return conditions;
    }

    /// <summary>
    /// Slot 0 sums amounts whose type is 1 and slot 1 sums amounts whose type is 2, whatever stat
    /// _key names; an unknown key leaves the type at 0, so both slots stay 0. Example with key atk
    /// and level 3: tiers (count 1, type 1, 10), (count 3, type 2, 5) and (count 5, type 1, 20)
    /// give {10, 5}, because the count-5 tier is still locked.
    /// </summary>
    public virtual float[] GetAccBonuses(string _key, int _activeLevel){
        float atk = 0f;
        float hp = 0f;
        float[] bonuses = {atk, hp};

        try{
            foreach(var item in this.settingTable){
                if(item.count <= _activeLevel){
                    int bonusType = 0;
                    float bonusValue = 0f;

                    if(_key.ToLower().Equals("atk")){
                        bonusType = item.atk_type;
                        bonusValue = item.atk_bonus;
                    }
                    else if(_key.ToLower().Equals("hp")){
                        bonusType = item.hp_type;
                        bonusValue = item.hp_bonus;
                    }
                    else if(_key.ToLower().Equals("def")) {
                        bonusType = item.def_type;
                        bonusValue = item.def_bonus;
                    }

                    if(bonusType == 1) // 加法
                    {
                        atk += bonusValue;
                    }
                    else if(bonusType == 2) // 乘法
                    {
                        hp += bonusValue;
                    }
                }
            }
            bonuses[0] = atk;
            bonuses[1] = hp;
            
        }
        catch(Exception) {
        }

        return bonuses;
    }
    
    
}
