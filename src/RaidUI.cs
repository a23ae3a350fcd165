using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The guild raid part of the battle screen: the member count, the row of active raid buff
/// icons and the raid boost panel.
/// </summary>
public class RaidUI : MonoBehaviour
{
    /// <summary>The row of raid buff icons and its detail popup.</summary>
    public class BuffList : MonoBehaviour
    {
        public UIWidget widget;
        public GameObject detail;
        public UILabel detailLabel;

        public void ShowBoostDetail(Dictionary<string, RaidBuff> buffs)
        {
            if (detail == null)
                return;
            var lines = new List<string>();
            foreach (var pair in buffs)
            {
                if (pair.Value.InTime)
                    lines.Add(pair.Key + " " + string.Format("{0:00}:{1:00}", (int)pair.Value.Remain.TotalMinutes, pair.Value.Remain.Seconds));
            }
            if (detailLabel != null)
                detailLabel.text = string.Join("\n", lines.ToArray());
            detail.SetActive(true);
        }
    }

    /// <summary>The raid boost panel; co runs while its draw animation plays.</summary>
    public class BoostPanel : MonoBehaviour
    {
        public Coroutine co;
    }

    public UILabel memberCount;
    public BuffList uiBuffs;
    public BoostPanel uiBoost;
    public BattleMode_GuildBoss mode;

    /// <summary>The buff detail popup is open or the boost panel's draw is playing over the board.</summary>
    public bool isShow
    {
        get
        {
            return (uiBuffs != null && uiBuffs.detail != null && uiBuffs.detail.activeSelf) || (uiBoost != null && uiBoost.co != null);
        }
    }

    private BattleMode_GuildBoss Mode
    {
        get
        {
            if (mode == null)
                mode = FindObjectOfType<BattleMode_GuildBoss>();
            return mode;
        }
    }

    /// <summary>A raid skill was triggered in the room (socket answer): add its buff and redraw.</summary>
    public void AddRaidBuff(JSONNode response)
    {
        if (response == null || Mode == null)
            return;
        Mode.AddRaidBuff(CoopBossSocket.RaidBoost.FromJson(response));
        RefreshBuffs();
    }

    /// <summary>Refreshes every buff icon in the row; expired ones hide themselves.</summary>
    public void RefreshBuffs()
    {
        if (uiBuffs == null)
            return;
        foreach (RaidUIIcon icon in uiBuffs.GetComponentsInChildren<RaidUIIcon>(true))
        {
            icon.ui = this;
            icon.Refresh();
        }
    }
}
