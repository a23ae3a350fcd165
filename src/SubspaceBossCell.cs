/*
 * Shows the cell for one boss difficulty and opens that boss's detail popup when clicked. SetData
 * picks one of three display states. An unfinished boss record shows the notification icon and the
 * remaining-health bar. Otherwise an unlocked first battle shows the notification icon and a full
 * bar. Otherwise the ticket cost is shown instead of the bar. Whether the enter button works is
 * decided separately, by CanBossEnter. When the boss popup closes, the ticketQTY label is
 * refreshed from the player's current ticket count.
 */
using UnityEngine;

public class SubspaceBossCell : MonoBehaviour
{
    public SubspaceDifficulty difficulty;

    public UIButton enterBtn;

    public GameObject notificationIcon;

    public UILabel levelLabel;

    public UISprite hpBar;

    public AssetIconModule ticketIcon;

    public UILabel ticketQtyLabel;

    public GameObject lockIcon;

    public UILabel ticketQTY;

    /// <summary>
    /// Sets up the ticket icon.
    /// </summary>
    public void Start()
    {
        this.ticketIcon.SetAsset(RewardType.Item, SubspaceManager.CurrentSubspaceSetting().bossTicketId);
    }

    /// <summary>
    /// Sets the data.
    /// </summary>
    /// <param name="difficulty">Difficulty.</param>
    public void SetData(SubspaceDifficulty difficulty)
    {
        this.difficulty = difficulty;
        var bossData = SubspaceManager.GetBossData(difficulty);
        this.levelLabel.text = Localization.Format("SubspaceBossLevel", bossData.currentLv);
        // Only the first battle in the difficulty's list decides the unlocked state in the else
        // branch below.
        var battleObj = SubspaceManager.GetBossBattleList(difficulty).First();

        this.ticketQtyLabel.text = ("x" + SubspaceManager.GetBossStage(difficulty).ticketCostQty.ToString());
        if (SubspaceManager.Instance.UserSubspaceBossRecords.ContainsKey(difficulty) && SubspaceManager.Instance.UserSubspaceBossRecords[difficulty].isFinish == false)
        {
            this.notificationIcon.SetActive(true);
            // The cast to float makes this a real division. For example, 300 remaining out of a
            // FullHP of 1200 gives a fill of 0.25.
            this.hpBar.fillAmount = (float)SubspaceManager.Instance.UserSubspaceBossRecords[difficulty].bossRemainHp / (int)bossData.FullHP;
            this.hpBar.gameObject.SetActive(true);
            this.ticketQtyLabel.gameObject.SetActive(false);
        }
        else
        {
            // A battle missing from DataEventBattleList counts as locked, the same as IsLocked
            // being true.
            if (MainGameController.RunningGame.playerInfo.DataEventBattleList.ContainsKey(battleObj.BattleId) && MainGameController.RunningGame.playerInfo.DataEventBattleList[battleObj.BattleId].IsLocked == false)
            {
                this.notificationIcon.SetActive(true);
                this.hpBar.fillAmount = 1;
                this.hpBar.gameObject.SetActive(true);
                this.ticketQtyLabel.gameObject.SetActive(false);
            }
            else
            {
                this.notificationIcon.SetActive(false);
                this.hpBar.fillAmount = 1;
                this.hpBar.gameObject.SetActive(false);
                this.ticketQtyLabel.gameObject.SetActive(true);
            }
        }

        // Button state and lock icon follow CanBossEnter alone, whichever display state was chosen
        // above.
        if (SubspaceManager.CanBossEnter(difficulty))
        {
            this.enterBtn.isEnabled = true;
            this.lockIcon.SetActive(false);
        }
        else
        {
            this.enterBtn.isEnabled = false;
            this.lockIcon.SetActive(true);
        }
    }

    /// <summary>
    /// Raises the click boss button event.
    /// </summary>
    public void OnClickBossBtn()
    {
        var popup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/SubspaceEvent/SubspaceBossPopup") as GameObject, false).GetComponent<SubspaceBossPopup>();
        popup.SetData(difficulty);
        // Tickets can be bought from inside the boss popup, so the count is read again when it
        // closes.
        popup.onCloseDelegate = delegate
        {
            this.ticketQTY.text = SubspaceManager.UserBossTicketQty().ToString();
        };
    }

    /// <summary>
    /// Raises the click lock button event.
    /// </summary>
    public void OnClickLockBtn()
    {
        // The message key is built from the enum name, so Hard gives "SubspaceHardBossIsLock". It
        // shows in red for 2 seconds.
        PopupAlert.ShowAlertMessage(Localization.Get("Subspace" + difficulty.ToString() + "BossIsLock"), 2.0f, "ff0000", 10002, false);
    }
}
