/*
 * Supplies one lazily created shared skin setting model and fills a scroll module with its
 * PetSkinDTO rows as plain objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkinSettingDataModel : SkinSettingDataModelAbstract
{
    private static SkinSettingDataModelAbstract instance;
    public static SkinSettingDataModelAbstract Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SkinSettingDataModel();
            }
            return instance;
        }
    }
    
    public override void SetScrollModuleData(UIScrollModule _sm)
    {
        try
        {
            List<object> dataList = new List<object>();

            // Before the table is set this loop throws, the catch swallows the exception, and the
            // module gets no list at all.
            foreach(PetSkinDTO item in settingTable)
            {
                dataList.Add(item);
            }

            _sm.SetDataList(dataList);
        }
        catch(Exception)
        {

        }
    }
}
