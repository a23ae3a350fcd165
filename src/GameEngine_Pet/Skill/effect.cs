namespace GameEngine_Pet.Skill
{
}
