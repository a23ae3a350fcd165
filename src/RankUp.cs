using UnityEngine;

/// <summary>
/// The level-up page the top bar opens when the player's level rises: old and new level, AP cap,
/// AP and friend limit. A tap on it closes it.
/// </summary>
public class RankUp : MonoBehaviour
{
    public UILabel levelLabel;
    public UILabel apLimitLabel;
    public UILabel apLabel;
    public UILabel friendLimitLabel;

    /// <summary>Shows each value as "old → new" against the player's current data.</summary>
    public void SetUp(int oldLevel, int oldAPLimit, int oldAP, int oldFriendLimit)
    {
        PlayerData player = MainGameController.RunningGame.playerInfo;
        levelLabel.text = Change(oldLevel, player.Level);
        apLimitLabel.text = Change(oldAPLimit, player.APMaxLimit);
        apLabel.text = Change(oldAP, player.APAmount);
        friendLimitLabel.text = Change(oldFriendLimit, player.FriendLimit);
    }

    static string Change(int before, int after)
    {
        return before + " → " + after;
    }

    public void OnClick()
    {
        Destroy(gameObject);
    }
}
