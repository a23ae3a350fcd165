/*
 * A PVE variant of the skill panel that adds nothing to PetDetailSkill.
 */
using UnityEngine;

public class PetDetailPveSkill : PetDetailSkill
{
}
