using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameEngine_Pet;
using UnityEngine;

/// <summary>
/// The team area of a team page: shows one team of a list at a time in CurrentTeamInfoContainer,
/// lets the player reorder its pets by dragging one card onto another (a TeamSwapIconController
/// under it reports the pair) and, when couldSwap is set, step to the previous or next team.
/// Teams whose order changed are listed in swapedTeamList (indexes into the list) until
/// ClearSwaped, so the page can send them to the server. onTeamChanged gets the shown team's
/// totals after each change.
/// </summary>
public class TeamSelectionController : MonoBehaviour
{
    public delegate void TeamChangedDelegate(TeamCombatPower combat);

    public TeamChangedDelegate onTeamChanged;

    [SerializeField]
    private TeamInfoContainer teamInfoContainer;

    public TeamSwapIconController swapIconController;

    public UILabel teamNameLabel;

    public bool couldSwap = true;

    public bool onScreen;

    /// <summary>Stops reordering and team stepping until the page appears again.</summary>
    public bool tempDisableSwap;

    /// <summary>True while a team is being (re)loaded into the container.</summary>
    public bool isMove;

    public bool isSwapTween;

    public List<int> swapedTeamList = new List<int>();

    public PlayerBattleTeam currentTeamData;

    private List<PlayerBattleTeam> teamList = new List<PlayerBattleTeam>();

    private int currentTeamID;

    private bool canDrag = true;

    private TeamArrangementPage.TeamPageMode pageMode;

    public TeamInfoContainer CurrentTeamInfoContainer
    {
        get
        {
            if (teamInfoContainer == null)
            {
                teamInfoContainer = GetComponentInChildren<TeamInfoContainer>(true);
            }
            return teamInfoContainer;
        }
    }

    public int CurrentTeamID
    {
        get { return currentTeamID; }
    }

    public bool IsSwaped
    {
        get { return swapedTeamList.Count > 0; }
    }

    public int TeamCount
    {
        get { return teamList.Count; }
    }

    void Awake()
    {
        if (swapIconController == null)
        {
            swapIconController = GetComponentInChildren<TeamSwapIconController>(true);
        }
        if (swapIconController != null)
        {
            swapIconController.onSwap = OnIconSwap;
        }
    }

    /// <summary>
    /// Shows teams[index] (a missing entry becomes an empty team in the list) in mode, then runs
    /// onDone.
    /// </summary>
    public IEnumerator importTeamData(List<PlayerBattleTeam> teams, int index, TeamArrangementPage.TeamPageMode mode, Action onDone = null)
    {
        teamList = teams ?? new List<PlayerBattleTeam>();
        pageMode = mode;
        if (index < 0) index = 0;
        while (teamList.Count <= index)
        {
            teamList.Add(new PlayerBattleTeam());
        }
        currentTeamID = index;
        currentTeamData = teamList[index] ?? (teamList[index] = new PlayerBattleTeam());
        if (teamNameLabel != null)
        {
            teamNameLabel.text = Localization.Get("team") + " " + (index + 1);
        }
        isMove = true;
        TeamInfoContainer container = CurrentTeamInfoContainer;
        if (container != null)
        {
            container.onCombatChanged = OnCombatChanged;
            yield return StartCoroutine(container.importTeamInfo(index, currentTeamData, mode));
            if (swapIconController != null)
            {
                swapIconController.Register(container.PetIconList.Where(icon => icon != null).Select(icon => icon.GetComponent<TeamDragDropItem>()).Where(drag => drag != null));
            }
        }
        isMove = false;
        setCanDrap(canDrag);
        if (onDone != null) onDone();
    }

    /// <summary>Shows the shown team again after its lists were changed in place.</summary>
    public void Refresh()
    {
        if (currentTeamData != null && gameObject.activeInHierarchy)
        {
            StartCoroutine(importTeamData(teamList, currentTeamID, pageMode));
        }
    }

    public void NextTeam()
    {
        StepTeam(1);
    }

    public void PreviousTeam()
    {
        StepTeam(-1);
    }

    void StepTeam(int step)
    {
        if (!couldSwap || tempDisableSwap || isMove || teamList.Count < 2)
        {
            return;
        }
        int next = (currentTeamID + step + teamList.Count) % teamList.Count;
        StartCoroutine(importTeamData(teamList, next, pageMode));
    }

    /// <summary>Turns dragging of the pet cards on or off (never on for an exploring team).</summary>
    public void setCanDrap(bool can)
    {
        canDrag = can;
        TeamInfoContainer container = CurrentTeamInfoContainer;
        if (container == null)
        {
            return;
        }
        foreach (TeamPetIconController icon in container.PetIconList)
        {
            if (icon == null) continue;
            TeamDragDropItem drag = icon.GetComponent<TeamDragDropItem>();
            if (drag != null)
            {
                drag.interactable = can && !container.isExploring && icon.PetData != null;
            }
        }
    }

    /// <summary>Two dragged cards trade places in the team, and the team is marked changed.</summary>
    void OnIconSwap(TeamDragDropItem from, TeamDragDropItem to)
    {
        if (tempDisableSwap || isMove || currentTeamData == null || CurrentTeamInfoContainer.isExploring)
        {
            return;
        }
        List<TeamPetIconController> icons = CurrentTeamInfoContainer.PetIconList;
        int a = icons.IndexOf(from.GetComponent<TeamPetIconController>());
        int b = icons.IndexOf(to.GetComponent<TeamPetIconController>());
        List<PetSerializedData_v2> pets = currentTeamData.PetList;
        if (a < 0 || b < 0 || a == b || a >= pets.Count || b >= pets.Count)
        {
            return;
        }
        isSwapTween = true;
        PetSerializedData_v2 tmp = pets[a];
        pets[a] = pets[b];
        pets[b] = tmp;
        MarkChanged();
        Refresh();
        isSwapTween = false;
    }

    /// <summary>Records that the shown team was changed.</summary>
    public void MarkChanged()
    {
        if (!swapedTeamList.Contains(currentTeamID))
        {
            swapedTeamList.Add(currentTeamID);
        }
    }

    public void ClearSwaped()
    {
        swapedTeamList.Clear();
    }

    void OnCombatChanged(TeamCombatPower combat)
    {
        if (onTeamChanged != null) onTeamChanged(combat);
    }

    public void didAppear()
    {
        onScreen = true;
        tempDisableSwap = false;
        if (CurrentTeamInfoContainer != null)
        {
            CurrentTeamInfoContainer.UpdateCombatPower();
        }
    }

    public void willDisappear()
    {
        onScreen = false;
    }
}
