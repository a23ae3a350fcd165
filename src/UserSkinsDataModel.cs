/*
 * Holds the player's owned pet skins, grouped by pet ID, and changes them through the server. Set
 * rebuilds the pet-to-skins dictionary from a flat list. The read methods in the abstract base
 * walk that dictionary and return 0, an empty string or an empty list when it is unset or a lookup
 * fails. Equipping edits the local records first, runs the listeners and then posts the change.
 * Levelling up waits for the server reply and replaces the skin list and item counts from it
 * before running the listeners. Listeners added through AddListener run in the order they were
 * added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;

public class UserSkinsDataModel: UserSkinsDataModelAbstract
{

	/// <summary>
	/// Callbacks run by Invoke. AddListener keeps each delegate at most once, so adding the same
	/// one twice still calls it once per Invoke.
	/// </summary>
	private List<Action> invokeList = new List<Action>();

	private static UserSkinsDataModelAbstract instance;

	/// <summary>
	/// Created on first access. PvP enemy data is held in separate instances made with new, so this
	/// instance holds only the player's skins.
	/// </summary>
	public static UserSkinsDataModelAbstract Instance {
		get {
			if (instance == null) {
				instance = new UserSkinsDataModel ();
			}
			return instance;
		}
	}



	public override void AddListener(Action _a)
	{
		if (invokeList.Contains(_a) == false)
		{
			invokeList.Add(_a);
		}
	}


	public override void Invoke()
	{
		// Runs every listener synchronously, in the order they were added.
		foreach (var _a in invokeList)
		{
			_a();
		}
	}


	public override void RemoveListener(Action _a)
	{
		if (invokeList.Contains(_a) == true)
		{
			invokeList.Remove(_a);
		}
	}

	/// <summary>
	/// Changes the local records, runs the listeners and then sends the request. The server reply
	/// and any error are not read. Empty IDs return before anything is changed.
	/// </summary>
	public override void SetSkinEquiped(string _petID, string _skinID, bool _equiped)
	{
		if (string.IsNullOrEmpty(_petID) || string.IsNullOrEmpty(_skinID))
		{
			return;
		}

		try
		{
			// This lookup throws if settingDict is unset or the pet has no entry. The catch then
			// ends the call with nothing changed, no listeners run and no request sent.
			List<UserPetSkinsDTO> _list = settingDict[_petID];
			// Equipping first clears every skin of the pet, so at most one stays equipped.
			// Unequipping touches only the matching skin. E.g. with A equipped and B not,
			// equipping B leaves A at 0 and B at 1.
			if (_equiped)
			{
				for (int i = 0; i < _list.Count; i++)
				{
					_list[i].is_equip = 0;
				}
			}

			for (int i = 0; i < _list.Count; i++)
			{
				UserPetSkinsDTO _data = _list[i];
				if (_data.pet_skin_id == _skinID)
				{
					int _value = Convert.ToInt32(_equiped);
					_data.is_equip = _value;

					Debug.LogError("equiped, skin id: " + _skinID + ", is Equiped: " + _value);
				}
			}

			// Listeners see the new state before the request goes out.
			Invoke();

			string _actionName = "skin/equip";
			Hashtable _parameters = new Hashtable();
			_parameters.Add("pet_skin_id", _skinID);
			_parameters.Add("pet_serial_id", _petID);
			_parameters.Add("is_equip", _equiped ? 1 : 0);

			APIRequest _request = new APIRequest(_actionName, NetworkHandler.HTTP_METHOD_POST, _parameters);
			_request.isBackground = false;

			APIRequester.Instance.SendAPIRequestWithResponse(
				_request,
				(rs) =>
				{
				},
				(www, er) => 
				{
				}
			);
		}
		catch (Exception)
		{
		}
	}


	/// <summary>
	/// Sends the material ID and amount to the server and applies only what the reply returns;
	/// nothing is changed locally beforehand. Empty IDs or an amount of 0 or less return before the
	/// loading indicator is shown.
	/// </summary>
	public override void LevelUpSkin(string _petID, string _skinID, string _matID, int _matValue)
	{
		if (string.IsNullOrEmpty(_petID) || string.IsNullOrEmpty(_skinID) || string.IsNullOrEmpty(_matID) || _matValue <= 0)
		{
			return;
		}

		Utility.showLoadingIndicator (false, 0.5f);
			
		try
		{
			string _actionName = "skin/level_up";
			Hashtable _parameters = new Hashtable();
			_parameters.Add("pet_skin_id", _skinID);
			_parameters.Add("pet_serial_id", _petID);
			_parameters.Add("skin_spirit", _matID);
			_parameters.Add("amount", _matValue);

			APIRequest _request = new APIRequest(_actionName, NetworkHandler.HTTP_METHOD_POST, _parameters);
			_request.isBackground = false;

			APIRequester.Instance.SendAPIRequestWithResponse(
				_request,
				(rs) =>
				{
					// Update user skins data.
					var _userSkinsNode = rs["user_pet_skins"];
					if (_userSkinsNode != null)
					{
						List<UserPetSkinsDTO> _userSkins = JsonConvert.DeserializeObject<List<UserPetSkinsDTO>>(_userSkinsNode.ToString());
						if (_userSkins != null)
						{
							Debug.Log("pet skins update");
						}
						// Replaces the whole dictionary through Set. A null list leaves the old
						// data, because Set ignores null.
						this.Set(_userSkins);
					}


					// Update items.
					var _itemsNode = rs["items"];
					if (_itemsNode != null)
					{
						// Each entry maps an item ID to its new absolute quantity, not a change in
						// amount. IDs missing from the server item settings are skipped.
						foreach (var _pair in _itemsNode.JSONDict)
						{
							string _itemID = _pair.Key;
							int _itemValue = _pair.Value.AsInt;

							if (ServerSettingManager.Instance.dict_AllItemBaseInfo.ContainsKey(_itemID))
							{
								if (MainGameController.RunningGame.playerInfo.itemDict.ContainsKey(_itemID))
								{
									MainGameController.RunningGame.playerInfo.itemDict[_itemID].ItemQTY = _itemValue;
								}
								else
								{
									// An item the player did not hold yet is added as a clone of
									// its base info, carrying the returned quantity.
									ItemData _tmp = ServerSettingManager.Instance.dict_AllItemBaseInfo[_itemID].Clone();
									_tmp.ItemQTY = _itemValue;
									MainGameController.RunningGame.playerInfo.itemDict.Add(_itemID, _tmp);
								}
							}
						}
					}

					Invoke();
					Utility.hideHalfLoadingIndicator();
				},
				(www, er) => 
				{
					// On failure the listeners still run and the indicator is still hidden, so the
					// UI leaves its waiting state either way.
					Invoke();
					Utility.hideHalfLoadingIndicator();
				}
			);
		}
		catch (Exception)
		{
		}
	}

}

public abstract class UserSkinsDataModelAbstract : DataModelAbstract
{

	/// <summary>
	/// Maps a pet ID to that pet's skin records. It stays null until the first accepted Set.
	/// </summary>
	protected Dictionary<string, List<UserPetSkinsDTO>> settingDict;

	public abstract void SetSkinEquiped(string _petID, string _skinID, bool _equiped);

	public abstract void LevelUpSkin(string _petID, string _skinID, string _matID, int _matValue);

	public abstract void AddListener(Action _a);

	public abstract void RemoveListener(Action _a);

	public abstract void Invoke();


	public override object Get()
	{
		return settingDict;
	}


	/// <summary>
	/// Accepts only an object whose runtime type is exactly List&lt;UserPetSkinsDTO&gt;; null or
	/// any other type keeps the current data. A fresh dictionary replaces the old one, so skins
	/// missing from the new list are dropped. E.g. records (pet 1, skin a), (pet 1, skin b) and
	/// (pet 2, skin c) give {1: [a, b], 2: [c]}.
	/// </summary>
	public override void Set(object _obj)
	{
		if (_obj == null)
		{
			return;
		}

		if(_obj.GetType() != typeof(List<UserPetSkinsDTO>))
		{
			return;
		}

		try
		{
			List<UserPetSkinsDTO> _settingList = (List<UserPetSkinsDTO>)Convert.ChangeType(_obj, typeof(List<UserPetSkinsDTO>));
			if(_settingList != null)
			{
				settingDict = new Dictionary<string, List<UserPetSkinsDTO>>();
				foreach (var _dto in _settingList)
				{
					if (!settingDict.ContainsKey(_dto.pet_id))
					{
						settingDict.Add(_dto.pet_id, new List<UserPetSkinsDTO>());
					}
					settingDict[_dto.pet_id].Add(_dto);

				}
			}

		}
		catch (Exception _e)
		{
			Debug.LogError(" set skin bonuses setting data mode exception: " + _e.Message);
		}
	}


	/// <summary>
	/// Counts pets that have at least one skin, not skins. Returns 0 before Set has run.
	/// </summary>
	public override int TotalCount()
	{
		int _count = 0;
		try
		{
			_count = settingDict.Count;
		}
		catch (Exception)
		{
		}
		return _count;
	}

	/// <summary>
	/// Returns the first skin of the pet with is_equip 1. Returns an empty string when the pet is
	/// unknown or has no equipped skin.
	/// </summary>
	public virtual string GetEquipedSkin(string _petID)
	{
		string _result = "";
		try
		{
			if (settingDict != null && settingDict.ContainsKey(_petID))
			{
				UserPetSkinsDTO _dto = settingDict[_petID].Where(x => x.is_equip == 1).FirstOrDefault();
				if (_dto != null)
				{
					_result = _dto.pet_skin_id;
				}
			}
		}
		catch (Exception)
		{
		}
		return _result;
	}

	/// <summary>
	/// Returns 0 when the pet or the skin is not found, because the failing lookup or the null
	/// record throws into the catch.
	/// </summary>
	public virtual int GetSkinLevel(string _petID, string _skinID)
	{
		int _result = 0;
		try
		{
			UserPetSkinsDTO _dto = settingDict[_petID].Where(x => x.pet_skin_id == _skinID).FirstOrDefault();
			_result = _dto.lv;
		}
		catch (Exception)
		{
			return _result;
		}

		return _result;
	}

	/// <summary>
	/// Counts every skin record across all pets.
	/// </summary>
	public virtual int GetOwnSkinsCount()
	{
		int _result = 0;
		try
		{
			int _count = 0;
			foreach (var _pair in settingDict)
			{
				var _list = _pair.Value;
				for (int i = 0; i < _list.Count; i++)
				{
					_count = _count + 1;
				}
			}

			_result = _count;
		}
		catch (Exception)
		{
		}
		return _result;
	}

	/// <summary>
	/// A skin counts as full at level 10 or above. This count sets the account bonus tier.
	/// </summary>
	public virtual int GetFullLevelSkinCount()
	{
		int _result = 0;
		try
		{
			int _count = 0;
			foreach (var _pair in settingDict)
			{
				var _list = _pair.Value;
				foreach (var dto in _list)
				{
					if (dto.lv >= 10)
					{
						_count = _count + 1;
					}
				}
			}

			_result = _count;
		}
		catch (Exception)
		{
		}
		return _result;
	}

	/// <summary>
	/// Takes user_id from the first record found. The PvP enemy lookup compares against this value.
	/// </summary>
	public virtual string GetUserID()
	{
		string _uid = "";
		try
		{
			foreach (var _pair in settingDict)
			{
				if (_pair.Value != null)
				{
					var _userPetSkinsDTO = _pair.Value.FirstOrDefault();
					if (_userPetSkinsDTO != null)
					{
						_uid = _userPetSkinsDTO.user_id;
						break;
					}
				}
			}
		}
		catch (Exception)
		{
		}
		return _uid;
	}

	/// <summary>
	/// Returns the pet's owned skin IDs in stored order, or an empty list when the pet is unknown.
	/// </summary>
	public virtual List<string> GetOwnPetSkins(string _petID)
	{
		List<string> _result = new List<string>();
		try
		{
			if (settingDict.ContainsKey(_petID))
			{
				foreach (var _dto in settingDict[_petID])
				{
					if (_dto != null)
					{
						_result.Add(_dto.pet_skin_id);
					}
				}
			}
		}
		catch (Exception)
		{
		}
		return _result;
	}

}
