namespace GameEngine_Battle
{
    /// <summary>What a stage's coin drops pay out: gold coins or energy. Read from "coin_type".</summary>
    public enum CoinRewardType
    {
        gold = 0,
        energy = 1,
    }
}
