namespace GameEngine_Battle
{
    /// <summary>The coin range a stage battle can drop, from "reward_coin" [min, max].</summary>
    public class CoinReward
    {
        public int min;
        public int max;
    }
}
