/*
 * A service layer over four data models: skin settings, per-level exp settings, account bonus
 * settings, and one user's skins. LoadSettings and LoadUserSkins fetch JSON from the server and
 * push the parsed parts into those models. The query methods then read the models. Most of them
 * pass calls straight through, while the rest compute stat additions, material counts, the active
 * bonus tier and the bonus values. The singleton wires the shared model instances, and PvP enemies
 * get their own service over a separate user model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class SkinServicesAbstract
{
    //協助數值 rate, value
    public struct AccBonuses
    {
        public float Rate, Value;
    }

    public abstract void LoadSettings();
    public abstract void LoadUserSkins();
    public abstract int GetAddATK(int _lv, string _skinID);
    public abstract int GetAddDEF(int _lv, string _skinID);
    public abstract int GetAddHP(int _lv, string _skinID);
    public abstract List<string> GetSkinBonusesDescriptions();
    public abstract List<int> GetBonuseCondition();
    public abstract int GetSkinBonusActiveLevel();
    public abstract string GetSkinLevelUpItem(string _skinID);
    public abstract int GetUserSkinLevel(string _petID, string _skinID);
    public abstract int GetLevelUpMatExp(string _matID);
    public abstract int GetLevelUpMatUseCount(int _fromLv, int _toLv, string _matID);
    public abstract int GetCanAddLevelWithMatCount(int _curLv, string _matID, int _matCount);
    public abstract string GetEquipedSkin(string _petID);
    public abstract AccBonuses GetHPAccBonuses();
    public abstract AccBonuses GetATKAccBonuses();
    public abstract AccBonuses GetDEFAccBonuses();
    public abstract List<string> GetAllPetSkins(string _petID);
    public abstract string GetSkinName(string _skinID);
    public abstract string GetSkinDescription(string _skinID);
    public abstract int GetTotalSkinCount();
    public abstract int GetMaxLvSkinCount();
    public abstract int GetSkinLv(string _petID, string _skinID);
    public abstract string GetUserID();
    public abstract List<string> GetUserOwnPetSkins(string _petID);
    public abstract void SetSkinEquiped(string _petID, string _skinID, bool _equiped);
    public abstract void LevelUpSkin(string _petID, string _skinID, string _matID, int _matValue);
    public abstract void AddListener_UserSkinsData(Action _a);
    public abstract void RemoveListener_UserSkinsData(Action _a);
}

public class SkinServicesRENVIBEX : SkinServicesAbstract
{

    private SkinSettingDataModelAbstract skinSettingDataModel;
    private SkinExpSettingDataModelAbstract skinExpSettingDataModel;
    private SkinBonusesSettingDataModelAbstract skinBonusesSettingDataModel;
    private UserSkinsDataModelAbstract userPetSkinsDataModel;

    /// <summary>
    /// The models are passed in, so the same class serves both the player and each PvP enemy.
    /// </summary>
    public SkinServicesRENVIBEX(
        SkinSettingDataModelAbstract _skinSetting,
        SkinExpSettingDataModelAbstract _skinEXP,
        SkinBonusesSettingDataModelAbstract _skinBonuses,
        UserSkinsDataModelAbstract _userSkins
        )
    {
        skinSettingDataModel = _skinSetting;
        skinExpSettingDataModel = _skinEXP;
        skinBonusesSettingDataModel = _skinBonuses;
        userPetSkinsDataModel = _userSkins;
    }

    public override int GetAddATK(int _lv, string _skinID)
    {
        return GetAddStatus("atk", _lv, _skinID);
    }

    public override int GetAddDEF(int _lv, string _skinID)
    {
        return GetAddStatus("def", _lv, _skinID);
    }

    public override int GetAddHP(int _lv, string _skinID)
    {
        return GetAddStatus("hp", _lv, _skinID);
    }

    public override void LoadSettings()
    {
        var req = new APIRequest("skin/get_skin_settings", NetworkHandler.HTTP_METHOD_GET);
        req.isBackground = false;
        // Success parses the response into the three setting models. The error callback does
        // nothing, so a failed request leaves the models unchanged.
        APIRequester.Instance.SendAPIRequestWithResponse(
            req,
            (rs) =>
            {
                var content = rs.ToString();

                // A parse failure is logged, and the models keep whatever they held before.
                try
                {
                    var dto = Newtonsoft.Json.JsonConvert.DeserializeObject<GetSettingsDTO>(content);
                    // A null DTO, for example from an empty body, leaves all three models as they
                    // were.
                    if (dto == null)
                        return;

                    // Each model is filled only when it was given, so a service built with a null
                    // model still loads the others.
                    if (skinSettingDataModel != null)
                    {
                        skinSettingDataModel.Set(dto.pet_skins);
                    }

                    if (skinExpSettingDataModel != null)
                    {
                        skinExpSettingDataModel.Set(dto.pet_skin_exp);
                    }

                    if (skinBonusesSettingDataModel != null)
                    {
                        skinBonusesSettingDataModel.Set(dto.pet_skin_account_bonuses);
                    }
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e.Message);
                }

            },
            (www, er) =>
            {
                return;
            },
            null,
            10f,
            false
            );
    }

    public override void LoadUserSkins()
    {
        var req = new APIRequest("skin/get_user_skins", NetworkHandler.HTTP_METHOD_GET);
        req.isBackground = false;
        APIRequester.Instance.SendAPIRequestWithResponse(
            req,
            (rs) =>
            {
                var content = rs.ToString();
                try
                {
                    var dto = Newtonsoft.Json.JsonConvert.DeserializeObject<GetUserSkinsDTO>(content);
                    if (dto == null)
                        return;

                    // The user model receives the flat skin list; GetUserSkins carries no setting
                    // data.
                    userPetSkinsDataModel.Set(dto.user_pet_skins);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e.Message);
                }
            },
            (www, er) =>
            {
                return;
            },
            null,
            10f,
            false
            );
    }

    public override void AddListener_UserSkinsData(Action _a)
    {
        userPetSkinsDataModel.AddListener(_a);
    }

    public override void RemoveListener_UserSkinsData(Action _a)
    {
        userPetSkinsDataModel.RemoveListener(_a);
    }

    public override void SetSkinEquiped(string _petID, string _skinID, bool _equiped)
    {
        userPetSkinsDataModel.SetSkinEquiped(_petID, _skinID, _equiped);
    }

    /// <summary>
    /// Multiplies the base stat for the key by the level rate and truncates toward zero. For
    /// example, a base of 120 at rate 0.26 gives 31.2, which becomes 31. Any error is logged and
    /// the result is 0.
    /// </summary>
    private int GetAddStatus(string _key, int _lv, string _skindID)
    {
        int rs = 0;
        try
        {
            var ratio = skinExpSettingDataModel.GetRate(_lv);
            var baseStatus = skinSettingDataModel.GetPetBaseStatus(_key, _skindID);

            rs = (int)(baseStatus * ratio);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e.Message);
        }

        return rs;
    }

    public override List<string> GetSkinBonusesDescriptions()
    {
        return skinBonusesSettingDataModel.GetBonusesDescriptions();
    }

    /// <summary>
    /// The result is the highest 1-based tier whose condition is at most the count of max-level
    /// skins. For example, conditions [3, 6, 10] with 7 max-level skins pass tiers 1 and 2 and give
    /// 2. The list is not assumed to be sorted, because the last passing index wins. Errors and an
    /// empty list give 0.
    /// </summary>
    public override int GetSkinBonusActiveLevel()
    {
        int rs = 0;
        try
        {
            var ownFullLevelSkins = userPetSkinsDataModel.GetFullLevelSkinCount();
            var con = skinBonusesSettingDataModel.GetBonuseCondition();

            var lv = 0;
            for (var i = 0; i < con.Count; i++)
            {
                var d = con[i];
                if (ownFullLevelSkins >= d)
                {
                    lv = i + 1;
                    UnityEngine.Debug.Log("active level: " + lv);
                }
            }

            rs = lv;
        }
        catch(Exception e)
        {
        }

        return rs;
    }

    public override string GetSkinLevelUpItem(string _skinID)
    {
        return skinSettingDataModel.GetSkinLevelUpItem(_skinID);
    }

    public override int GetUserSkinLevel(string _petID, string _skinID)
    {
        return userPetSkinsDataModel.GetSkinLevel(_petID, _skinID);
    }

    /// <summary>
    /// Material "9900001" is worth 1 exp per unit, and any other material ID is worth 2.
    /// </summary>
    public override int GetLevelUpMatExp(string _matID)
    {
        var rs = 0;
        try
        {
            if (_matID == "9900001")
                rs = 1;
            else
                rs = 2;
        }
        catch(Exception e)
        {
        }

        return rs;
    }

    public override int GetLevelUpMatUseCount(int _fromLv, int _toLv, string _matID)
    {
        int rs = 0;
        try
        {
            // The exp comes from the exp settings for the whole span from _fromLv to _toLv. A span
            // of 0 exp needs 0 materials.
            int allMatExp = skinExpSettingDataModel.GetLevelUpExp(_fromLv, _toLv);
            int expPerMat = GetLevelUpMatExp(_matID);

            // Any remainder rounds up. For example, 15 exp at 2 per unit gives 8.
            rs = (allMatExp + expPerMat - 1) / expPerMat;
        }
        catch(Exception e)
        {
        }

        return rs;
    }

    public override void LevelUpSkin(string _petID, string _skinID, string _matID, int _matValue)
    {
        userPetSkinsDataModel.LevelUpSkin(_petID, _skinID, _matID, _matValue);
    }

    /// <summary>
    /// Spends materials greedily one level at a time until the next level costs more than what is
    /// left. For example, at level 8 with 5 units worth 2 exp each, if 8→9 needs 6 exp (3 units)
    /// and 9→10 needs 4 exp (2 units), all 5 are used and the result is 2. Errors give the levels
    /// counted so far.
    /// </summary>
    public override int GetCanAddLevelWithMatCount(int _curLv, string _matID, int ownMatCount)
    {
        int rs = 0;
        try
        {
            int ownCount = ownMatCount;
            // Runs at most 10 - _curLv times, so at level 10 or above nothing runs and 0 is returned.
            for (int i=0; i< 10 - _curLv; i++)
            {
                // Because the loop stops at 10 - _curLv, canUpLv stays at 9 or below.
                var canUpLv = _curLv + i;
                if (canUpLv + 1 > 10)
                {
                    UnityEngine.Debug.LogError("error");
                }


                var _expNeedForLvLevUp = skinExpSettingDataModel.GetLevelUpExp(canUpLv, canUpLv + 1);
                var _levelUpMatExp = GetLevelUpMatExp(_matID);
                var needCount = (_expNeedForLvLevUp + _levelUpMatExp - 1) / _levelUpMatExp;
                if (ownCount >= needCount)
                {
                    ownCount -= needCount;
                    rs = i + 1;
                }
                else
                {
                    break;
                }
            }
        }
        catch(Exception e)
        {

        }

        return rs;
    }

    public override string GetEquipedSkin(string _petID)
    {
        return userPetSkinsDataModel.GetEquipedSkin(_petID);
    }

    public override AccBonuses GetHPAccBonuses()
    {
        return GetAccBonuses("hp");
    }

    public override AccBonuses GetATKAccBonuses()
    {
        return GetAccBonuses("atk");
    }

    public override AccBonuses GetDEFAccBonuses()
    {
        return GetAccBonuses("def");
    }

    /// <summary>
    /// The tier's condition count is used as the lookup key, and tier 0 uses 0. For example, with
    /// conditions [3, 6, 10] at tier 2, the key is 6. Only a result of exactly two numbers fills
    /// Rate and Value.
    /// </summary>
    private AccBonuses GetAccBonuses(string _key)
    {
        AccBonuses rs = new AccBonuses();
        var lv = GetSkinBonusActiveLevel();
        var d = skinBonusesSettingDataModel.GetAccBonuses(_key, lv > 0 ? GetBonuseCondition()[lv - 1] : 0);

        if (d != null && d.Length == 2)
        {
            rs.Rate = d.ElementAtOrDefault(0);
            rs.Value = d.ElementAtOrDefault(1);
        }

        return rs;
    }

    public override List<string> GetAllPetSkins(string _petID)
    {
        return skinSettingDataModel.GetPetSkins(_petID);
    }

    public override string GetSkinName(string _skinID)
    {
        return skinSettingDataModel.GetSkinName(_skinID);
    }

    /// <summary>
    /// This is the total kept by the skin settings model, so it does not depend on the user's
    /// skins.
    /// </summary>
    public override int GetTotalSkinCount()
    {
        return skinSettingDataModel.TotalCount();
    }

    /// <summary>
    /// Skins at level 10 or above count as max level.
    /// </summary>
    public override int GetMaxLvSkinCount()
    {
        return userPetSkinsDataModel.GetFullLevelSkinCount();
    }

    public override List<int> GetBonuseCondition()
    {
        return skinBonusesSettingDataModel.GetBonuseCondition();
    }

    public override string GetSkinDescription(string _skinID)
    {
        return skinSettingDataModel.GetSkinDescription(_skinID);
    }

    /// <summary>
    /// Reads the same value as GetUserSkinLevel.
    /// </summary>
    public override int GetSkinLv(string _petID, string _skinID)
    {
        return userPetSkinsDataModel.GetSkinLevel(_petID, _skinID);
    }

    /// <summary>
    /// The PvP enemy store uses this ID to find an enemy's service.
    /// </summary>
    public override string GetUserID()
    {
        return userPetSkinsDataModel.GetUserID();
    }

    public override List<string> GetUserOwnPetSkins(string _petID)
    {
        return userPetSkinsDataModel.GetOwnPetSkins(_petID);
    }
}

public class SkinServicesSingleton
{
    private static SkinServicesAbstract instance;
    public static SkinServicesAbstract Instance
    {
        get
        {
            // The player's service is built over the shared model instances.
            if (instance == null)
                instance = new SkinServicesRENVIBEX(
                    SkinSettingDataModel.Instance,
                    SkinExpSettingDataModel.Instance,
                    SkinBonusesSettingDataModel.Instance,
                    UserSkinsDataModel.Instance
                    );

            return instance;
        }
    }
}
