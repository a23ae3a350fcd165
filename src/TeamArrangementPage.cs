/*
 * PushPage builds the page from its prefab and calls setupMode, which sets the title and confirm
 * label and wires the TeamSelectionController callbacks before the page is pushed. loading then
 * chooses the team list for the mode and imports it into the controller. Edits change the
 * PlayerBattleTeam objects the controller shows, and MarkChanged records the edit in the
 * controller. On confirm, UpdateTeam reads the controller's swapedTeamList as indices into
 * player.battleTeams, posts those teams, waits for every answer and clears the list, then starts a
 * battle or goes back. The static instance points at the live page and is cleared only when that
 * same page is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameEngine_Pet;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The team editor (prefab Prefabs/Pages/TeamArrangementPage). What it edits and what its
/// confirm button does depend on the mode:
/// TeamEditor, PVP_deff: the player's battle teams, saved (team/update_team) on confirm;
/// BattleWithTeamate, BattleWithoutTeamate, PVP_attack: the same teams, and confirm saves the shown
/// team as the selected one and starts the prepared battle;
/// PVP_Tower: the PvP tower pet pool, which confirm hands to PVPTowerManager;
/// DeathMatch: the death-match teams (DeathMatchManager); Explore: the explore slot (team 8).
/// Tapping a pet card takes that pet out of the team; the title bar's right button fills the team
/// with the strongest free pets and god.
/// </summary>
public class TeamArrangementPage : PageControllerBase
{
    /// <summary>
    /// Chooses the team source in TeamsForMode and the path btnConfirmClicked takes.
    /// </summary>
    public enum TeamPageMode
    {
        TeamEditor,
        BattleWithTeamate,
        BattleWithoutTeamate,
        PVP_attack,
        PVP_deff,
        PVP_Tower,
        DeathMatch,
        Explore
    }

    /// <summary>
    /// When this returns true, btnConfirmClicked stops before any save, pool update or battle; it
    /// receives the controller's CurrentTeamID.
    /// </summary>
    public delegate bool ShouldOverrideConfirmActionDelegate(int selectedTeamId);

    /// <summary>
    /// Set in Awake and cleared in OnDestroy only by the same page, so destroying an older page
    /// does not clear a newer one.
    /// </summary>
    public static TeamArrangementPage instance;

    public const int TeamPetSize = 4;

    public const int TeamGodSize = 1;

    /// <summary>
    /// Zero-based index into player.battleTeams; UpdateTeam sends it as team_id 8, since it adds
    /// one.
    /// </summary>
    public const int ExploreTeamIndex = 7;

    [SerializeField]
    private TeamSelectionController teamController;

    public ShouldOverrideConfirmActionDelegate ShouldOverrideConfirmAction;

    public TeamPageMode mode = TeamPageMode.TeamEditor;

    public bool isTutorial;

    /// <summary>
    /// Ignores further confirm taps while a battle save is running; UpdateTeam resets it before
    /// running its callback.
    /// </summary>
    public bool isGoingBattle;

    public UIButton confirmBtn;

    public UILabel confirmBtnLabel;

    public UILabel lb_property1;

    public UILabel lb_property2;

    public UILabel lb_property3;

    public UILabel lb_property4;

    public UILabel lb_property5;

    public UILabel lb_hp;

    public UILabel lb_rhp;

    public UILabel lb_memberCount;

    /// <summary>
    /// The last combat values from the controller; null input is replaced with
    /// TeamCombatPower.Zero.
    /// </summary>
    private TeamCombatPower currentCombat = TeamCombatPower.Zero;

    public TeamSelectionController TeamController
    {
        get
        {
            // The lookup includes inactive children, so a prefab that leaves the field empty still
            // finds the controller.
            if (teamController == null)
            {
                teamController = GetComponentInChildren<TeamSelectionController>(true);
            }
            return teamController;
        }
    }

    public override void pageSignature()
    {
        signature = PageSignature.TeamArrangementPage;
    }

    public static TeamArrangementPage PushPage(TeamPageMode mode, bool isTutorial = false)
    {
        GameObject go = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Pages/TeamArrangementPage") as GameObject);
        go.name = "TeamArrangementPage";
        TeamArrangementPage page = go.GetComponent<TeamArrangementPage>();
        // Any override hook is reset here; callers set it on the returned page.
        page.ShouldOverrideConfirmAction = null;
        page.setupMode(mode, isTutorial);
        // setupMode runs before the push, so mode and title are already set when the page is
        // pushed.
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page, null, true);
        return page;
    }

    public override void Awake()
    {
        base.Awake();
        instance = this;
        // Requests the title bar's right button, which TitleBarBeforeIn binds to AutoSetTeam.
        startupTitleUIMode = NavBar.TtileBarUIMode.RightBtn;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void setupMode(TeamPageMode mode, bool isTutorial = false)
    {
        this.mode = mode;
        this.isTutorial = isTutorial;
        switch (mode)
        {
            case TeamPageMode.BattleWithTeamate:
            case TeamPageMode.BattleWithoutTeamate:
            case TeamPageMode.PVP_attack:
                title = Localization.Get("selectTeam");
                break;
            case TeamPageMode.PVP_Tower:
                title = Localization.Get("PVPTower_memberSelection");
                break;
            default:
                title = Localization.Get("editTeam");
                break;
        }
        if (confirmBtnLabel != null)
        {
            confirmBtnLabel.text = IsBattleMode ? Localization.Get("battle") : Localization.Get("confirm");
        }
        TeamSelectionController controller = TeamController;
        if (controller != null)
        {
            // Swapping between teams is allowed only in modes that edit the player's own battle
            // teams; tower, death match and explore modes get false.
            controller.couldSwap = mode == TeamPageMode.TeamEditor || IsBattleMode || mode == TeamPageMode.PVP_deff;
            controller.onTeamChanged = onChangeTeam;
            if (controller.CurrentTeamInfoContainer != null)
            {
                // Hooked only if the container exists at setup time; otherwise pet taps are not
                // routed to this page.
                controller.CurrentTeamInfoContainer.onPetIconClicked = OnPetIconClicked;
            }
        }
    }

    bool IsBattleMode
    {
        get { return mode == TeamPageMode.BattleWithTeamate || mode == TeamPageMode.BattleWithoutTeamate || mode == TeamPageMode.PVP_attack; }
    }

    int PetLimit
    {
        // Tower mode allows at least TeamPetSize pets, or more when the server's minimum pool is
        // larger: a minimum of 6 gives a limit of 6, and a minimum of 2 gives 4.
        get { return mode == TeamPageMode.PVP_Tower ? Mathf.Max(TeamPetSize, ServerSettingManager.Instance.pvpTowerPetPoolMinCount) : TeamPetSize; }
    }

    /// <summary>The teams this mode edits, and which one to show first.</summary>
    List<PlayerBattleTeam> TeamsForMode(out int index)
    {
        PlayerData player = MainGameController.RunningGame.playerInfo;
        index = 0;
        switch (mode)
        {
            case TeamPageMode.DeathMatch:
                // Death match edits the manager's own team list in place and shows it from index
                // 0.
                return DeathMatchManager.instance.ownPlayer.teams;
            case TeamPageMode.PVP_Tower:
                // Tower mode edits a new team built from the pool's pets and the tower team's
                // gods, so changes reach PVPTowerManager only when confirm calls SetPetPool.
                PlayerBattleTeam pool = new PlayerBattleTeam();
                pool.PetList.AddRange(PVPTowerManager.instance.playerPetPool.Values);
                pool.GodList.AddRange(PVPTowerManager.instance.playerTeam.GodList);
                return new List<PlayerBattleTeam> { pool };
            case TeamPageMode.Explore:
                index = ExploreTeamIndex;
                break;
            default:
                // A negative SelectedTeamIndex falls back to the first team.
                index = Mathf.Max(0, player.SelectedTeamIndex);
                break;
        }
        // Missing teams are appended empty so the index is always valid: with 3 teams and the
        // explore index 7, five empty teams are added.
        while (player.battleTeams.Count <= index)
        {
            player.battleTeams.Add(new PlayerBattleTeam());
        }
        return player.battleTeams;
    }

    protected override IEnumerator loading()
    {
        NavBar.Instance.setupTitleBarMode(NavBar.TtileBarUIMode.RightBtn, null, Localization.Get("autoSetTeam"));
        int index;
        List<PlayerBattleTeam> teams = TeamsForMode(out index);
        // The change list is emptied before import, so a team only counts as changed through edits
        // made after loading.
        TeamController.ClearSwaped();
        yield return StartCoroutine(TeamController.importTeamData(teams, index, mode));
        // Runs after the import because it reads the controller's currentTeamData.
        UpdateMemberCount();
    }

    public override void TitleBarBeforeIn()
    {
        base.TitleBarBeforeIn();
        NavTitleBar bar = NavBar.Instance.navTitleBar;
        NavBar.Instance.setupTitleBarMode(NavBar.TtileBarUIMode.RightBtn, null, Localization.Get("autoSetTeam"));
        // Old listeners are removed first because the NavBar's button may still hold another
        // handler, and entering this page again would otherwise add AutoSetTeam twice.
        bar.rightBtn.onClick.RemoveAllListeners();
        bar.rightBtn.onClick.AddListener(AutoSetTeam);
    }

    public override void didAppear()
    {
        base.didAppear();
        TeamController.didAppear();
        TeamController.setCanDrap(true);
        // In the tutorial the finger points at the confirm button.
        if (isTutorial && confirmBtn != null && pageManager != null)
        {
            pageManager.TutorialControl.ShowFingerOnTarget(confirmBtn.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly);
        }
    }

    /// <summary>Back from the pet list, the team shows the pet picked there.</summary>
    public override void WillBeBack()
    {
        base.WillBeBack();
        TeamController.Refresh();
    }

    public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
    {
        TeamController.willDisappear();
        TeamController.tempDisableSwap = true;
        base.willDisappear(isPageIn, nextPage);
    }

    protected void onChangeTeam(TeamCombatPower combat)
    {
        currentCombat = combat ?? TeamCombatPower.Zero;
        SetLabel(lb_property1, currentCombat.Property1);
        SetLabel(lb_property2, currentCombat.Property2);
        SetLabel(lb_property3, currentCombat.Property3);
        SetLabel(lb_property4, currentCombat.Property4);
        SetLabel(lb_property5, currentCombat.Property5);
        SetLabel(lb_hp, currentCombat.HP);
        SetLabel(lb_rhp, currentCombat.RHP);
        UpdateMemberCount();
    }

    static void SetLabel(UILabel label, float value)
    {
        // Values are floored: 1234.9 shows 1234, and -0.5 shows -1.
        if (label != null) label.text = Mathf.FloorToInt(value).ToString();
    }

    void UpdateMemberCount()
    {
        PlayerBattleTeam team = TeamController.currentTeamData;
        if (lb_memberCount == null || team == null) return;
        // Shows pets in the team over the limit, for example 3/4, or 3/6 in tower mode when the
        // server minimum is 6.
        lb_memberCount.text = string.Format("{0}/{1}", team.PetList.Count, PetLimit);
    }

    /// <summary>
    /// Takes the tapped pet out of the shown team; an empty card opens the pet list to pick a pet
    /// that is not in the team yet.
    /// </summary>
    void OnPetIconClicked(PetSerializedData_v2 pet)
    {
        PlayerBattleTeam team = TeamController.currentTeamData;
        // Nothing changes while the shown team is exploring.
        if (team == null || TeamController.CurrentTeamInfoContainer.isExploring)
        {
            return;
        }
        if (pet == null)
        {
            // An empty card opens the pet list only when the team still has room.
            if (team.PetList.Count < PetLimit)
            {
                PickPet(team);
            }
            return;
        }
        // Remove returns false when the pet is not in the list, so then no sound plays and nothing
        // is marked changed.
        if (team.PetList.Remove(pet))
        {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
            TeamController.MarkChanged();
            TeamController.Refresh();
        }
    }

    void PickPet(PlayerBattleTeam team)
    {
        CharacterBackpackPage list = MainSceneController.Instance.GetSummonList(true).GetComponent<CharacterBackpackPage>();
        // Every pet already in the team is passed by serial id as an AssignedPet filter for the
        // list.
        list.setupTeamSelectionMode(team, team.PetList.Select(p => new CharacterFilterAction(CharacterFilterAction.FilterMode.AssignedPet, p.SerialId)).ToArray());
        list.onConfirmSelection = delegate (List<CharacterBaseInfo_v2> picked)
        {
            // Only the first picked pet is used, and a pet already in the team is ignored;
            // WillBeBack refreshes the view on return.
            PetSerializedData_v2 pet = picked != null && picked.Count > 0 ? picked[0] as PetSerializedData_v2 : null;
            if (pet != null && !team.PetList.Contains(pet))
            {
                team.PetList.Add(pet);
                TeamController.MarkChanged();
            }
        };
        pageManager.PushNewNavPageLayer(list, transform, true);
    }

    public void AutoSetTeam()
    {
        PlayerBattleTeam team = TeamController.currentTeamData;
        if (team == null || TeamController.CurrentTeamInfoContainer.isExploring)
        {
            return;
        }
        // Replacing a non-empty team asks for confirmation first; an empty team is filled at once.
        if (team.PetList.Count > 0)
        {
            Utility.ShowConfirmDialog(Localization.Get("autoSetTeam"), Localization.Get("autoSetTeamPopup"), FillTeam, null, true, false);
        }
        else
        {
            FillTeam();
        }
    }

    /// <summary>
    /// The strongest pets (by ability) that may join, up to the mode's size, and the strongest
    /// god unless god editing is still blocked. In tower mode a pet or god needs action points.
    /// </summary>
    void FillTeam()
    {
        PlayerData player = MainGameController.RunningGame.playerInfo;
        PlayerBattleTeam team = TeamController.currentTeamData;
        // Candidates skip null pets, pets whose starData ID is -1 and exploring pets, and in tower
        // mode each also needs PetCanJoinTeam; they are ordered by ability, highest first, and cut
        // to PetLimit.
        List<PetSerializedData_v2> pets = player.PetList.Values
            .Where(p => p != null && p.starData.ID != -1 && !p.IsExplorePet)
            .Where(p => mode != TeamPageMode.PVP_Tower || PVPTowerManager.instance.PetCanJoinTeam(p.SerialId))
            .OrderByDescending(p => p.ability)
            .Take(PetLimit)
            .ToList();
        // The team is replaced rather than merged: every pet and god already in it is removed.
        team.PetList.Clear();
        team.PetList.AddRange(pets);
        team.GodList.Clear();
        // While TeamGodEdit is in dict_blockSysGuide, the god slot stays empty.
        if (!MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.TeamGodEdit))
        {
            team.GodList.AddRange(player.GodPetList.Values
                .Where(g => g != null && g.starData.Id != -1)
                .Where(g => mode != TeamPageMode.PVP_Tower || PVPTowerManager.instance.GodCanJoinTeam(g.pet_id))
                .OrderByDescending(g => g.ability)
                .Take(TeamGodSize));
        }
        TeamController.MarkChanged();
        TeamController.Refresh();
        // The alert comes after the team has been emptied, so with no eligible pets the team ends
        // up empty.
        if (pets.Count == 0)
        {
            PopupAlert.ShowAlertMessage(Localization.Get("popup_at_least_one_pet"), 2f, "eb3b1e", 10002, false);
        }
    }

    public void btnConfirmClicked()
    {
        if (isGoingBattle)
        {
            return;
        }
        if (ShouldOverrideConfirmAction != null && ShouldOverrideConfirmAction(TeamController.CurrentTeamID))
        {
            return;
        }
        PlayerBattleTeam team = TeamController.currentTeamData;
        switch (mode)
        {
            case TeamPageMode.PVP_Tower:
                // The tower needs at least the server's minimum pool size; with fewer pets an
                // alert shows and the page stays open.
                if (team.PetList.Count < ServerSettingManager.Instance.pvpTowerPetPoolMinCount)
                {
                    PopupAlert.ShowAlertMessage(Localization.Format("popup_pvp_tower_pet_pool_not_enough", ServerSettingManager.Instance.pvpTowerPetPoolMinCount.ToString()));
                    return;
                }
                PVPTowerManager.instance.SetPetPool(team);
                pageManager.OnBackButtonTapped();
                return;
            case TeamPageMode.DeathMatch:
            // These modes send no update_team request on confirm; the page simply closes.
            case TeamPageMode.Explore:
                pageManager.OnBackButtonTapped();
                return;
        }
        if (IsBattleMode)
        {
            if (team.PetList.Count == 0)
            {
                PopupAlert.ShowAlertMessage(Localization.Get("popup_at_least_one_pet"), 2f, "eb3b1e", 10002, false);
                return;
            }
            // Set before the coroutine starts so further taps are ignored; the selected index is
            // stored locally before the save is sent.
            isGoingBattle = true;
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_battle);
            MainGameController.RunningGame.playerInfo.SelectedTeamIndex = TeamController.CurrentTeamID;
            StartCoroutine(UpdateTeam(delegate
            {
                MainGameController.StartBattle();
            }));
            return;
        }
        StartCoroutine(UpdateTeam(delegate
        {
            pageManager.OnBackButtonTapped();
        }));
    }

    /// <summary>
    /// Sends each changed team (team/update_team: "team_id" counted from 1, "pet_team" serial
    /// ids in order, "pet_god_team" god ids), waits for all answers, then runs after.
    /// </summary>
    IEnumerator UpdateTeam(Action after)
    {
        PlayerData player = MainGameController.RunningGame.playerInfo;
        // Copied because ClearSwaped empties the controller's list once the loop is done.
        List<int> changed = new List<int>(TeamController.swapedTeamList);
        int waiting = 0;
        if (changed.Count > 0)
        {
            // The loading indicator is shown only when there is something to send, and is hidden
            // under the same test.
            Utility.showLoadingIndicator(false, 0f);
        }
        foreach (int teamLocalID in changed)
        {
            // Indices beyond the player's team list are skipped.
            if (teamLocalID >= player.battleTeams.Count) continue;
            PlayerBattleTeam team = player.battleTeams[teamLocalID];
            Hashtable param = new Hashtable();
            // The server counts teams from 1, so index 0 is sent as team_id 1 and the explore
            // index 7 as 8.
            param.Add("team_id", teamLocalID + 1);
            param.Add("pet_team", team.PetList.Where(p => p != null).Select(p => p.SerialId).ToList());
            param.Add("pet_god_team", team.GodList.Where(g => g != null).Select(g => g.pet_id).ToList());
            // Counted up before sending and down in both the success and the error callback, so
            // the wait below ends once every request has answered either way.
            waiting++;
            APIRequest request = new APIRequest(APIPath.UpdateTeam, NetworkHandler.HTTP_METHOD_POST, param);
            APIRequester.Instance.SendAPIRequestWithResponse(request, delegate (JSONNode response)
            {
                waiting--;
            }, delegate (WWW www, APIError error)
            {
                Utility.Trace("Update team fail");
                waiting--;
            });
        }
        while (waiting > 0)
        {
            yield return null;
        }
        if (changed.Count > 0)
        {
            Utility.hideHalfLoadingIndicator();
        }
        // Failed teams are cleared from the change list as well, so a later confirm does not send
        // them again.
        TeamController.ClearSwaped();
        // Reset before after runs, so a battle started from the callback begins with the guard
        // already off.
        isGoingBattle = false;
        if (after != null) after();
    }

    public override bool canCloseThisPage()
    {
        return true;
    }
}
