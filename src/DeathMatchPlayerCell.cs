/*
 * Shows one DeathMatchPlayer in a list cell and remembers it for the tap callback.
 */
using System;
using UnityEngine;

/// <summary>
/// One death-match player in a list: name, points and result; a tap goes to onClickCell.
/// </summary>
public class DeathMatchPlayerCell : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel pointLabel;
    public UISprite resultSprite;
    public DeathMatchPlayer playerData;
    public Action<object> onClickCell;

    public void SetupPlayerData(DeathMatchPlayer player, bool showResult)
    {
        playerData = player;
        if (nameLabel != null) nameLabel.text = player.name;
        if (pointLabel != null) pointLabel.text = player.point.ToString();
        if (resultSprite != null)
        {
            // The result is hidden while the battle is Pending, or whenever the caller passes
            // showResult false.
            resultSprite.gameObject.SetActive(showResult && player.battleStauts != BattleResultStatus.Pending);
            // Every status other than Win shows the "Lose" sprite.
            resultSprite.spriteName = player.battleStauts == BattleResultStatus.Win ? "Win" : "Lose";
        }
    }

    public void OnClick()
    {
        // Sends the player from the most recent SetupPlayerData call.
        if (onClickCell != null) onClickCell(playerData);
    }
}
