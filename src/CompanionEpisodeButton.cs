using UnityEngine;

/// <summary>
/// One episode button of the companion detail page: holds the episode animation it plays, and a
/// tap hands the button to the BossDetailPage above it (OnClickEpisodeButton).
/// </summary>
public class CompanionEpisodeButton : MonoBehaviour
{
    public CompanionAnimationSetting episodeSetting;

    void OnClick()
    {
        BossDetailPage page = NGUITools.FindInParents<BossDetailPage>(gameObject);
        if (page != null)
            page.OnClickEpisodeButton(this);
    }
}
