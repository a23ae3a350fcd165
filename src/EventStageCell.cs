/*
 * Shows one event stage in the clock-tower list. ImportStage fills the banner and name, and starts
 * a per-second countdown to the end of the stage's time slot. It also works out daily chances,
 * challenge and unlock remainders, and the lock and key display from the player's event stage and
 * battle records. Tapping the cell opens either the stage's clock-tower page or a stage selection
 * layer. Tapping the lock asks to spend keys, and an unlock request to the server follows. The
 * countdown subscriptions live in disposables, which are cleared on reimport and on destroy.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UniRx;
using UnityEngine;
using TagParser;


public class EventStageCell : MonoBehaviour
{
    /// <summary>
    /// Tint for the banner once the stage's time slot has finished.
    /// </summary>
    static readonly Color grey =  new Color32(70, 70, 70, 255);
    public ClockTowerChapter clockTower;
    public UISprite board;
    public UI2DSprite BannerSprite;
    public UITexture BannerImage;
    public UILabel StageTimeLeftLabel;
    public UILabel StageNameLabel;
    public UILabel UnlockRemainLabel;
    public UILabel stageMessage;
    public UILabel limitedEventTime;
    public UISprite m_LockSprite;
    public UISprite m_KeySprite;
    public UILabel m_KeyLabel;

    public UIDragScrollView dragOnBoard;
    public UIDragScrollView dragOnLock;
    public UISprite newBadge;

    private StageObject _stageObj;
    public StageObject StageObj { get { return _stageObj; } }

    CompositeDisposable disposables = new CompositeDisposable();
    public int completeCount;
    ClockTowerChapterType _stageType;
    /// <summary>
    /// Setting the type switches the label set: daily stages hide the timers, unlock counter and
    /// lock, while episode stages show the timers and unlock counter.
    /// </summary>
    public ClockTowerChapterType StageType
    {
        get { return _stageType; }
        set
        {
            _stageType = value;
            if (_stageType == ClockTowerChapterType.DailyStage)
            {
                StageTimeLeftLabel.gameObject.SetActive(false);
                limitedEventTime.gameObject.SetActive(false);
                UnlockRemainLabel.gameObject.SetActive(false);
                m_LockSprite.gameObject.SetActive(false);
            }
            else if (_stageType == ClockTowerChapterType.EpisodeStage)
            {
                StageTimeLeftLabel.gameObject.SetActive(true);
                limitedEventTime.gameObject.SetActive(true);
                UnlockRemainLabel.gameObject.SetActive(true);
                m_LockSprite.gameObject.SetActive(false);
            }
        }
    }

    DataEventStage _dEStage;
    public UILabel challengeLabel;
    /// <summary>
    /// When the cell is shown again, recomputes the daily-chance label from the latest record. This
    /// only happens when the stage limits daily entries and the player has a record for it.
    /// </summary>
    public void OnEnable()
    {
        if (_stageObj != null)
        {
            var stageEnter = StageObj.DailyEntering;
            var playerInfo = MainGameController.RunningGame.playerInfo;
            DataEventStage dEStage;
            if (stageEnter > 0 && playerInfo.DataEventStageList.TryGetValue(_stageObj.StageId, out dEStage))
            {
                var count = dEStage.DailyCompleteCount;
                var remainCount = stageEnter - count;
                StageTimeLeftLabel.text = Localization.Get("dailyChance") + " " + remainCount + "/" + stageEnter;
                StageTimeLeftLabel.gameObject.SetActive(true);
            }
        }
    }

    public void OnDestroy()
    {
        // Stops the per-second countdown so it no longer writes into labels after the cell is
        // gone.
        disposables.Clear();
    }

    public void ImportStage(StageObject stageObj)
    {
        // Clears subscriptions from any earlier stage first, so a reused cell does not keep an old
        // countdown writing into limitedEventTime.
        disposables.Clear();
        _stageObj = stageObj;
        _dEStage = null;

        // Banners come from the chapter's preloaded texture dictionary. A missing path leaves the
        // banner empty.
        if (clockTower.bannerDict.ContainsKey(stageObj.BannerFilePath))
        {
            BannerImage.mainTexture = clockTower.bannerDict[stageObj.BannerFilePath];
            BannerImage.MakePixelPerfect();
        }
        else
        {
            BannerImage.mainTexture = null;
        }

        StageNameLabel.text = stageObj.Name;
        var finished = false;
        var cd = false;

        StageTimeLeftLabel.gameObject.SetActive(false);
        if (_stageObj.timeslot != null)
        {
            var playerInfo = MainGameController.RunningGame.playerInfo;
            var timeslot = _stageObj.timeslot;
            // finished and cd come from inTime with offsets 0 and 86400 (one day in seconds). cd
            // turns off the board collider below, so the cell can't be tapped, and finished greys
            // the banner.
            finished = !timeslot.inTime(0);
            cd = !timeslot.inTime(86400);
            PlayerData.Timeslot.Period tScopeCurrent = timeslot.GetNext();

            if (tScopeCurrent != null)
            {
                StageTimeLeftLabel.gameObject.SetActive(true);
                // Fires at once and then every second. Each tick shows the seconds left until the
                // end of the next period in server time, or "ended" once that reaches zero.
                Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(1))
                    .Subscribe(s =>
                    {
                        long stopTimeLeft = Convert.ToInt64(tScopeCurrent.to.Subtract(GameTime.Instance.ServerTime).TotalSeconds);
                        if (stopTimeLeft > 0)
                        {
                            this.limitedEventTime.text = Localization.Get("endTime") + ": " + Converter.ColorString(Utility.GetLansaviaTimerFormat(stopTimeLeft), EColor.LIGHT_GREEN);
                        }
                        else
                        {
                            this.limitedEventTime.text = Localization.Get("ended");
                        }
                    })
                    .AddTo(disposables);
            }
            // Daily chances are the entry limit minus today's completions, for example 3 entries
            // with 1 done shows 2/3. With no record the full limit is shown.
            var stageEnter = _stageObj.DailyEntering;
            if (stageEnter > 0)
            {
                if (playerInfo.DataEventStageList.TryGetValue(_stageObj.StageId, out _dEStage))
                {
                    var count = _dEStage.DailyCompleteCount;
                    var remainCount = stageEnter - count;
                    StageTimeLeftLabel.text = Localization.Get("dailyChance") + " " + remainCount + "/" + stageEnter;
                    StageTimeLeftLabel.gameObject.SetActive(true);
                    limitedEventTime.gameObject.SetActive(true);
                }
                else
                {
                    var count = 0;
                    var remainCount = stageEnter - count;
                    StageTimeLeftLabel.text = Localization.Get("dailyChance") + " " + remainCount + "/" + stageEnter;
                    StageTimeLeftLabel.gameObject.SetActive(true);
                    limitedEventTime.gameObject.SetActive(true);
                }
            }
        }
        board.GetComponent<BoxCollider>().enabled = !cd;
        BannerImage.color = finished ? grey : Color.white;
        newBadge.gameObject.SetActive(false);
        // _dEStage is read again here whatever the daily setting, because the lock and unlock
        // logic below needs it.
        if (MainGameController.RunningGame.playerInfo.DataEventStageList.ContainsKey(stageObj.StageId))
        {
            _dEStage = MainGameController.RunningGame.playerInfo.DataEventStageList[stageObj.StageId];
        }

        challengeLabel.gameObject.SetActive(stageObj.CompleteLimit > 0);
        // Collects only battles that have a non-null record. Their completion counts add up to
        // completeCount, and the challenge label shows CompleteLimit minus that sum.
        var eventBattles = new List<DataEventBattle>();
        foreach (var battleID in stageObj.battleId)
        {
            if (MainGameController.RunningGame.playerInfo.DataEventBattleList.ContainsKey(battleID) && MainGameController.RunningGame.playerInfo.DataEventBattleList[battleID] != null)
            {
                eventBattles.Add(MainGameController.RunningGame.playerInfo.DataEventBattleList[battleID]);
            }
        }

        completeCount = 0;
        if (stageObj.CompleteLimit > 0)
        {
            foreach (DataEventBattle b in eventBattles)
            {
                completeCount += b.CompleteCount;
            }
            challengeLabel.text = Localization.Get("challengeRemain")+":" + ((stageObj.CompleteLimit) - completeCount);
        }
        //remain unlock mission
        UnlockRemainLabel.gameObject.SetActive(stageObj.NeedUnlock);
        // For stages that need unlocking, the label shows UnlockAmount minus unlocks so far. The
        // lock shows unless a record says unlocked, and no record counts as locked.
        if (stageObj.NeedUnlock)
        {
            UnlockRemainLabel.text = Localization.Get("unlockRemain") + ": " + Converter.ColorString((stageObj.UnlockAmount - (_dEStage != null ? _dEStage.UnlockCount : 0)).ToString(), EColor.LIGHT_GREEN);
            m_LockSprite.gameObject.SetActive(_dEStage != null ? _dEStage.IsLocked : true);
            m_LockSprite.enabled = true;
            m_KeySprite.gameObject.SetActive(true);
            m_KeyLabel.gameObject.SetActive(true);
            // The key sprite name comes from the ClockTowerKeyType value one above the stage's
            // KeyType.
            m_KeySprite.spriteName = "key" + (ClockTowerKeyType)((int)stageObj.KeyType + 1);
            m_KeyLabel.text = "x " + stageObj.KeyAmount.ToString();
        }
        else if ((_dEStage != null && _dEStage.IsLocked && stageObj.CompleteLimit > 0 && completeCount >= stageObj.CompleteLimit) ||
            (_dEStage != null && _dEStage.IsLocked && stageObj.UnlockAmount > 0 && _dEStage.UnlockCount >= stageObj.UnlockAmount))
        {
            m_LockSprite.gameObject.SetActive(true);
            m_LockSprite.enabled = false;
            m_KeySprite.gameObject.SetActive(false);
            m_KeyLabel.gameObject.SetActive(false);
        }
        else
            m_LockSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stages that have event shop content open the clock-tower stage page. All other stages open a
    /// stage selection layer. Either one is pushed as a new navigation layer under the main
    /// controller container.
    /// </summary>
    public void OnSelected()
    {
        if (MainSceneController.Instance != null)
        {
            var parent = MainSceneController.Instance._controllerContainer.transform;

            if (ServerSettingManager.Instance.dict_EventShopContentSetting.ContainsKey(_stageObj.StageId))
            {
                var search_clockTowerStagePage = Instantiate(Resources.Load("Prefabs/Pages UI/StageSelection/ClockTowerStagePagePanel")) as GameObject;
                var clockTowerStagePage = search_clockTowerStagePage.GetComponent<ClockTowerStagePage>();
                clockTowerStagePage.SetStage(_stageObj);
                MainGameController.RunningGame.pageManager.PushNewNavPageLayer(clockTowerStagePage, parent);
            }
            else
            {
                var search_stageSelectionLayer = Instantiate(Resources.Load("Prefabs/Pages UI/StageSelection/StageSelectionLayer")) as GameObject;
                var stageSelectionLayer = search_stageSelectionLayer.GetComponent<StageSelectionLayer>();
                stageSelectionLayer.StageObj = _stageObj;
                stageSelectionLayer.Visible(true);
                MainGameController.RunningGame.pageManager.PushNewNavPageLayer(stageSelectionLayer, parent);

            }
        }
        else
            Utility.Log("MainSceneController not found.");
    }
    
    /// <summary>
    /// Checks the unlock limit first, then the challenge limit. Only if neither is reached does it
    /// offer to spend KeyAmount of item KeyID.
    /// </summary>
    public void OnLockScreenClicked()
    {
        if (_stageObj.NeedUnlock && (_dEStage != null && _dEStage.UnlockCount >= _stageObj.UnlockAmount))
        {
            // unlock limit reached 
            PopupAlert.ShowAlertMessage(Localization.Get("unlockRemain") + Localization.Get("limitReached"), 2.0f, "FFFFFFFF",10002);
        }
        else if (_stageObj.CompleteLimit > 0 && completeCount >= _stageObj.CompleteLimit)
        {
            //complete limit reached
            PopupAlert.ShowAlertMessage(Localization.Get("challengeRemain") + Localization.Get("limitReached"), 2.0f, "FFFFFFFF",10002);
        }
        else
        {
            RewardData unLockCost = new RewardData();
            unLockCost.RewardType = RewardType.Item;
            unLockCost.AssetId = _stageObj.KeyID;
            unLockCost.Value = _stageObj.KeyAmount;

            Utility.ShowConfirmUnlockDialog(Localization.Get("unlockMsg"), Localization.Get("unlock"), unLockCost, OnConfirmUnlockClicked);
        }
    }

    private void OnConfirmUnlockClicked()
    {
        Hashtable args = new Hashtable();
        args.Add("stage_id", _stageObj.StageId);

        // The server reply is handled by OnUnlockStageCallback.
        APIRequest.APICall(APIPath.UnlockStage, NetworkHandler.HTTP_METHOD_POST, args, OnUnlockStageCallback);
    }

    private void OnUnlockStageCallback(SimpleJSON.JSONNode response)
    {
        // Local records are not reloaded here. The remainder counts this unlock by adding one to
        // the stored count: UnlockAmount 3 with 1 stored unlock shows 1/3.
        UnlockRemainLabel.text = Localization.Get("unlockRemain") + ": " + Converter.ColorString((_stageObj.UnlockAmount - (_dEStage != null ? _dEStage.UnlockCount + 1 : 1)) + "/" + _stageObj.UnlockAmount, EColor.LIGHT_GREEN);
        m_LockSprite.gameObject.SetActive(false);

        //Play show animation
        SoundManger.PlaySound(SoundManger.SoundEffectType.func_guild_buildingLevelUp);
        StartCoroutine(AnimationManager.PlayLevelUpAnimation(gameObject.transform, 0.1f, Vector3.zero));
    }
}
