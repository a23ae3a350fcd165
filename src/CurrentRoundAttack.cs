using System.Collections.Generic;
using GameEngine_Pet.Skill;

/// <summary>
/// One pet's attack of the round as CoreGameSystem computes it: x the damage, y the damage
/// type (0 normal, 1 missed, else a PetDamageType), z the attacking element and z2 a second
/// element for two-element skills, plus the skill, its targets and whether buffs may be given.
/// </summary>
public class CurrentRoundAttack
{
    public SecretFloat x = new SecretFloat();
    public SecretInt y = new SecretInt();
    public SecretInt z = new SecretInt();
    public SecretInt z2 = new SecretInt();

    public bool isSkillAttack;
    public SkillInfo_v2 skill;
    public List<Pet> targets = new List<Pet>();

    public bool couldSelfBuff = true;
    public bool couldSelfDeBuff = true;
    public bool couldTargetBuff = true;
    public bool couldTargetDeBuff = true;
}
