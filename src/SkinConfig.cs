/*
 * Creates one SkinConfigData in memory on the first read of Data and returns it after that; it
 * holds the field defaults.
 */
using UnityEngine;

public class SkinConfig
{
    private static SkinConfigData data;
    public static SkinConfigData Data{
        get{
            if(data == null)
                data = ScriptableObject.CreateInstance<SkinConfigData>();
            return data;
        }
    }
}
