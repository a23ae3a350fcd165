/*
 * Holds one filter mode and optional value and tests a pet against them, returning false when the
 * pet matches the mode's condition and true otherwise.
 */
using System;

public class CharacterFilterAction
{
	public enum FilterMode
	{
		MaxLevel,
		nonMaxLevel,
		AssignedPet,
		TeamUp,
		PetLocked,
		PropertyLock,
		RarityLock,
		ClanLock,
		God_main,
		God_R1,
		God_R2
	}

	protected FilterMode mode;

	protected object filterValue;

	public CharacterFilterAction(FilterMode mode, object filterValue = null)
	{
		this.mode = mode;
		this.filterValue = filterValue;
		// In AssignedPet mode a non-string value is dropped to null and traced, so that mode then
		// never matches.
		if (mode == FilterMode.AssignedPet && !(filterValue is string))
		{
			this.filterValue = null;
			Utility.Trace("Input is not a string in AssignedPet mode");
		}
	}

	/// <summary>
	/// Only MaxLevel, nonMaxLevel, AssignedPet and TeamUp are tested; every other mode returns
	/// true, and TeamUp with no team passed also returns true.
	/// </summary>
	public virtual bool checkFilter(GameEngine_Pet.PetSerializedData_v2 petdata, PlayerBattleTeam currentTeamData = null)
	{
		if (mode == FilterMode.MaxLevel && petdata.maxLv == petdata.currentLv)
		{
			return false;
		}
		if (mode == FilterMode.nonMaxLevel && petdata.currentLv < petdata.maxLv)
		{
			return false;
		}
		if (mode == FilterMode.AssignedPet && filterValue is string && (filterValue as string).Equals(petdata.SerialId))
		{
			return false;
		}
		if (mode == FilterMode.TeamUp && currentTeamData != null && petdata.TeamData.Equals(currentTeamData))
		{
			return false;
		}
		return true;
	}

	public override string ToString()
	{
		return string.Format("[CharacterFilterAction] mode:" + mode.ToString() + ", Filter Value:" + ((filterValue != null) ? filterValue.ToString() : "Null"));
	}
}
