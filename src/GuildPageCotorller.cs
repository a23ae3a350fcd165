using System.Collections;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The guild main page: holds the player's guild and the altar/building data that its sub pages
/// share. Without a guild it shows the join page (search, apply, or create a guild); with one it
/// loads the guild's detail and lists its members, and its buttons open the altar, the buildings,
/// the boss raid and the guild chat room.
/// </summary>
public class GuildPageCotorller : PageControllerBase
{
    public static GuildPageCotorller instance;

    public GuildData guildData;
    public JSONNode donateNode;

    /// <summary>Shown while the player has no guild.</summary>
    public JoinGuildPage joinGuildPage;
    /// <summary>Shown while the player has a guild.</summary>
    public GameObject guildGroup;
    public UILabel guildNameLabel;
    public UILabel bulletinLabel;
    public UILabel memberCountLabel;
    public UIGrid memberGrid;
    public GameObject memberCellPrefab;
    /// <summary>The name of a guild to create.</summary>
    public UIInput createNameInput;

    public override void Awake()
    {
        instance = this;
        base.Awake();
    }

    public override void pageSignature()
    {
    }

    /// <summary>Shows the join page without a guild, else the guild loaded from the server.</summary>
    protected override IEnumerator loading()
    {
        PlayerData player = MainGameController.RunningGame.playerInfo;
        bool hasGuild = !string.IsNullOrEmpty(player.GuildId);
        joinGuildPage.gameObject.SetActive(!hasGuild);
        guildGroup.SetActive(hasGuild);
        if (hasGuild)
        {
            yield return StartCoroutine(LoadGuild());
        }
    }

    /// <summary>
    /// Asks for the player's guild; its members become the guild's, the player's own record gives
    /// the player's position, and the member list is drawn.
    /// </summary>
    public IEnumerator LoadGuild()
    {
        bool wait = true;
        APIRequest.APICall(APIPath.GetGuildDetail, NetworkHandler.HTTP_METHOD_GET, null, response =>
        {
            wait = false;
            if (response["guild"] != null)
            {
                ShowGuild(GuildDataManager.Manager.ImportGuildData(response["guild"]));
            }
        }, () => wait = false);
        while (wait)
        {
            yield return null;
        }
    }

    void ShowGuild(GuildData guild)
    {
        PlayerData player = MainGameController.RunningGame.playerInfo;
        guildData = player.guildData = MainGameController.RunningGame.playerGuildData = guild;
        TeamateData me = guild.GetGuildMember(player.UserID);
        if (me != null)
        {
            player.DataGuildMember = me.DataGuildMember;
        }
        guildNameLabel.text = guild.GuildName;
        bulletinLabel.text = guild.GuildBulletin;
        memberCountLabel.text = guild.MemberList.Count + "/" + guild.MemberLimit;
        Utility.DestroyChildren(memberGrid.transform);
        foreach (TeamateData member in guild.MemberList.Values)
        {
            FriendSelectionBase cell = Instantiate(memberCellPrefab).GetComponent<FriendSelectionBase>();
            cell.transform.parent = memberGrid.transform;
            cell.transform.localScale = Vector3.one;
            cell.importTeamateData(member);
        }
        memberGrid.Reposition();
    }

    /// <summary>Creates a guild of the typed name for CreateGuildPrice gems, then shows it.</summary>
    public void CreateGuild()
    {
        string name = createNameInput.value.Trim();
        int price = ServerSettingManager.Instance.CreateGuildPrice;
        if (name.Length == 0)
        {
            return;
        }
        if (!MainGameController.RunningGame.playerInfo.HasEnoughAsset(RewardType.Gem, "", price))
        {
            Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("popup_no_gem"), "");
            return;
        }
        Utility.ShowConfirmPurchaseDialog(Localization.Get("createGuild"), name, RewardType.Gem, price, "", () =>
        {
            Hashtable param = new Hashtable();
            param.Add("guild_name", name);
            APIRequest.APICall(APIPath.CreateGuild, NetworkHandler.HTTP_METHOD_POST, param, response => StartCoroutine(loading()));
        });
    }

    public void OnClick_Altar()
    {
        PushPage<GuildAltar>("GuildAltar");
    }

    public void OnClick_Building()
    {
        PushPage<GuildBuildingNavPage>("GuildBuildingNavPage");
    }

    public void OnClick_BossRaid()
    {
        PushPage<GuildBossStagePage>("GuildBossStagePage");
    }

    public void OnClick_ChatRoom()
    {
        PushPage<GuildChatRoomPage>("GuildChatRoomPage");
    }

    /// <summary>A page of Prefabs/Pages pushed over this one.</summary>
    public static T PushPage<T>(string prefabName) where T : PageControllerBase
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/Pages/" + prefabName) as GameObject);
        go.name = prefabName;
        T page = go.GetComponent<T>();
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page);
        return page;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }
}
