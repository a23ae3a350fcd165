/// <summary>
/// Tests one pet against a filter chosen by mode: checkFilter returns false when the pet matches
/// that mode's condition and true otherwise. Modes with no case in the switch, such as the lock and
/// God modes, return true in this base version. checkFilter is virtual, so subclasses can handle
/// those modes.
/// </summary>
public class GodFilterAction
{
    public enum FilterMode
    {
        MaxLevel,
        nonMaxLevel,
        AssignedPet,//filter string: 比對pet_Id
        TeamUp,
        PetLocked,
        PropertyLock,
        RarityLock,
        ClanLock,
        God_main,
        God_R1,
        God_R2,
    }

    protected FilterMode mode;
    protected object filterValue;

    public GodFilterAction(FilterMode mode, object filterValue = null)
    {
        this.mode = mode;
        this.filterValue = filterValue;

        if (mode == FilterMode.AssignedPet)
        {
            // A non-string value is replaced with null, so the AssignedPet check can then never
            // match.
            if (!(filterValue is string))
            {
                this.filterValue = null;
                Utility.Trace("Input is not a string in AssignedPet mode");
            }
        }
    }

    public virtual bool checkFilter(GameEngine_Pet.PetSerializedData_v2 petdata, PlayerBattleTeam currentTeamData = null)
    {
        switch (mode)
        {
            case FilterMode.MaxLevel:
                if (petdata.maxLv == petdata.currentLv)
                    return false;
                break;
            case FilterMode.nonMaxLevel:
                if (petdata.currentLv < petdata.maxLv)
                    return false;
                break;

            case FilterMode.AssignedPet:
                // Compares the stored string with the pet's SerialId; with a null value every pet
                // passes.
                if (filterValue != null && (filterValue as string).Equals(petdata.SerialId))
                    return false;
                break;

            case FilterMode.TeamUp:
                if (currentTeamData != null && petdata.TeamData.Equals(currentTeamData))
                    return false;
                break;
        }

        return true;
    }

    public override string ToString()
    {
        return string.Format("[CharacterFilterAction] mode:" + mode.ToString() + ", Filter Value:" + (filterValue == null ? "Null" : filterValue.ToString()));
    }
}
