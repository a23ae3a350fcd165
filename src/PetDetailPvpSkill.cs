/*
 * A PVP variant of the skill panel that adds nothing to PetDetailSkill.
 */
using UnityEngine;

public class PetDetailPvpSkill : PetDetailSkill
{
}
