using SimpleJSON;

/// <summary>
/// The mailbox's "claim all" result popup, also shown after a package purchase: the claimed
/// rewards in a grid, first-seen ones flashed, as GachaBoxPopup shows them.
/// </summary>
public class MailClaimAllPopup : GachaBoxPopup
{
    /// <summary>Shows the rewards listed under key in node (e.g. a package's "reward_list").</summary>
    public void SetAllMailRewards(JSONNode node, string key)
    {
        if (node == null)
        {
            return;
        }
        SetRewards(node, key, false);
    }
}
