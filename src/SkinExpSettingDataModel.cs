/*
 * Supplies one lazily created shared instance of the skin experience model, exposed through its
 * base type.
 */
using UnityEngine;


public class SkinExpSettingDataModel : SkinExpSettingDataModelAbstract
{
    private static SkinExpSettingDataModelAbstract instance;
    public static SkinExpSettingDataModelAbstract Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SkinExpSettingDataModel();
            }
            return instance;
        }
    }
}
