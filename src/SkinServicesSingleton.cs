/*
 * Builds the player's skin service on first access from the global setting models and the player's
 * user skin model, so every caller shares the same data and listeners.
 */
using UnityEngine;

public class SkinServicesSingleton
{
	private static SkinServicesAbstract instance;

	public static SkinServicesAbstract Instance
	{
		get 
		{
			if (instance == null)
			{
				instance = new SkinServicesRENVIBEX(
					SkinSettingDataModel.Instance, 
					SkinExpSettingDataModel.Instance, 
					SkinBonusesSettingDataModel.Instance,
					UserSkinsDataModel.Instance
				);
			}
			return instance;
		}
	}
}
