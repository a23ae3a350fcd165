/*
 * Keeps one skin-service object per PvP enemy slot and finds it again by user ID.
 * SetPvPEnemySkinData wraps the enemy's skin list in its own user-skins model and pairs it with
 * the shared setting models, replacing any service already stored at that index.
 * GetPvPEnemySkinService scans the stored services and returns the first whose model reports the
 * given user ID, or null if none does. The singleton builds the concrete store on first access.
 */
using System;
using System.Collections.Generic;

public abstract class PvPEnemySkinServicesAbstract
{
    public abstract void SetPvPEnemySkinData(int _idx, List<UserPetSkinsDTO> _userData);
    public abstract SkinServicesAbstract GetPvPEnemySkinService(string _userID);
}

public class PvPEnemySkinServicesRENVIBEX : PvPEnemySkinServicesAbstract
{

    private Dictionary<int, SkinServicesAbstract> pvpEnemySkinServices = new Dictionary<int, SkinServicesAbstract>();

    public override SkinServicesAbstract GetPvPEnemySkinService(string _userID)
    {
        SkinServicesAbstract rs = null;
        try
        {
            // Dictionary enumeration order is not defined, so if two slots hold the same user ID,
            // which one comes back is not fixed.
            foreach(var d in pvpEnemySkinServices)
            {
                var user = d.Value.GetUserID();
                if(_userID == user)
                {
                    rs = d.Value;
                    break;
                }
            }
        }
        catch(Exception e)
        {
        }

        return rs;
    }

    public override void SetPvPEnemySkinData(int _idx, List<UserPetSkinsDTO> _userData)
    {
        try
        {
            // Removing first lets a slot be refilled; Dictionary.Add would throw on a key that is
            // already present.
            if(pvpEnemySkinServices.ContainsKey(_idx))
            {
                pvpEnemySkinServices.Remove(_idx);
            }

            // A fresh model per enemy keeps enemy skins apart from the player's shared
            // UserSkinsDataModel.Instance.
            UserSkinsDataModelAbstract userSkinsModel = new UserSkinsDataModel();
            userSkinsModel.Set(_userData);

            var skinServices = new SkinServicesRENVIBEX(
                SkinSettingDataModel.Instance,
                SkinExpSettingDataModel.Instance,
                SkinBonusesSettingDataModel.Instance,
                userSkinsModel
                );

            pvpEnemySkinServices.Add(_idx, skinServices);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("pvp enemy skin: " + e.Message);
        }
    }
}

public class PvPEnemySkinServicesSingleton
{
    private static PvPEnemySkinServicesAbstract instance;
    public static PvPEnemySkinServicesAbstract Instance
    {
        get
        {
            if (instance == null)
                instance = new PvPEnemySkinServicesRENVIBEX();

            return instance;
        }
    }
}
