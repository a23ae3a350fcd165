using UnityEngine;

/// <summary>
/// Tracks the logged-in player's tutorial step. A player whose user guide the server reports
/// finished is at Ended; otherwise the step reached is kept per user on this device, starting at
/// the first step.
/// </summary>
public class TutorialManager
{
    private static TutorialManager current;

    public static TutorialManager CurrentTutorial
    {
        get
        {
            if (current == null)
            {
                current = new TutorialManager();
            }
            return current;
        }
    }

    static string StepKey(PlayerData player)
    {
        return "tutorial_step_" + player.UserID;
    }

    public TutorialStepID CurrentTutorialStep()
    {
        PlayerData player = MainGameController.RunningGame != null ? MainGameController.RunningGame.playerInfo : null;
        if (player == null || player.IsUserGuideFinished())
        {
            return TutorialStepID.Ended;
        }
        return (TutorialStepID)PlayerPrefs.GetInt(StepKey(player), (int)TutorialStepID.IntroConversation);
    }

    /// <summary>Moves the player on to step and reports it to the activity stream.</summary>
    public void UpdateTutorialStep(TutorialStepID step)
    {
        PlayerData player = MainGameController.RunningGame.playerInfo;
        PlayerPrefs.SetInt(StepKey(player), (int)step);
        PlayerPrefs.Save();
        UserActivityStream.Instance.TutorialStepUpdate(step);
    }
    /// <summary>How a tutorial finger holds the screen: Forcibly lets only its target be tapped.</summary>
    public enum TutorialMode
    {
        Forcibly,
        Freely,
    }

    /// <summary>Named points of the tutorial that other systems compare the current step with.</summary>
    public static class TutorialStep
    {
        /// <summary>The story map with its first stage has been opened.</summary>
        public const TutorialStepID AfterStoryStageOpenPage = TutorialStepID.PreStageBattle1;
    }

    /// <summary>The value saved for a step ("True" once done); empty when never saved.</summary>
    public struct StepValue
    {
        public string Value;

        public bool AsBool()
        {
            bool result;
            return bool.TryParse(Value, out result) && result;
        }
    }

    /// <summary>True while a tutorial finger is up and only its target may be tapped.</summary>
    public static bool DoingTutorial;

    static string ValueKey(PlayerData player, TutorialStepID step)
    {
        return "tutorial_" + player.UserID + "_" + step;
    }

    public StepValue GetTutorialStep(TutorialStepID step)
    {
        PlayerData player = MainGameController.RunningGame != null ? MainGameController.RunningGame.playerInfo : null;
        StepValue result = new StepValue();
        result.Value = player == null ? "" : PlayerPrefs.GetString(ValueKey(player, step), "");
        return result;
    }

    /// <summary>
    /// Saves value for step. A step saved as done moves the player past it when it is the current
    /// step or a later one. done gets whether the save took place (false without a player).
    /// </summary>
    public void SetTutorialStep(TutorialStepID step, string value, System.Action<bool> done = null)
    {
        PlayerData player = MainGameController.RunningGame != null ? MainGameController.RunningGame.playerInfo : null;
        if (player == null)
        {
            if (done != null) done(false);
            return;
        }
        PlayerPrefs.SetString(ValueKey(player, step), value);
        PlayerPrefs.Save();
        StepValue saved = new StepValue();
        saved.Value = value;
        TutorialStepID current = CurrentTutorialStep();
        if (saved.AsBool() && current != TutorialStepID.Ended && step >= current && step < TutorialStepID.Ended)
        {
            UpdateTutorialStep(step + 1);
        }
        if (done != null) done(true);
    }

    /// <summary>
    /// The clock tower portal opens once the player has cleared the server's portal battle.
    /// </summary>
    public bool IsPortalUnlock()
    {
        PlayerData player = MainGameController.RunningGame != null ? MainGameController.RunningGame.playerInfo : null;
        return player != null && player.IsCompleteBattle(ServerSettingManager.Instance.portalUnlockBattleId.ToString());
    }
}
