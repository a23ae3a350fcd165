/*
 * Supplies one lazily created shared instance of the collection-bonus model, exposed through its
 * base type.
 */
using UnityEngine;

public class SkinBonusesSettingDataModel : SkinBonusesSettingDataModelAbstract
{
    private static SkinBonusesSettingDataModelAbstract instance;
    public static SkinBonusesSettingDataModelAbstract Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SkinBonusesSettingDataModel();
            }
            return instance;
        }
    }
}
