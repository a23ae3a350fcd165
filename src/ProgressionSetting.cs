/*
 * Turns one row of the server's progression table into the limits of one level. Each field copies
 * one snake_case key through AsInt, so a key whose value SimpleJSON cannot read as a number leaves
 * that limit at 0.
 */
using SimpleJSON;

/// <summary>
/// What one progression (VIP) level allows: how many AP and gold purchases a day.
/// </summary>
public class ProgressionSetting
{
    public int level;
    public int APPurchaseLimit;
    public int goldPurchaseLimit;
    public int resetHardBattleLimit;
    public int resetDailyChapterCountLimit;
    public int pvpTowerResetLimit;
    public int exploreLimit;
    public int exploreTeam;
    public int companionFreeTrain;
    public int companionTrainEnLimit;
    public int companionTrainingEnergyPurchaseLimit;
    public int companionTrainingExtraLoyalty;
    /// <summary>Non-zero when the VIP-only guaranteed gacha reward is open at this level.</summary>
    public int gachaponGuaranteeRewardEnabled;

    /// <summary>
    /// Leaves every limit at 0, the same result as passing a null row to the other constructor.
    /// </summary>
    public ProgressionSetting()
    {
    }

    public ProgressionSetting(JSONNode node)
    {
        if (node == null)
        {
            return;
        }
        // No key here is checked for presence first, so a row that lacks a key gives 0 for that
        // limit rather than keeping some default.
        level = node["level"].AsInt;
        APPurchaseLimit = node["ap_purchase_limit"].AsInt;
        goldPurchaseLimit = node["gold_purchase_limit"].AsInt;
        resetHardBattleLimit = node["reset_hard_battle_limit"].AsInt;
        resetDailyChapterCountLimit = node["reset_daily_chapter_count_limit"].AsInt;
        pvpTowerResetLimit = node["pvp_tower_reset_limit"].AsInt;
        exploreLimit = node["explore_limit"].AsInt;
        exploreTeam = node["explore_team"].AsInt;
        companionFreeTrain = node["companion_free_train"].AsInt;
        companionTrainEnLimit = node["companion_train_energy_limit"].AsInt;
        companionTrainingEnergyPurchaseLimit = node["companion_training_energy_purchase_limit"].AsInt;
        companionTrainingExtraLoyalty = node["companion_training_extra_loyalty"].AsInt;
        gachaponGuaranteeRewardEnabled = node["gachapon_guarantee_reward_enabled"].AsInt;
    }
}
