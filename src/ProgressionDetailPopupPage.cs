using SimpleJSON;
using UnityEngine;

/// <summary>
/// The VIP details popup: what each progression level allows (daily AP and gold purchases),
/// starting at the player's level from the progression record; left and right page the levels.
/// </summary>
public class ProgressionDetailPopupPage : PopupPageContainer
{
    public UILabel levelLabel;
    public UILabel apPurchaseLabel;
    public UILabel goldPurchaseLabel;

    private int shownLevel = 1;

    public void SetData(JSONNode record)
    {
        int level = record["progression_level"].AsInt;
        ShowLevel(level > 0 ? level : MainGameController.RunningGame.playerInfo.progressionLevel);
    }

    void ShowLevel(int level)
    {
        shownLevel = level;
        ProgressionSetting setting;
        ServerSettingManager.Instance.dict_ProgressionSetting.TryGetValue(level, out setting);
        levelLabel.text = "VIP" + Mathf.Max(0, level - 1);
        apPurchaseLabel.text = setting != null ? setting.APPurchaseLimit.ToString() : "-";
        goldPurchaseLabel.text = setting != null ? setting.goldPurchaseLimit.ToString() : "-";
    }

    public void OnClick_Left()
    {
        if (ServerSettingManager.Instance.dict_ProgressionSetting.ContainsKey(shownLevel - 1))
        {
            ShowLevel(shownLevel - 1);
        }
    }

    public void OnClick_Right()
    {
        if (ServerSettingManager.Instance.dict_ProgressionSetting.ContainsKey(shownLevel + 1))
        {
            ShowLevel(shownLevel + 1);
        }
    }
}
