/*
 * Gives callers one facade over four models: skin settings, skin exp, account bonuses and user
 * skins. The two Load methods fetch settings and the user's skins from the server and fill those
 * models. Every other method only reads the models, so results are zero or empty until the loads
 * have finished. A stat gain is a skin's base stat times a level rate, and a material count is
 * level exp divided by the exp per material unit. Account bonuses depend on how many skins are at
 * full level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;

public abstract class SkinServicesAbstract
{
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

	/// <summary>
	/// One account bonus: Rate is element 0 and Value is element 1 of the configured array for the
	/// active tier. Both are 0 when no bonus applies.
	/// </summary>
	public struct AccBonuses
	{
		public float Rate;

		public float Value;
	}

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

public class SkinServicesRENVIBEX: SkinServicesAbstract
{
	private SkinSettingDataModelAbstract skinSettingDataModel;
	private SkinExpSettingDataModelAbstract skinExpSettingDataModel;
	private SkinBonusesSettingDataModelAbstract skinBonusesSettingDataModel;
	private UserSkinsDataModelAbstract userPetSkinsDataModel;


	/// <summary>
	/// The models are passed in, so the player and each PvP enemy can share the setting models
	/// while holding different user skin data.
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

	#region SkinSettingDataModel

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

	#endregion




	#region APIs

	/// <summary>
	/// Fills all three setting models from one response. A null response or a failed parse leaves
	/// them unchanged, and request errors are ignored.
	/// </summary>
	public override void LoadSettings()
	{
		string _actionName = "skin/get_skin_settings";

		APIRequest _request = new APIRequest(_actionName, NetworkHandler.HTTP_METHOD_GET);
		_request.isBackground = false;
		APIRequester.Instance.SendAPIRequestWithResponse(
			_request,
			(rs) =>
			{
				string _rs = rs.ToString();
				try
				{
					GetSettingsDTO apiResponse = JsonConvert.DeserializeObject<GetSettingsDTO>(_rs);
					if (apiResponse == null)
						return;
					
					if (skinSettingDataModel != null)
					{
						skinSettingDataModel.Set(apiResponse.pet_skins);
					}
					
					if (skinExpSettingDataModel != null)
					{
						skinExpSettingDataModel.Set(apiResponse.pet_skin_exp);
					}

					if (skinBonusesSettingDataModel != null)
					{
						skinBonusesSettingDataModel.Set(apiResponse.pet_skin_account_bonuses);
					}

				}
				catch (Exception _e)
				{
					Debug.LogError(_e.Message);
				}
			},
			(www, er) => { }
		);
	}

	/// <summary>
	/// Replaces the user skin model's data. Listeners are not run here.
	/// </summary>
	public override void LoadUserSkins()
	{
		string _actionName = "skin/get_user_skins";

		APIRequest _request = new APIRequest(_actionName, NetworkHandler.HTTP_METHOD_GET);
		_request.isBackground = false;
		APIRequester.Instance.SendAPIRequestWithResponse(
			_request,
			(rs) =>
			{
				string _rs = rs.ToString();
				try
				{
					GetUserSkinsDTO apiResponse = JsonConvert.DeserializeObject<GetUserSkinsDTO>(_rs);
					if (apiResponse == null)
						return;

					userPetSkinsDataModel.Set(apiResponse.user_pet_skins);
				}
				catch (Exception _e)
				{
					Debug.LogError(_e.Message);
				}
			},
			(www, er) => { }
		);
	}

	/// <summary>
	/// Add the listener for user skins data.
	/// </summary>
	/// <param name="_a">The listener/Method in the depend service.</param>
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

	#endregion

	#region private Methods

	/// <summary>
	/// Multiplies the skin's base stat for the key by the rate for the level, then truncates. E.g.
	/// base 120 at rate 1.25 gives 150, and base 10 at rate 1.15 gives 11. Returns 0 when either
	/// lookup throws.
	/// </summary>
	private int GetAddStatus(string _key, int _lv, string _skindID)
	{
		int _result = 0;

		try
		{
			float _rate = skinExpSettingDataModel.GetRate(_lv);

			_result = (int)(skinSettingDataModel.GetPetBaseStatus(_key, _skindID) * _rate);
		}
		catch (Exception _e)
		{
			Debug.LogError(_e.Message);
		}

		return _result;
	}

	#endregion

	public override List<string> GetSkinBonusesDescriptions()
	{
		return skinBonusesSettingDataModel.GetBonusesDescriptions();
	}

	/// <summary>
	/// The tier is the 1-based index of the last threshold that the full-level count meets. E.g.
	/// with thresholds [3, 6, 10] and 7 full-level skins, 3 and 6 are met but 10 is not, so the
	/// tier is 2. With 2 skins the tier is 0.
	/// </summary>
	public override int GetSkinBonusActiveLevel()
	{
		int _result = 0;

		try
		{
			int _count = userPetSkinsDataModel.GetFullLevelSkinCount();
			List<int> _conds = skinBonusesSettingDataModel.GetBonuseCondition();

			int _activeLv = 0;

			for (int i = 0; i < _conds.Count; i++)
			{
				int _val = _conds[i];
				if (_count >= _val)
				{
					_activeLv = i + 1;
					Debug.Log("active level: " + _activeLv);
				}
			}

			_result = _activeLv;
		}
		catch (Exception)
		{
		}
		return _result;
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
	/// Exp per material unit: 1 for the material with this literal ID and 2 for any other. The
	/// divisors below are therefore never 0.
	/// </summary>
	public override int GetLevelUpMatExp(string _matID)
	{
		int _result = 0;

		try
		{
			if (_matID == "9900001")
			{
				_result = 1;
			}
			else
			{
				_result = 2;
			}
		}
		catch (Exception)
		{
		}

		return _result;
	}


	/// <summary>
	/// Any remainder rounds up. E.g. 7 exp with a 2-exp material gives 4.
	/// </summary>
	public override int GetLevelUpMatUseCount(int _fromLv, int _toLv, string _matID)
	{
		int _result = 0;

		try
		{
			int _exp = skinExpSettingDataModel.GetLevelUpExp(_fromLv, _toLv);
			int _matExp = GetLevelUpMatExp(_matID);

			_result = (_exp + _matExp - 1) / _matExp;
		}
		catch (Exception)
		{
		}

		return _result;
	}



	public override void LevelUpSkin(string _petID, string _skinID, string _matID, int _matValue)
	{
		userPetSkinsDataModel.LevelUpSkin(_petID, _skinID, _matID, _matValue);
	}

	/// <summary>
	/// Walks the levels from curLv up to 10, spending the material each step needs while enough
	/// remains, and returns the number of steps paid for. E.g. at level 8 with 10 units of a 2-exp
	/// material: step 8 to 9 needs 6 exp, so 3 units and 7 left; step 9 to 10 needs 10 exp, so 5
	/// units and 2 left; the result is 2. At level 10 or above the loop is skipped and 0 is
	/// returned.
	/// </summary>
	public override int GetCanAddLevelWithMatCount(int _curLv, string _matID, int ownMatCount)
	{
		int _result = 0;

		try
		{
			int _totalOwnMat = ownMatCount;

			for (int i = 0; i < 10 - _curLv; i++)
			{
				int _nextLevelToCheck = _curLv + i;
				if ((_nextLevelToCheck + 1) > 10)
				{
					Debug.LogError("error");
				}
				int _nextExpRequired = skinExpSettingDataModel.GetLevelUpExp(_nextLevelToCheck, _nextLevelToCheck + 1);
				int _matExp = GetLevelUpMatExp(_matID);

				int _useCount = (_nextExpRequired + _matExp - 1) / _matExp;

				if (_totalOwnMat >= _useCount)
				{
					_totalOwnMat = _totalOwnMat - _useCount;
					_result = i + 1;
				}
				else
				{
					break;
				}

			}

		}
		catch (Exception)
		{
		}

		return _result;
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
	/// Reads the current tier from the full-level skin count, so the result changes as skins reach
	/// level 10. A missing array, or one that does not hold exactly two values, gives zeros.
	/// </summary>
	private AccBonuses GetAccBonuses(string _key)
	{
		AccBonuses _result;
		_result = new AccBonuses();

		int _activeLv = this.GetSkinBonusActiveLevel();
		float[] _values = skinBonusesSettingDataModel.GetAccBonuses(_key, _activeLv > 0 ? this.GetBonuseCondition()[_activeLv - 1] : 0);
		if (_values != null)
		{
			if (_values.Length == 2)
			{
				_result.Rate = _values.ElementAtOrDefault(0);
				_result.Value = _values.ElementAtOrDefault(1);
			}
		}

		return _result;
	}

	public override List<string> GetAllPetSkins(string _petID)
	{
		return skinSettingDataModel.GetPetSkins(_petID);
	}

	public override string GetSkinName(string _skinID)
	{
		return skinSettingDataModel.GetSkinName(_skinID);
	}

	public override int GetTotalSkinCount()
	{
		return skinSettingDataModel.TotalCount();
	}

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

	public override int GetSkinLv(string _petID, string _skinID)
	{
		return userPetSkinsDataModel.GetSkinLevel(_petID, _skinID);
	}

	/// <summary>
	/// The PvP lookup uses this value to match a service to an enemy.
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
