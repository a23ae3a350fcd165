/*
 * Builds the level-reward page of the welfare panel as a scrolling list of level missions. Init
 * sets up a pool of scroll cells, and UpdateQuestCellFunction fills each cell and hands it
 * ClaimLevelRewardCallback. PageIn loads the list through SetupRewardData, which refreshes every
 * mission in the shared ServerSettingManager dictionary and sorts it. After a claim, the server
 * reply updates the player's two mission status fields and the list is rebuilt. Static HadNew and
 * CheckAvail read the same dictionary to drive the red dot and whether the page is shown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SimpleJSON;
using UnityEngine;

public class Welfare_LevelReward : WelfareSub
{
    public UIScrollModule scrollModule;
    
    public override string Title
    {
        get { return Localization.Get("welfare_levelreward"); }
    }

    public override string FileBanner
    {
        get { return "Welfare_TopBG_1.png"; }
    }

    public override string FileCatalog
    {
        get { return "Welfare_1.png"; }
    }

    protected override IEnumerator Init()
    {
        yield return StartCoroutine(base.Init());
        
        // Anchors of the scroll panel are recomputed every frame, so the list follows the layout
        // while the page is on screen.
        scrollModule.scrollViewPanel.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
        yield return StartCoroutine(scrollModule.initPool(4,
            UpdateQuestCellFunction, 1, 2));
    }

    public override IEnumerator PageIn()
    {
        // The key is written the first time the page is opened.
        if (!PlayerPrefs.HasKey("Welfare1"))
        {
            PlayerPrefs.SetString("Welfare1", "1");
            PlayerPrefs.Save();
        }

        yield return StartCoroutine(base.PageIn());
        
        scrollModule.gameObject.SetActive(true);
        page.contentGrid.gameObject.SetActive(true);
        
        if (background != null)
        {
            background.LoadTex("/menu/Welfare/Background/BG_Bonus_01.jpg");
        }

        // One frame passes before the list is built.
        yield return null;
        SetupRewardData();
    }
    public override IEnumerator PageOut()
    {
        scrollModule.ClearGrid();
        scrollModule.gameObject.SetActive(false);
        if (background != null)
        {
            background.Unload();
        }
        return base.PageOut();
    }

    /// <summary>
    /// Pool callback: each visible cell gets its mission data, and the cell's claim callback is
    /// rebound to this page every time the cell is reused.
    /// </summary>
    private void UpdateQuestCellFunction(GameObject go, object data)
    {
        LevelRewardElement quest = go.GetComponent<LevelRewardElement>();
        if (quest != null)
        {
            quest.SetupQuestCell((LevelMissionData)data);
            quest.ClaimLevelRewardCallback = ClaimLevelRewardCallback;
        }
    }

    /// <summary>
    /// Runs after a claim request returns. The two optional reply fields are parsed as unsigned
    /// integers into the player's mission status; uint.Parse throws if a field is not numeric. The
    /// list and notification are rebuilt afterwards so the claimed row shows its new state.
    /// </summary>
    private void ClaimLevelRewardCallback(JSONNode responseNode)
    {
        Utility.hideHalfLoadingIndicator();

        PlayerData playerData = MainGameController.RunningGame.playerInfo;

        if (responseNode["reward_data_1"] != null)
        {
            playerData.allLevelMissionStatus1 = uint.Parse(responseNode["reward_data_1"].Value);
        }

        if (responseNode["reward_data_2"] != null)
        {
            playerData.allLevelMissionStatus2 = uint.Parse(responseNode["reward_data_2"].Value);
        }

        SetupRewardData();
        UpdateNotification();

        PopupAlert.ShowAlertMessage(Localization.Get("popup_collect_success"), 1.5f, "FFFFFFFF", 10002, false);
    }

    /// <summary>
    /// Each mission in the shared dictionary is refreshed through UpdateByLevelReward before it is
    /// listed, and the list is sorted with SortQuestData.
    /// </summary>
    private void SetupRewardData()
    {
        List<object> rewardList = new List<object>();
        foreach (KeyValuePair<int, LevelMissionData> levelData in ServerSettingManager.Instance.dict_AllLevelMissionData)
        {
            LevelMissionData newLevelReward = levelData.Value;
            newLevelReward.UpdateByLevelReward();
            rewardList.Add(newLevelReward);
        }

        rewardList.Sort(SortQuestData);
        
        scrollModule.SetDataList(rewardList, false, -300);
    }

    /// <summary>
    /// Orders by Status through the enum's CompareTo, then by TotalCount ascending; two missions
    /// with equal status and TotalCount 5 and 10 put the 5 first.
    /// </summary>
    private int SortQuestData(object a, object b)
    {
        LevelMissionData quest1 = (LevelMissionData)a;
        LevelMissionData quest2 = (LevelMissionData)b;

        if (quest1.Status != quest2.Status)
        {
            return quest1.Status.CompareTo(quest2.Status);
        }
        
        return quest1.TotalCount.CompareTo(quest2.TotalCount);
    }

    /// <summary>
    /// Returns true as soon as one mission is Completed, after Active missions are refreshed in
    /// case they have just become Completed. A null dictionary skips the loop and falls through to
    /// NewEvent.
    /// </summary>
    public static bool HadNew()
    {
        if (ServerSettingManager.Instance.dict_AllLevelMissionData != null)
        {
            List<LevelMissionData> list = ServerSettingManager.Instance.dict_AllLevelMissionData.Values.ToList();
            foreach (LevelMissionData levelMissionData in list)
            {
                if (levelMissionData.Status == LevelMissionData.MissionStatus.Active)
                {
                    levelMissionData.UpdateByLevelReward();
                }
                if (levelMissionData.Status == LevelMissionData.MissionStatus.Completed)
                {
                    return true;
                }
            }
        }

        return NewEvent();
    }

    public override bool HadNewNotification()
    {
        return Welfare_LevelReward.HadNew();
    }

    public static bool NewEvent()
    {
        return false;
    }

    public override bool IsNewEvent()
    {
        return NewEvent();
    }
    
    /// <summary>
    /// The page counts as available while at least one mission is not yet Collected; an empty
    /// dictionary leaves it unavailable.
    /// </summary>
    protected internal override IEnumerator CheckAvail()
    {
        yield return StartCoroutine(base.CheckAvail());
        
        isAvail = false;
        List<LevelMissionData> list = ServerSettingManager.Instance.dict_AllLevelMissionData.Values.ToList();
        foreach (LevelMissionData levelMissionData in list)
        {
            if (levelMissionData.Status != LevelMissionData.MissionStatus.Collected)
            {
                isAvail = true;
                break;
            }
        }
    }
}
