/*
 * Shows the guild boss raid summary: boss name and HP, the player's contribution score and grade
 * icons, a ranking of contributing members, and how many members are in the battle room.
 * ImportBattleObject builds all of this from one server node, making a GuildCoopBattleObject from
 * the first coop battle entry and registering each contribution entry with PlayerDataManager. One
 * second later it asks the coop boss socket for the room's player count and updates the join
 * label. The start button passes the stored battle object to the battle manager before opening
 * team arrangement.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class GuildBossNavPage : PageControllerBase
{
    public UILabel BattleNameLabel;
    public UILabel BattleCountLabel;
    public UILabel HPPercentageLabel;
    public UILabel ScoreLabel;
    public UILabel rankingLabel;
    public UILabel ResetLabel;
    public UILabel OpeningHourLabel;
    public UILabel JoinLabel;

    public UISprite BossHPGuage;
    public UISprite ScoreGuage;

    public UISprite AIcon;
    public UISprite BIcon;
    public UISprite CIcon;
    public UISprite DIcon;
    public UISprite SIcon;
    public UISprite SSICon;

    public UI2DSprite BannerSpirte;

    public UIButton PrepareBattleBtn;

    public UIGrid RankingGrid;

    [SerializeField] private GameObject _rankingCellPrefab;
    [SerializeField] private GameObject _rewardPopupPrefab;

    /// <summary>
    /// Built from the first coop battle entry in ImportBattleObject; OnStartBattle and
    /// AskHowManyInRoom read it, so both need that import to have run.
    /// </summary>
    protected GuildCoopBattleObject _battleObject;
    protected JSONNode _battleData;

    /// <summary>
    /// The local player's entry, set only when their contribution is above zero; null otherwise.
    /// </summary>
    protected TeamateData _myData;
    protected List<TeamateData> _membersData = new List<TeamateData>();

    /// <summary>
    /// Counts every contribution entry, including members with zero contribution who are left out
    /// of the ranking.
    /// </summary>
    private int menberCount;

    public override void pageSignature()
    {
        signature = PageSignature.GuildBossNavPage;
    }

    string getGuildBossOpeningHourString()
    {
        string time = "";
        // An empty or "0" start hour shows the localized closed text instead of an hour range.
        if (ServerSettingManager.Instance.guild_boss_start_hour == "" || ServerSettingManager.Instance.guild_boss_start_hour == "0")
        {
            time = Localization.Get("close");
        }
        else
        {
            time = ServerSettingManager.Instance.guild_boss_start_hour + " - " + ServerSettingManager.Instance.guild_boss_end_hour;
        }

        return time;
    }

    // Use this for initialization
    protected void Start()
    {
        base.Start();
        title = Localization.Get("bossRaid_title");
    }

    // Update is called once per frame
    protected void Update()
    {
        base.Update();
    }

    public void ImportBattleObject(JSONNode battleNode)
    {
        _battleObject = new GuildCoopBattleObject(battleNode["coop_battle_list"][0]);
        ResetLabel.text = Localization.Get("dailyOpeningHour");
        OpeningHourLabel.text = getGuildBossOpeningHourString();
        BattleNameLabel.text = _battleObject.BattleName;

        // Casting both values to float avoids integer division: 2,500 of 10,000 HP gives 0.25.
        BossHPGuage.fillAmount = (float)((float)_battleObject.BossCurrentHP / (float)_battleObject.TotalHP);

        // A dead boss disables the battle button and replaces the HP numbers with the killed text.
        if (_battleObject.BossCurrentHP <= 0)
        {
            PrepareBattleBtn.isEnabled = false;
            HPPercentageLabel.text = Localization.Get("killed");
        }
        else
        {
            HPPercentageLabel.text = _battleObject.BossCurrentHP.ToString("#,##0") + "/" + _battleObject.TotalHP.ToString("#,##0");
        }

        // The banner is loaded only when the battle entry has a banner path.
        if (battleNode["coop_battle_list"][0]["banner"] != null)
        {
            string path = battleNode["coop_battle_list"][0]["banner"].Value;
            BannerSpirte.sprite2D = AssetsManager.CreateSpriteFromDocumentPath(path, true);
        }

        Utility.Log("battleNode: " + battleNode.ToString());
        if(battleNode["guild_contribution_list"] != null)
        {
            foreach (JSONNode node in battleNode["guild_contribution_list"].AsArray)
            {
                menberCount++;
                TeamateData teamateData = PlayerDataManager.Manager.AddPlayer(node);
                // Only members with positive contribution enter the ranking, and only they can
                // become _myData.
                if (teamateData.GuildContribution > 0)
                {
                    if (teamateData.UserID == MainGameController.RunningGame.playerInfo.UserID) _myData = teamateData;
                    _membersData.Add(teamateData);
                }
            }
        }

        if(_myData != null)
        {
            ScoreLabel.text =_myData.GuildContribution.ToString("#,##0");
            // The gauge fills as a ratio of 2600, so 1,300 contribution fills half and values
            // above 2600 go past 1.
            ScoreGuage.fillAmount = _myData.GuildContribution/ 2600f;

            GuildCoopBattleObject.RatingGrade currentGrade;
            // The grade comes from CoopContribution, while the score label shows
            // GuildContribution.
            currentGrade = GuildCoopBattleObject.RatingGradeFromContribution(_myData.CoopContribution);

            var finalColor = new Color(0.5f, 0.5f, 0.5f);

            // Greys every grade icon above the one reached. This relies on RatingGrade being
            // ordered from D up to SS.
            if (currentGrade < GuildCoopBattleObject.RatingGrade.SS) SSICon.color = finalColor;
            if (currentGrade < GuildCoopBattleObject.RatingGrade.S) SIcon.color = finalColor;
            if (currentGrade < GuildCoopBattleObject.RatingGrade.A) AIcon.color = finalColor;
            if (currentGrade < GuildCoopBattleObject.RatingGrade.B) BIcon.color = finalColor;
            if (currentGrade < GuildCoopBattleObject.RatingGrade.C) CIcon.color = finalColor;
            if (currentGrade < GuildCoopBattleObject.RatingGrade.D) DIcon.color = finalColor;
        }
        else
        {
            ScoreLabel.text = "0";
            ScoreGuage.fillAmount = 0;
            var finalColor = new Color(0.5f, 0.5f, 0.5f);
            // Without own data, every grade icon is greyed and the score shows zero.
            DIcon.color = CIcon.color = BIcon.color = AIcon.color = SIcon.color = SSICon.color = finalColor;
        }



        int index = 0;
        // Rank is list position plus one, and the list keeps response order because nothing here
        // sorts it. IndexOf gives -1 when _myData is null or absent, which becomes 0 and selects
        // the non-ranking text below.
        int myRaning = _membersData.IndexOf(_myData) + 1;
        foreach (var data in _membersData)
        {
            GameObject rankingCell = Instantiate(_rankingCellPrefab) as GameObject;
            FriendSelectionBase cellObject = rankingCell.GetComponent<FriendSelectionBase>();
            // Positions 1 to 3 get the flag and medal sprites; from 4 onward the number is shown
            // and the medal hidden.
            if (index + 1 > 3)
            {
                cellObject.PVPRaningLabel.text = (index + 1).ToString("N0");
                cellObject.PVPRankingIcon.gameObject.SetActive(false);
                cellObject.PositionBGSprite.spriteName = "Flag2";
            }
            else
            {
                cellObject.PositionBGSprite.spriteName = "Flag";
                cellObject.PVPRankingIcon.gameObject.SetActive(true);
                switch(index + 1)
                {
                    case 1:
                        cellObject.PVPRankingIcon.spriteName = "UI_LeaderBoard_1st";
                        break;
                    case 2:
                        cellObject.PVPRankingIcon.spriteName = "UI_LeaderBoard_2nd";
                        break;
                    case 3:
                        cellObject.PVPRankingIcon.spriteName = "UI_LeaderBoard_3rd";
                        break;
                }
            }
            
            cellObject.SelectionType = FriendSelectionBase.PlayerSelectionType.GuildBossMemberRanking;
            cellObject.importTeamateData(data);

            // Cells whose member has no leader pet are destroyed, but index still advances, so
            // later cells keep their list position as their rank.
            if (cellObject.teamateData.LeaderPetData == null)
                Destroy(cellObject.gameObject);
            else
            {
                // Reparenting to the grid and zeroing the local position lets the Reposition call
                // below lay the cells out.
                cellObject.transform.parent = RankingGrid.transform;
                cellObject.transform.localScale = RankingGrid.transform.localScale;
                cellObject.transform.localPosition = Vector3.zero;
            }
            index++;
        }

        //ranking
        rankingLabel.text = myRaning == 0 ?
            Localization.Get("guildBossRaidNonRanking"):
            Localization.Get("guildBossRaidRanking").Replace("@num", "[90FF50FF]" + myRaning + "[-]");

        int battle = 3;
        BattleCountLabel.text = battle + "/" + 3;
        PrepareBattleBtn.isEnabled = battle > 0;
        PrepareBattleBtn.SetState(battle > 0? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, false);
        // Force to reposition if toggle by switch gameObject
        RankingGrid.enabled = true;
        RankingGrid.Reposition();

        // Starts at zero joined; AskHowManyInRoom replaces the count once the socket answers.
        JoinLabel.text = (0).ToString() + "/" + menberCount;
        // Invoke looks the method up by its name string, so renaming AskHowManyInRoom would stop
        // this call without any compile error.
        Invoke("AskHowManyInRoom", 1f);
    }
    
    public void OnStartBattle()
    {
        if (Utility.IsGuildBossBattleOpen())
        {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_battle);
            // The battle is prepared with the stored object first; team arrangement is then opened
            // in BattleWithoutTeamate mode.
            GameEngine_Battle.BattleManager.PrepareBattle(_battleObject);
            TeamArrangementPage.PushPage(TeamArrangementPage.TeamPageMode.BattleWithoutTeamate);
        }
        else
        {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked); 
            Utility.ShowAlertMessageBox(Localization.Get("notice"),
                           Localization.Get("battleClosed"), "");
        }
    }

    public void OnRewadBtnClicked()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        GameObject rewardPopup = Instantiate(_rewardPopupPrefab) as GameObject;
        // The popup is parented beside this page rather than under it, with local scale one and
        // position zero in that parent; Reorder(200) sets its depth.
        rewardPopup.transform.parent = this.gameObject.transform.parent;
        rewardPopup.transform.localScale = Vector3.one;
        rewardPopup.transform.localPosition = Vector3.zero;
        rewardPopup.GetComponent<PopupPageContainer>().Reorder(200);
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    public void AskHowManyInRoom()
    {
        CoopBossSocket.AskHowManyInRoom(_battleObject.Meta.BattleLogId, (node) =>
        {
            // A missing reply or a missing player_count key shows 0 joined.
            int pC = 0;
            if (node != null)
            {
                if (node["player_count"] != null)
                    pC = node["player_count"].AsInt;
            }
            JoinLabel.text = pC.ToString() + "/" + menberCount;
        });
    }
}
