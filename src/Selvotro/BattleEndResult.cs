/*
 * Drives the post-battle result screen as a chain of PlayMakerFSM animations that Update steps
 * through once IsEnd is set. The stages run in this order: mission rows, their reward icons, the
 * experience bar, energy, rewards, a rank-up panel, a friend-invite panel, and finally the ending
 * button. Callers fill the screen beforehand through MissionStatus, InitialMissionReward,
 * RewardData, AccountLevelInfo and, if wanted, InviteNewFriend, because Update reads missionStatus
 * and the experience step reads accountLevel. Each stage waits for an Fsm bool named IsEnd, and
 * Start/End flag pairs keep a stage from resending its Play event. The experience bar plays one
 * level segment per pass of ExpProgressAni, tracked by expAniIndex.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using SysRandom = System.Random;

namespace Selvotro
{
    public class BattleEndResult : MonoBehaviour
    {
        /// <summary>
        /// One row animator per mission, matched by index to missionStatus. Update counts the rows
        /// whose IsEnd is true.
        /// </summary>
        public List<PlayMakerFSM> missionAni;
        public List<Text> missionText;
        public List<Text> missionRewardNum;
        public List<Image> missionRewardIcon;
        /// <summary>
        /// One "got" icon per mission, each carrying an Image and a PlayMakerFSM. Update indexes
        /// missionStatus with the same index, so missionStatus needs at least as many entries as
        /// this list.
        /// </summary>
        public List<GameObject> getIconAni;
        public PlayMakerFSM rewardAni;
        public PlayMakerFSM energyAni;
        public PlayMakerFSM expAni;
        public PlayMakerFSM rankUpInfoAni;
        public PlayMakerFSM inviteNewFriendAni;
        public Slider expProgress;
        public Text maxApUp;
        public Image maxApArrow;
        public Text oldAp;
        public Text currentApUp;
        public Image currentApArrow;
        public Text oldCurrentAp;
        public Text friendLimitUp;
        public Image friendLimitArrow;
        public Text oldfriendLimit;
        public Text rank;
        public Text expNumber;
        public Text oldLevel;
        public Text newLevel;
        public Image friendIcon;
        public Text friendName;
        public Text friendTitle;
        public Text friendCloseBtnTxt;
        public Text friendInviteBtnTxt;
        public GameObject rewardObject;
        public GameObject rewardGrid;
        public GameObject endingButton;
        public Sprite coinIcon;
        public Sprite gemIcon;
        public Sprite wheelIcon;

        /// <summary>
        /// Set through IsEnd by the caller. Until it is true, Update does nothing at all.
        /// </summary>
        private bool isEnd;
        /// <summary>
        /// Start/End pairs gate each stage of Update. A Start flag stops a stage from being started
        /// again on later frames, and an End flag lets the next stage begin.
        /// </summary>
        private bool missionAniEnd;
        private bool missionAniStart;
        private bool getAniStart;
        private bool getAniEnd;
        private bool expAniStart;
        private bool expAniEnd;
        private bool energyAniStart;
        private bool energyAniEnd;
        private bool rewardAniStart;
        private bool rewardAniEnd;
        
        /// <summary>
        /// Set by RankUpInfoSetting when the experience animation crossed more than one segment. It
        /// decides whether the rank-up panel is played or skipped.
        /// </summary>
        private bool rankUp;
        private bool rankUpAniStart;
        private bool rankUpAniEnd;
        /// <summary>
        /// Start/End pair for the invite panel, used the same way as the other stage flags.
        /// </summary>
        private bool inviteNewFreindAniStart;
        private bool inviteNewFreindAniEnd;
        /// <summary>
        /// Set by InviteNewFriend. It decides whether the invite panel is played or skipped.
        /// </summary>
        private bool newFriend;
        
        /// <summary>
        /// Running count of missions flagged done or alreadyDone. MissionStatus adds to it, and
        /// CheckMissionStatus zeroes it before recounting.
        /// </summary>
        private int totalMissionComplete;

        /// <summary>
        /// Index of the next levelInfos segment for ExpProgressAni to play. It starts at 0 and is
        /// incremented right after a segment starts, so the segment currently playing is
        /// expAniIndex - 1.
        /// </summary>
        private int expAniIndex;
        private AccountLevel accountLevel;
        private PlayerData playerData;
        private TeamateData teamateData;
        private List<MissionInfo> missionStatus;
        /// <summary>
        /// Write-only property that pushes the energy amount straight into the energy FSM's
        /// TargetNumber variable.
        /// </summary>
        public int RewardEnergy { set => energyAni.Fsm.GetFsmInt("TargetNumber").Value = value; }
        public bool IsEnd { get => isEnd; set => isEnd = value; }

        /// <summary>
        /// Fills accountLevel with fixed values: old level 70, new level 72, and three 4700-exp
        /// segments starting at 93994, 98694 and 103394. It then primes the progress bar, rank text
        /// and exp FSM the same way AccountLevelInfo does, without reading JSON.
        /// </summary>
        public void TestSetting()
        {
            accountLevel = new AccountLevel();
            accountLevel.oldLevel = new LevelStatus();
            accountLevel.newLevel = new LevelStatus();
            accountLevel.levelInfos = new List<LevelInfo>();
            accountLevel.rewardBonus = new RewardBonus();

            accountLevel.oldLevel.Level = 70;
            accountLevel.oldLevel.exp = 93994;
            accountLevel.newLevel.Level = 72;
            accountLevel.newLevel.exp = (int)104594;

            LevelInfo levels = new LevelInfo();
            levels.baseNumber = 93994;
            levels.nextNumber = 4700;
            accountLevel.levelInfos.Add(levels);

            levels = new LevelInfo();
            levels.baseNumber = 98694;
            levels.nextNumber = 4700;
            accountLevel.levelInfos.Add(levels);

            levels = new LevelInfo();
            levels.baseNumber = 103394;
            levels.nextNumber = 4700;
            accountLevel.levelInfos.Add(levels);

            float progress = (accountLevel.oldLevel.exp - accountLevel.levelInfos[0].baseNumber) /
                             accountLevel.levelInfos[0].nextNumber;

            expProgress.value = progress;
            rank.text = accountLevel.oldLevel.Level.ToString();
            expNumber.text = accountLevel.oldLevel.exp + "/" +
                             (accountLevel.levelInfos[0].nextNumber + accountLevel.levelInfos[0].baseNumber);

            expAni.Fsm.GetFsmInt("CurrentNumber").Value = accountLevel.oldLevel.exp;

            // With three segments this targets 93994 + 4700 = 98694, the end of the first segment.
            // ExpProgressAni plays the later segments.
            if (accountLevel.levelInfos.Count > 1)
                expAni.Fsm.GetFsmFloat("TargetNumber").Value = (float) (accountLevel.levelInfos[0].nextNumber +
                                                                        accountLevel.levelInfos[0].baseNumber);
            else
                expAni.Fsm.GetFsmFloat("TargetNumber").Value = accountLevel.newLevel.exp;


            expAni.Fsm.GetFsmFloat("LimitNumber").Value = (float) (accountLevel.levelInfos[0].nextNumber +
                                                                   accountLevel.levelInfos[0].baseNumber);
        }

        /// <summary>
        /// Localizes the fixed labels of the invite panel and the three mission rows. missionText
        /// must have at least three entries.
        /// </summary>
        private void Awake()
        {
            friendTitle.text = Localization.Get("facebookGameRequest");
            friendCloseBtnTxt.text = Localization.Get("close");
            friendInviteBtnTxt.text = Localization.Get("coop_invite_btn");

            missionText[0].text = Localization.Get("battle_mission1");
            missionText[1].text = Localization.Get("battle_mission2");
            missionText[2].text = Localization.Get("battle_mission3");
        }

        /// <summary>
        /// Stores the list that Update later steps through, then adds one to totalMissionComplete
        /// for each entry flagged done or alreadyDone.
        /// </summary>
        public void MissionStatus(List<MissionInfo> value)
        {
            missionStatus = value;

            foreach (MissionInfo missioninfo in missionStatus)
            {
                // Stops counting once the count reaches or passes the list length. For example,
                // with three missions and a count already at 3, nothing more is added.
                if ((totalMissionComplete >= missionStatus.Count)) return;
                if (missioninfo.done || missioninfo.alreadyDone)
                {
                    totalMissionComplete++;
                }
            }
        }

        /// <summary>
        /// Recounts from zero over the stored list by reusing MissionStatus.
        /// </summary>
        private void CheckMissionStatus()
        {
            totalMissionComplete = 0;

            MissionStatus(missionStatus);
        }

        /// <summary>
        /// Instantiates one rewardObject under rewardGrid for each entry, then sets its icon by
        /// reward type and its amount text from Value. Item icons are built from the item's
        /// ItemIconPath and pet-fragment icons from the pet id, each wrapped in a sprite with a
        /// centred pivot. Gold, gem and wheel-chip use the serialized sprites.
        /// </summary>
        public void RewardData(List<RewardData> rewardDatas)
        {
            foreach (RewardData rewardData in rewardDatas)
            {
                RewardUI obj = Instantiate(rewardObject, rewardGrid.transform).GetComponent<RewardUI>();
                if (rewardData.RewardType == RewardType.Item)
                {
                    // An item id missing from dict_AllItemBaseInfo leaves the instantiated
                    // object's icon as it came.
                    if (ServerSettingManager.Instance.dict_AllItemBaseInfo.ContainsKey(rewardData.AssetId))
                    {
                        Texture2D tex = AssetsManager.CreateTextureFromDocumentPath(ServerSettingManager.Instance.dict_AllItemBaseInfo[rewardData.AssetId].ItemIconPath, TextureWrapMode.Repeat, FilterMode.Bilinear, 4);
                        Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                        obj.icon.sprite = sprite;
                    }
                }
                else if (rewardData.RewardType == RewardType.Gold)
                {
                    obj.icon.sprite = coinIcon;
                }
                else if (rewardData.RewardType == RewardType.Gem)
                {
                    obj.icon.sprite = gemIcon;
                }
                else if (rewardData.RewardType == RewardType.PetFragment)
                {
                    Texture2D tex = AssetsManager.CreatePetIconSpriteWithPetId(ServerSettingManager.Instance.dict_AllPetBaseInfo[rewardData.AssetId].pet_id);
                    Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    obj.icon.sprite = sprite;
                }
                else if (rewardData.RewardType == RewardType.Wheel_Chip)
                {
                    obj.icon.sprite = wheelIcon;
                }

                // The amount is written for every entry, whatever its type.
                obj.number.text = rewardData.Value.ToString();
            }
        }

        /// <summary>
        /// Fills the mission rows by position: entry i sets missionRewardIcon[i] and
        /// missionRewardNum[i], so both lists need at least value.Count entries. Icons are chosen
        /// by reward type, as in RewardData.
        /// </summary>
        public void InitialMissionReward(List<MissionInfo> value)
        {
            for (int i = 0; i < value.Count; i++)
            {
                if (value[i].rewardData.RewardType == RewardType.Gem)
                {
                    missionRewardIcon[i].sprite = gemIcon;
                }
                else if (value[i].rewardData.RewardType == RewardType.Item)
                {
                    Texture2D tex = AssetsManager.CreateTextureFromDocumentPath(ServerSettingManager.Instance.dict_AllItemBaseInfo[value[i].rewardData.AssetId].ItemIconPath, TextureWrapMode.Repeat, FilterMode.Bilinear, 4);
                    Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    missionRewardIcon[i].sprite = sprite;
                }
                else if (value[i].rewardData.RewardType == RewardType.Gold)
                {
                    missionRewardIcon[i].sprite = coinIcon;
                }
                else if (value[i].rewardData.RewardType == RewardType.PetFragment)
                {
                    Texture2D tex = AssetsManager.CreatePetIconSpriteWithPetId(ServerSettingManager.Instance
                        .dict_AllPetBaseInfo[value[i].rewardData.AssetId].pet_id);
                    Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    missionRewardIcon[i].sprite = sprite;
                }
                else if (value[i].rewardData.RewardType == RewardType.Wheel_Chip)
                {
                    missionRewardIcon[i].sprite = wheelIcon;
                }

                // The count shown is the mission's num, not rewardData.Value.
                missionRewardNum[i].text = value[i].num.ToString();
            }
        }

        /// <summary>
        /// Parses the server's level result into accountLevel and keeps pd for RankUpInfoSetting.
        /// It then shows the state before the battle on the bar, the rank text and the exp FSM.
        /// "old" and "new" each give a level and an exp, "new.reward" gives the level-up bonuses,
        /// and "base" lists one [base, next] pair per level segment the exp passes through. At
        /// least one pair must be present, because every derived value reads levelInfos[0].
        /// </summary>
        public void AccountLevelInfo(JSONNode value, PlayerData pd)
        {
            playerData = pd;
            accountLevel = new AccountLevel();
            accountLevel.oldLevel = new LevelStatus();
            accountLevel.newLevel = new LevelStatus();
            accountLevel.levelInfos = new List<LevelInfo>();
            accountLevel.rewardBonus = new RewardBonus();

            accountLevel.oldLevel.Level = value["old"]["lv"].AsInt;
            accountLevel.oldLevel.exp = value["old"]["exp"].AsInt;
            accountLevel.newLevel.Level = value["new"]["lv"].AsInt;
            accountLevel.newLevel.exp = value["new"]["exp"].AsInt;


            // A missing bonus is stored as 0. RankUpInfoSetting only shows rows whose bonus is
            // above 0.
            if (value["new"]["reward"]["add_max_ap_limit"] != null)
                accountLevel.rewardBonus.apLimit = value["new"]["reward"]["add_max_ap_limit"].AsInt;
            else
                accountLevel.rewardBonus.apLimit = 0;

            if (value["new"]["reward"]["add_max_fd_limit"] != null)
                accountLevel.rewardBonus.friendLimit = value["new"]["reward"]["add_max_fd_limit"].AsInt;
            else
                accountLevel.rewardBonus.friendLimit = 0;

            if (value["new"]["reward"]["add_max_pet_team_cost"] != null)
                accountLevel.rewardBonus.petTeamCost = value["new"]["reward"]["add_max_pet_team_cost"].AsInt;
            else
                accountLevel.rewardBonus.petTeamCost = 0;


            if (value["new"]["reward"]["ap_restore"] != null)
                accountLevel.rewardBonus.apRestore = value["new"]["reward"]["ap_restore"].AsInt;
            else
                accountLevel.rewardBonus.apRestore = 0;

            // Each entry of "base" is a pair: [0] is the exp at which that level starts, and [1]
            // is the exp needed to finish it.
            for (int i = 0; i < value["base"].Count; i++)
            {
                LevelInfo levels = new LevelInfo();
                levels.baseNumber = value["base"][i][0].AsInt;
                levels.nextNumber = value["base"][i][1].AsInt;
                accountLevel.levelInfos.Add(levels);
            }

            // Fraction of the first segment already filled. For example, exp 96344 in a segment
            // with base 93994 and next 4700 gives 2350 / 4700 = 0.5.
            float progress =
                (float)(accountLevel.oldLevel.exp - accountLevel.levelInfos[0].baseNumber) /
                (float)accountLevel.levelInfos[0].nextNumber;


            expProgress.value = progress;
            rank.text = accountLevel.oldLevel.Level.ToString();
            // Shows the current exp over the exp at which the first segment ends, e.g.
            // "96344/98694".
            expNumber.text = accountLevel.oldLevel.exp + "/" +
                             (accountLevel.levelInfos[0].nextNumber + accountLevel.levelInfos[0].baseNumber);

            expAni.Fsm.GetFsmInt("CurrentNumber").Value = accountLevel.oldLevel.exp;

            // With more than one segment, the first run stops at the end of segment 0 and later
            // segments are loaded by ExpProgressAni. With a single segment, it runs straight to
            // the new exp.
            if (accountLevel.levelInfos.Count > 1)
                expAni.Fsm.GetFsmFloat("TargetNumber").Value = accountLevel.levelInfos[0].nextNumber +
                                                               accountLevel.levelInfos[0].baseNumber;
            else
                expAni.Fsm.GetFsmFloat("TargetNumber").Value = accountLevel.newLevel.exp;


            // LimitNumber is the end of segment 0 in both cases.
            expAni.Fsm.GetFsmFloat("LimitNumber").Value =
                accountLevel.levelInfos[0].nextNumber + accountLevel.levelInfos[0].baseNumber;
        }

        /// <summary>
        /// Returns the fill fraction of the segment now playing, using the FSM's live
        /// CurrentNumber. It reads levelInfos[expAniIndex - 1], so ExpProgressAni must have started
        /// a segment first. For example, CurrentNumber 101044 in the segment with base 98694 and
        /// next 4700 gives 2350 / 4700 = 0.5.
        /// </summary>
        public float CalExp()
        {
            return (float)(expAni.Fsm.GetFsmInt("CurrentNumber").Value -
                           accountLevel.levelInfos[expAniIndex - 1].baseNumber) /
                   (float)accountLevel.levelInfos[expAniIndex - 1].nextNumber;
        }

        /// <summary>
        /// Update calls this every frame after the mission icons finish and until expAniEnd is set.
        /// In the FSM's Initial state it loads the segment at expAniIndex, advances the index and
        /// sends Play. In the End state, while segments remain, it adds one to the displayed rank
        /// and sends Reset. Tracing three segments from level 70: the segments start at indexes 0,
        /// 1 and 2, the two End passes raise the rank to 72, and the index then reaches 3, so the
        /// stage ends.
        /// </summary>
        public void ExpProgressAni()
        {
            if (expAni.Fsm.ActiveStateName == "Initial")
            {
                // Every segment except the last runs from its base to its own end.
                if (expAniIndex != accountLevel.levelInfos.Count - 1)
                {
                    expAni.Fsm.GetFsmInt("CurrentNumber").Value =
                        accountLevel.levelInfos[expAniIndex].baseNumber;
                    expAni.Fsm.GetFsmFloat("TargetNumber").Value =
                        accountLevel.levelInfos[expAniIndex].nextNumber +
                        accountLevel.levelInfos[expAniIndex].baseNumber;
                }
                else if (expAniIndex == accountLevel.levelInfos.Count - 1 && expAniIndex != 0)
                {
                    expAni.Fsm.GetFsmInt("CurrentNumber").Value =
                        accountLevel.levelInfos[expAniIndex].baseNumber;
                    expAni.Fsm.GetFsmFloat("TargetNumber").Value = accountLevel.newLevel.exp;
                }

                expAni.Fsm.GetFsmFloat("LimitNumber").Value =
                    accountLevel.levelInfos[expAniIndex].nextNumber + accountLevel.levelInfos[expAniIndex].baseNumber;


                // The index may reach Count but never passes it, which is the value the end check
                // below looks for.
                if (accountLevel.levelInfos.Count > expAniIndex) ++expAniIndex;

                expAni.SendEvent("Play");
            }
            else if (expAni.Fsm.ActiveStateName == "End" && expAniIndex < accountLevel.levelInfos.Count)
            {
                // rank.text holds a plain integer from the level, so parsing it back and adding
                // one counts one level per finished segment.
                rank.text = (System.Convert.ToInt32(rank.text) + 1).ToString();
                Debug.Log(rank.text);
                expAni.SendEvent("Reset");
            }

            // The rank-up panel is prepared only when more than one segment was played. Setting
            // expAniEnd lets the energy stage start in the same Update call.
            if (expAniIndex >= accountLevel.levelInfos.Count)
            {
                if (accountLevel.levelInfos.Count > 1)
                    RankUpInfoSetting();
                expAniEnd = true;
            }
        }

        /// <summary>
        /// Sends Close to the rank-up panel's FSM.
        /// </summary>
        public void CloseRankUpInfo()
        {
            rankUpInfoAni.SendEvent("Close");
        }

        /// <summary>
        /// Marks that the rank-up panel must play and fills it. The new level comes from
        /// playerData, not from accountLevel, so playerData must already hold the values after the
        /// level-up. Each old figure is the current one minus its bonus: for example, APMaxLimit
        /// 120 with apLimit 5 shows 115 and 120. Rows whose bonus is 0 are left untouched.
        /// </summary>
        private void RankUpInfoSetting()
        {
            rankUp = true;
            oldLevel.text = accountLevel.oldLevel.Level.ToString();
            newLevel.text = playerData.Level.ToString();

            if (accountLevel.rewardBonus.apLimit > 0)
            {
                maxApUp.text = playerData.APMaxLimit.ToString();
                maxApArrow.gameObject.SetActive(true);
                oldAp.text = (playerData.APMaxLimit - accountLevel.rewardBonus.apLimit).ToString();
            }

            if (accountLevel.rewardBonus.apRestore > 0)
            {
                currentApUp.text = playerData.APAmount.ToString();
                currentApArrow.gameObject.SetActive(true);
                oldCurrentAp.text = (playerData.APAmount - accountLevel.rewardBonus.apRestore).ToString();
            }

            if (accountLevel.rewardBonus.friendLimit > 0)
            {
                friendLimitUp.text = playerData.FriendLimit.ToString();
                friendLimitArrow.gameObject.SetActive(true);
                oldfriendLimit.text = (playerData.FriendLimit - accountLevel.rewardBonus.friendLimit).ToString();
            }
        }

        /// <summary>
        /// Stores the teammate to invite and fills the panel with the leader pet's icon, followed
        /// by the localized invite label and the player name. Setting newFriend makes Update play
        /// this panel after the rank-up stage.
        /// </summary>
        public void InviteNewFriend(TeamateData value)
        {
            newFriend = true;
            teamateData = value;
            Texture2D tex = AssetsManager.CreatePetIconSpriteWithPetId(teamateData.LeaderPetData.pet_id);
            friendIcon.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            friendName.text = Localization.Get("coop_invite_btn");
            friendName.text += " " + teamateData.PlayerName;
        }

        /// <summary>
        /// Posts a friend request for the teammate stored by InviteNewFriend, then closes the panel
        /// at once without waiting for the reply. On success the teammate's status becomes PENDING,
        /// and the error callback only hides the loading indicator. When the third callback's JSON
        /// carries a friend_id, that id is passed to ChatSocket's AcceptFriend.
        /// </summary>
        public void InviteFriend()
        {
            Hashtable param = new Hashtable();
            param.Add("user_id", teamateData.UserID);
            
            APIRequest apiRequest = new APIRequest(APIPath.AddFdRequest, NetworkHandler.HTTP_METHOD_POST, param);

            apiRequest.dontShowDataOutOfSync = true;
            apiRequest.isBackground = true;

            Utility.showLoadingIndicator(false, 0.5f);
            APIRequester.Instance.SendAPIRequestWithResponse(apiRequest, responseJSONNode =>
            {
                Utility.hideHalfLoadingIndicator();
                teamateData.FdStatus = TeamateData.FriendRequestStatus.PENDING;
            },(www, apiError) =>
                {
                    Utility.hideHalfLoadingIndicator();
                }, json =>
                {
                    Utility.hideHalfLoadingIndicator();
                    if (json["friend_id"] != null)
                    {
                        ChatSocket.Instance.AcceptFriend((string)json["friend_id"]);
                    }
                },
                10f,false);
            inviteNewFriendAni.SendEvent("Close");
        }

        public void CancelInvite()
        {
            inviteNewFriendAni.SendEvent("Close");
        }

        // Update is called once per frame
        void Update()
        {
            // Nothing below runs until IsEnd is set. Stages are checked in order each frame, and a
            // stage may start in the same frame that the one before it ends.
            if (isEnd)
            {
                //set the animation's progress first.
                if (!missionAniStart)
                {
                    // Missions finished in an earlier battle skip straight to their end, with the
                    // got icon shown and skipped too. A new completion plays only when it is the
                    // first row or the previous row reports IsEnd. Unfinished missions get
                    // NotComplete. These events are resent every frame until the stage ends.
                    for (int i = 0; i < missionStatus.Count; i++)
                    {
                        if (missionStatus[i].alreadyDone)
                        {
                            missionAni[i].SendEvent("Skip");
                            getIconAni[i].SetActive(true);
                            getIconAni[i].GetComponent<Image>().enabled = true;
                            getIconAni[i].GetComponent<PlayMakerFSM>().SendEvent("Skip");
                        }
                        else if (missionStatus[i].done)
                        {
                            if (i == 0)
                            {
                                missionAni[i].SendEvent("Play");
                            }
                            else if (missionAni[i-1].Fsm.GetFsmBool("IsEnd").Value)
                            {
                                missionAni[i].SendEvent("Play");
                            }
                        }
                        else if (!missionStatus[i].done)
                        {
                            missionAni[i].SendEvent("NotComplete");
                        }
                    }


                    // The stage ends only when exactly three row FSMs report IsEnd, which ties the
                    // sequence to three missions.
                    int missionAniIndex = 0;
                    foreach (PlayMakerFSM fsm in missionAni)
                    {
                        if (fsm.Fsm.GetFsmBool("IsEnd").Value)
                        {
                            missionAniIndex++;
                        }
                    }

                    if (missionAniIndex == 3)
                    {
                        missionAniEnd = true;
                        missionAniStart = true;
                    }
                }

                if (missionAniEnd)
                {
                    if (!getAniStart)
                    {
                        // Unfinished missions put their icon into NotComplete. The first done
                        // mission's icon plays at once, and later done icons wait for the previous
                        // icon's IsEnd, so the icons play one after another.
                        for (int i = 0; i < getIconAni.Count; i++)
                        {
                            if (!missionStatus[i].done && !missionStatus[i].alreadyDone)
                            {
                                getIconAni[i].SetActive(true);
                                getIconAni[i].GetComponent<PlayMakerFSM>().SendEvent("NotComplete");
                            }
                            else if (i == 0 && missionStatus[i].done)
                            {
                                getIconAni[i].SetActive(true);
                                getIconAni[i].GetComponent<Image>().enabled = true;
                                getIconAni[i].GetComponent<PlayMakerFSM>().SendEvent("Play");
                            }
                            else if (missionStatus[i].done &&
                                     getIconAni[i - 1].GetComponent<PlayMakerFSM>().Fsm.GetFsmBool("IsEnd").Value)
                            {
                                getIconAni[i].SetActive(true);
                                getIconAni[i].GetComponent<Image>().enabled = true;
                                getIconAni[i].GetComponent<PlayMakerFSM>().SendEvent("Play");
                            }
                        }

                        int getAniIndex = 0;
                        foreach (GameObject gameObject in getIconAni)
                        {
                            if (gameObject.GetComponent<PlayMakerFSM>().Fsm.GetFsmBool("IsEnd").Value)
                            {
                                getAniIndex++;
                            }
                        }

                        // As with the rows, exactly three finished icon FSMs end this stage.
                        if (getAniIndex == 3)
                        {
                            getAniEnd = true;
                            getAniStart = true;
                        }
                    }
                }

                // Stepped every frame until ExpProgressAni sets expAniEnd.
                if (getAniEnd && !expAniEnd)
                {
                    ExpProgressAni();
                }

                if (expAniEnd)
                {
                    // The energy and reward stages each send Play once, then wait for their FSM's
                    // IsEnd.
                    if (!energyAniStart)
                    {
                        energyAniStart = true;
                        energyAni.SendEvent("Play");
                    }
                    else if (energyAniStart && energyAni.Fsm.GetFsmBool("IsEnd").Value)
                    {
                        energyAniEnd = true;
                    }
                }

                if (energyAniEnd)
                {
                    if (!rewardAniStart)
                    {
                        rewardAniStart = true;
                        rewardAni.SendEvent("Play");
                    }
                    else if (rewardAniStart && rewardAni.Fsm.GetFsmBool("IsEnd").Value)
                    {
                        rewardAniEnd = true;
                    }
                }

                if (rewardAniEnd)
                {
                    // With a rank-up, the panel plays once and ends when its FSM reports IsEnd.
                    // Without one, the panel is activated and sent Skip on every frame from then
                    // on.
                    if (rankUp)
                    {
                        if (!rankUpAniStart)
                        {
                            rankUpInfoAni.gameObject.SetActive(true);
                            rankUpInfoAni.SendEvent("Play");
                            rankUpAniStart = true;
                        }
                        else if (rankUpAniStart && rankUpInfoAni.Fsm.GetFsmBool("IsEnd").Value && !rankUpAniEnd)
                        {
                            rankUpAniEnd = true;
                        }
                    }
                    else
                    {
                        rankUpInfoAni.gameObject.SetActive(true);
                        rankUpInfoAni.SendEvent("Skip");
                    }

                    if (newFriend)
                    {
                        // When there was a rank-up, the invite panel waits until that panel has
                        // finished.
                        if (!rankUp || rankUpAniEnd)
                        {
                            if (!inviteNewFreindAniStart)
                            {
                                inviteNewFriendAni.gameObject.SetActive(true);
                                inviteNewFriendAni.SendEvent("Play");
                                inviteNewFreindAniStart = true;
                            }
                            else if (inviteNewFreindAniStart && inviteNewFriendAni.Fsm.GetFsmBool("IsEnd").Value &&
                                     !inviteNewFreindAniEnd)
                            {
                                inviteNewFreindAniEnd = true;
                            }
                        }
                    }
                    else
                    {
                        inviteNewFriendAni.gameObject.SetActive(true);
                        inviteNewFriendAni.SendEvent("Skip");
                    }
                }

                // The ending button appears once both the invite and rank-up FSMs report IsEnd,
                // whether they were played or skipped.
                if (inviteNewFriendAni.Fsm.GetFsmBool("IsEnd").Value && rankUpInfoAni.Fsm.GetFsmBool("IsEnd").Value)
                {
                    endingButton.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Level data for the result screen: the level and exp before and after the battle, the
    /// level-up bonuses, and the level segments the exp passed through, in order.
    /// </summary>
    public class AccountLevel
    {
        public LevelStatus oldLevel;
        public LevelStatus newLevel;
        public RewardBonus rewardBonus;
        public List<LevelInfo> levelInfos;
    }

    /// <summary>
    /// A level with its exp. The exp is on the same scale as LevelInfo.baseNumber, since the
    /// progress maths subtracts one from the other.
    /// </summary>
    public class LevelStatus
    {
        public int Level;
        public int exp;
    }

    /// <summary>
    /// Increases granted by a level-up. Each is 0 when the server sent none.
    /// </summary>
    public class RewardBonus
    {
        public int apLimit;
        public int friendLimit;
        public int petTeamCost;
        public int apRestore;
    }

    /// <summary>
    /// One level segment: baseNumber is the exp at which the level starts, and nextNumber is the
    /// exp needed to finish it. The segment therefore ends at baseNumber + nextNumber.
    /// </summary>
    public class LevelInfo
    {
        public int baseNumber;
        public int nextNumber;
    }
}
