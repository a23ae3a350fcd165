/// <summary>
/// Base of the buffs that react to destroyed blocks (BloodCost): a timed StatusLimit, since
/// BuffFromID (121) hands one out as a StatusLimit and SAC163 times it. The core keeps them apart
/// from the pets' buffs in its blockDestroyPassive / blockDestroyActives lists and hands them every
/// destroyed link (LetsDestroyBlocks) and the end of each destroy phase (DestroyBlocksFinished).
/// </summary>
[System.Serializable]
public abstract class BlockDestroyTrigger : GameEngine_Pet.Skill.StatusLimit
{
}
