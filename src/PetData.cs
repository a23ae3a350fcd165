using System;

/// <summary>
/// A pet's plain stats as bond effects raise them (KizunaAffect.IncreaseProperty): hp is the
/// current HP, fullHp its maximum, atk the attack and def the recovery/defence value.
/// </summary>
[Serializable]
public class PetData
{
    public PetProperty Property = new PetProperty();

    [Serializable]
    public class PetProperty
    {
        public int hp;
        public int fullHp;
        public int atk;
        public int def;
    }
}
