/*
 * Keeps one skin service per PvP enemy slot, so an enemy's skin stats follow the same rules as the
 * player's. SetPvPEnemySkinData wraps the enemy's skin list in its own model and service, which
 * share the global setting models. GetPvPEnemySkinService finds a service by the user ID read from
 * its data. PvPEnemySkinServicesSingleton provides the one shared instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class PvPEnemySkinServicesAbstract
{

	public abstract void SetPvPEnemySkinData(int _idx, List<UserPetSkinsDTO> _userData);

	public abstract SkinServicesAbstract GetPvPEnemySkinService(string _userID);


}

public class PvPEnemySkinServicesRENVIBEX: PvPEnemySkinServicesAbstract
{

	/// <summary>
	/// Maps a slot index to its service. Setting a slot again replaces the service stored there.
	/// </summary>
	private Dictionary<int, SkinServicesAbstract> pvpEnemySkinServices = new Dictionary<int, SkinServicesAbstract>();

	
	public override SkinServicesAbstract GetPvPEnemySkinService(string _userID)
	{
		SkinServicesAbstract _result = null;

		try
		{
			// Searches linearly and returns the first service whose data carries the user ID.
			// Returns null when nothing matches or no slot is set.
			foreach (var pair in pvpEnemySkinServices)
			{
				string _uid = pair.Value.GetUserID();
				if (_userID == _uid)
				{
					_result = pair.Value;
					break;
				}
			}
		}
		catch (Exception)
		{
		}

		return _result;
	}



	public override void SetPvPEnemySkinData(int _idx, List<UserPetSkinsDTO> _userData)
	{
		try
		{
			if (pvpEnemySkinServices.ContainsKey(_idx))
			{
				pvpEnemySkinServices.Remove(_idx);
			}

			// Uses a new model rather than the singleton, so enemy data never overwrites the
			// player's skins.
			UserSkinsDataModelAbstract _model = new UserSkinsDataModel();
			_model.Set(_userData);

			SkinServicesRENVIBEX _services = new SkinServicesRENVIBEX(
				SkinSettingDataModel.Instance,
				SkinExpSettingDataModel.Instance,
				SkinBonusesSettingDataModel.Instance,
				_model
			);
			pvpEnemySkinServices.Add(_idx, _services);
		}
		catch (Exception _e)
		{
			Debug.LogError("pvp enemy skin: " + _e.Message);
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
			{
				instance = new PvPEnemySkinServicesRENVIBEX();
			}
			return instance;
		}
	}
}
