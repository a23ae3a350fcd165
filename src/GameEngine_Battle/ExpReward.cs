namespace GameEngine_Battle
{
    /// <summary>The player experience a stage battle gives on a win ("reward_exp").</summary>
    public class ExpReward
    {
        public int Exp;

        public ExpReward(int exp)
        {
            Exp = exp;
        }
    }
}
