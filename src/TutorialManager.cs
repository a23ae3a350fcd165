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
}
