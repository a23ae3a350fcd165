using UnityEngine;

/// <summary>
/// The big-success popup of a finished expedition quest: shows the quest and lets the player take
/// its reward (ExploreMainPage.ClamReward); the page that opened it is told to refresh.
/// </summary>
public class ExploreBattlePopup : PopupPageContainer
{
    public UILabel titleLabel;
    public UILabel messageLabel;

    private ExploreQuestData _questData;
    private GameObject _page;

    public void SetData(ExploreQuestData questData, GameObject page)
    {
        _questData = questData;
        _page = page;
        if (titleLabel != null && questData != null && questData.questSetting != null)
            titleLabel.text = questData.questSetting.title;
        if (messageLabel != null)
            messageLabel.text = Localization.Get("explore_big_success");
    }

    public void OnClick_Claim()
    {
        if (_questData == null)
            return;
        ExploreMainPage.ClamReward(_questData, () =>
        {
            if (_page != null)
                _page.SendMessage("SetupQuestData", SendMessageOptions.DontRequireReceiver);
            OnClose();
        });
    }
}
