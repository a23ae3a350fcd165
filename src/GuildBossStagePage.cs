using System.Collections;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The guild raid tower page, opened from the guild page: the raid's floors (one a wave of the
/// guild's boss battle, unlocked once the floor below is cleared), the player's raid missions, and
/// buttons to the raid lobby, the member and last-raid guild rankings, the raid skills, the
/// player's own raid skill and the personal rewards. GuildCastMission reloads the raid missions
/// after a buff change.
/// </summary>
public class GuildBossStagePage : PageControllerBase
{
    public static GuildBossStagePage instance;

    public UIGrid floorGrid;
    public GameObject floorCellPrefab;
    public GuildBossRankingPage rankingPage;
    public LastGuildRaidRankingPage lastRankingPage;
    public GameObject skillsPopupPrefab;
    public GameObject skillUpdatePopupPrefab;
    public GameObject rewardPopupPrefab;

    /// <summary>The guild's boss battle, as the raid lobby imports it.</summary>
    public JSONNode battleNode;
    public GuildCoopBattleObject battleObject;
    /// <summary>The player's raid missions, the answer of GetUserGuildMission.</summary>
    public JSONNode userMission;
    public int difficulty;

    public override void Awake()
    {
        instance = this;
        base.Awake();
    }

    public override void pageSignature()
    {
    }

    public override void Start()
    {
        base.Start();
        title = Localization.Get("bossRaid_title");
    }

    protected override IEnumerator loading()
    {
        StartCoroutine(GuildCastMission(false));
        bool wait = true;
        APIRequest.APICall(APIPath.GetGuildBossBattle, NetworkHandler.HTTP_METHOD_GET, null, response =>
        {
            wait = false;
            if (response["coop_battle_list"] != null && response["coop_battle_list"].Count > 0)
            {
                battleNode = response;
                battleObject = new GuildCoopBattleObject(response["coop_battle_list"][0]);
                SetupFloors();
            }
        }, () => wait = false);
        while (wait)
        {
            yield return null;
        }
    }

    /// <summary>A floor a wave, at the guild's difficulty; the first floor and those above a cleared one are open.</summary>
    void SetupFloors()
    {
        GuildData guild = MainGameController.RunningGame.playerGuildData;
        difficulty = guild != null ? guild.EligibleDifficulty : 0;
        Utility.DestroyChildren(floorGrid.transform);
        bool unlocked = true;
        for (int i = 0; i < battleObject.Waves.Count; i++)
        {
            GuildRaidFloorCell cell = Instantiate(floorCellPrefab).GetComponent<GuildRaidFloorCell>();
            cell.transform.parent = floorGrid.transform;
            cell.transform.localScale = Vector3.one;
            cell.SetUp(i, battleObject.Waves[i], unlocked, difficulty);
            unlocked = cell.isClear;
        }
        floorGrid.Reposition();
    }

    /// <summary>The raid lobby of the guild's boss battle.</summary>
    public void OnClick_Lobby()
    {
        if (battleNode != null)
        {
            GuildPageCotorller.PushPage<GuildBossNavPage>("GuildBossNavPage").ImportBattleObject(battleNode);
        }
    }

    /// <summary>The guild members ranked by their raid contribution.</summary>
    public void OnClick_Ranking()
    {
        APIRequest.APICall(APIPath.GetGuildMemberBossDamageRanking, NetworkHandler.HTTP_METHOD_GET, null, response =>
        {
            lastRankingPage.gameObject.SetActive(false);
            rankingPage.gameObject.SetActive(true);
            rankingPage.Setup(response);
        });
    }

    /// <summary>The guilds ranked by their last raid.</summary>
    public void OnClick_LastRanking()
    {
        APIRequest.APICall(APIPath.GetGuildBossRanking, NetworkHandler.HTTP_METHOD_GET, null, response =>
        {
            rankingPage.gameObject.SetActive(false);
            lastRankingPage.gameObject.SetActive(true);
            lastRankingPage.Setup(response);
        });
    }

    public void OnClick_RaidSkills()
    {
        CommonMethod.ShowPopUpPage(skillsPopupPrefab).GetComponent<GuildRaidSkillsPopup>().SetupPopup(difficulty);
    }

    /// <summary>The player's own raid skill, to reroll or activate.</summary>
    public void OnClick_MySkill()
    {
        APIRequest.APICall(APIPath.GetGuildRaidCurrentUserBuff, NetworkHandler.HTTP_METHOD_GET, null, response =>
        {
            if (response["user_buff_data"] == null || battleObject == null)
            {
                return;
            }
            GuildRaidSkillUpdatePopup popup = CommonMethod.ShowPopUpPage(skillUpdatePopupPrefab).GetComponent<GuildRaidSkillUpdatePopup>();
            popup.page = this;
            popup.onCloseUpdate = data => battleObject.boostData = data;
            popup.SetupPopup(new GuildRaidSkillData(response["user_buff_data"]), battleObject, difficulty);
        });
    }

    public void OnClick_Reward()
    {
        CommonMethod.ShowPopUpPage(rewardPopupPrefab).GetComponent<GuildRaidRewardPopUpPage>().SetRewardData();
    }

    /// <summary>Reloads the guild's raid missions; refresh forces a new request.</summary>
    public IEnumerator GuildCastMission(bool refresh)
    {
        if (userMission != null && !refresh)
        {
            yield break;
        }
        bool done = false;
        APIRequest.APICall(APIPath.GetUserGuildMission, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), response =>
        {
            userMission = response;
            done = true;
        }, () => done = true);
        while (!done)
        {
            yield return null;
        }
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }
}
