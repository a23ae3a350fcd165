/*
 * Displays one guild in a guild list, with its name, description, member count out of the limit,
 * president and rank. It also sends a join request for that guild. The join button is disabled
 * while GuildDataManager has the guild in its pending list, and a successful request adds the
 * guild to that list.
 */
using System.Collections;
using UnityEngine;

public class GuildCell : MonoBehaviour
{
    public UILabel NameLabel;
    public UILabel BulletinLabel;
    public UILabel MemberCountLabel;
    public UILabel MemberLimiteLabel;
    public UILabel PresidentNameLabel;
    public UILabel RankLabel;

    public UIButton JoinGuildBtn;
    [SerializeField]
    protected UILabel _joinBtnLabel;
    [SerializeField]
    protected UILabel _presidentLabel;

    private GuildData _guildData;
    public GuildData GuildData { get { return _guildData; } }

    void Start()
    {
        _joinBtnLabel.text = Localization.Get("joinApply");
        _presidentLabel.text = Localization.Get("president");
    }


    void Update()
    {

    }

    /// <summary>
    /// A null argument is stored, but the labels and the button keep their previous values.
    /// </summary>
    public void ImportGuildData(GuildData guildData)
    {
        _guildData = guildData;

        if (guildData != null)
        {
            NameLabel.text = guildData.GuildName;
            BulletinLabel.text = guildData.GuildDesc;
            MemberCountLabel.text = guildData.MemberCount.ToString();
            MemberLimiteLabel.text = " / " + guildData.MemberLimit;
            PresidentNameLabel.text = guildData.PresidentName;
            RankLabel.text = guildData.GuildRank.ToString();

            // The pending list lives in the manager, so a cell rebuilt for a guild that was
            // already applied to still starts with its button disabled.
            JoinGuildBtn.isEnabled = !GuildDataManager.Manager.IsPending(_guildData.GuildId);
        }
    }

    public void OnJoinGuildBtnClicked()
    {
        // While the guide is running and the guild has not yet been introduced, clicks do nothing.
        if (Config.isGuideMode && !Config.GuildIntroduced) return;

        Utility.showLoadingIndicator(false, 0.5f);

        APIRequest req = new APIRequest(APIPath.JoinGuildRequest, NetworkHandler.HTTP_METHOD_POST,
            new Hashtable() { { "guild_id", _guildData.GuildId} });

        APIRequester.Instance.SendAPIRequestWithResponse(req,
            delegate (SimpleJSON.JSONNode responseJSONNode)
            {
                Utility.hideHalfLoadingIndicator();
                PopupAlert.ShowAlertMessage(Localization.Get("joinGuildSent"), 2, "ff0000");

                // Recording the guild as pending keeps the button disabled for this cell and for
                // any cell that imports the same guild later.
                GuildDataManager.Manager.AddPendingGuild(_guildData.GuildId);
                JoinGuildBtn.isEnabled = false;
                _joinBtnLabel.color = Color.grey;
            },
            delegate (WWW www, APIError apiError)
            {
                Utility.hideHalfLoadingIndicator();
            },
            null, 10);

    }
}
