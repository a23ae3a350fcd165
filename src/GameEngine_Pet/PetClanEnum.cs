namespace GameEngine_Pet
{
    /// <summary>
    /// The pet clans (roles) by their server id, as ClanList[0].ID and restriction values give it.
    /// </summary>
    public enum PetClanEnum
    {
        Support = 1,
        Damage = 2,
        Heal = 3,
        Defence = 4
    }
}
