/// <summary>Kind of a stage's pet restriction: a stat or cooldown change, or a disable, by colour or clan.</summary>
public enum PetRestrictionType
{
    NoRestriction,
    ColorStatModify,
    ClanStatModify,
    ColorCDMOdify,
    ClanCDModify,
    ColorDisable,
    ClanDisable
}
