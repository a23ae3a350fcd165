using GameEngine_Pet.Skill;

/// <summary>
/// A skill put on a pet to act later: CoreGameSystem.CheckDelayedSkills tries its conditions on
/// every move or round, counts remain down in the unit given by when, and drops it at 0 (or at
/// once after it acted when removeAfterActive is "true").
/// </summary>
public class DelayedSkill
{
    public SkillInfo_v2 skill;
    public SecretInt remain = new SecretInt();
    public SkillConditionUnit when;
    public SecretString removeAfterActive = new SecretString();
}
