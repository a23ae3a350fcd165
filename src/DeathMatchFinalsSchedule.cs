/*
 * Fills one knockout bracket view, either a 32-player block or the final four, from a list of
 * finals player records, and opens match replays from its buttons. Setup first switches off every
 * glow line and replay button. If there are players, it creates the pet icons once, then lights
 * lines, names and buttons from each player's status and the manager's current phase status.
 * OnClick_Replay picks the clicked match's two players from the playerInfos kept by the last
 * Setup, so Setup must run before any replay button is pressed.
 */
using System.Collections.Generic;
using System.Linq;
using GameEngine_Pet;
using SimpleJSON;
using UnityEngine;

public class DeathMatchFinalsSchedule : MonoBehaviour
{
    

    /// <summary>
    /// Selects which layout Setup and OnClick_Replay drive; each case expects different counts of
    /// glow lines, icons and replay buttons in the serialized arrays.
    /// </summary>
    public enum DeathMatchFinalsScheduleType
    {
        Top32 = 0,
        Top4 = 1,
    }

    /// <summary>
    /// Player list from the most recent Setup call; OnClick_Replay indexes into it by match slot.
    /// </summary>
    private List<DeathMatchFinalPlayerInfo> playerInfos;

    private int blockIndex;

    /// <summary>
    /// Created on the first non-empty Setup and reused after that: one icon per playerDefaultIcons
    /// entry, then one per thirdPlayerDefaultIcons entry, so list order follows those two arrays.
    /// </summary>
    public List<PetIconController_v2> petIcons = new List<PetIconController_v2>();

    /// <summary>
    /// 哪一種樣式的表格
    /// </summary>
    public DeathMatchFinalsScheduleType Type;
    /// <summary>
    /// In the Top32 layout top8 lines are per player, top4 lines per pair of slots and final lines
    /// per group of four; the Top4 layout uses top4 lines per player and final lines per pair.
    /// </summary>
    public GameObject[] top8GlowLines, top4GlowLines, finalGlowLines;
    public UIButton[] replayButtons;
    public UISprite[] playerDefaultIcons;
    public UILabel[] playerNameLabels;
    public GameObject resultPrefab;
    public GameObject petIconPrefab;

    [Header("Match For The Third")]
    public GameObject[] thirdGlowLines;
    public UISprite[] thirdPlayerDefaultIcons;
    public UILabel[] thirdPlayerNameLabels;
    public UILabel blockLabel;

    /// <summary>
    /// blockStr is only written to blockLabel, and only in the Top32 layout.
    /// </summary>
    public void Setup(List<DeathMatchFinalPlayerInfo> playerInfos, int blockIndex = 0, string blockStr = "")
    {
        this.playerInfos = playerInfos;
        this.blockIndex = blockIndex;

        // Layout-specific reset: top8 lines exist only in Top32, and third-place lines and names
        // only in Top4. Clearing first matters because the lighting loops below read activeSelf to
        // keep a pair's shared line lit.
        switch (Type)
        {
            case DeathMatchFinalsScheduleType.Top32:
                for (int i = 0; i < top8GlowLines.Length; i++)
                {
                    top8GlowLines[i].SetActive(false);
                }
                break;
            case DeathMatchFinalsScheduleType.Top4:

                for (int i = 0; i < thirdGlowLines.Length; i++)
                {
                    thirdGlowLines[i].SetActive(false);
                }
                for (int i = 0; i < thirdPlayerNameLabels.Length; i++)
                {
                    thirdPlayerNameLabels[i].text = "????????";
                }
                break;
            default:
                break;
        }


        for (int i = 0; i < top4GlowLines.Length; i++)
        {
            top4GlowLines[i].SetActive(false);   
        }
        for (int i = 0; i < finalGlowLines.Length; i++)
        {
            finalGlowLines[i].SetActive(false);
        }
        for (int i = 0; i < replayButtons.Length; i++)
        {
            replayButtons[i].isEnabled = false;
        }
        

        // With no players every name shows placeholders and the method returns before any icons
        // are created, leaving all lines and buttons off.
        if (playerInfos.Count == 0)
        {
            for (int i = 0; i < playerNameLabels.Length; i++)
            {
                playerNameLabels[i].text = "????????";
            }

            return;
        }

        // Icons are only instantiated while the list is empty, so later Setup calls reuse them
        // instead of adding more children under the sprites.
        if (petIcons.Count == 0)
        {
            for (int i = 0; i < playerDefaultIcons.Length; i++)
            {
                var obj = Instantiate(petIconPrefab, playerDefaultIcons[i].transform).GetComponent<PetIconController_v2>();
                petIcons.Add(obj);
            }
            
            if (thirdPlayerDefaultIcons != null)
            {
                for (int i = 0; i < thirdPlayerDefaultIcons.Length; i++)
                {
                    var obj = Instantiate(petIconPrefab, thirdPlayerDefaultIcons[i].transform).GetComponent<PetIconController_v2>();
                    petIcons.Add(obj);
                } 
            }
        }

        
        switch (Type)
        {
            case DeathMatchFinalsScheduleType.Top32:
                {
                   blockLabel.text = blockStr;
                    
                    // Each round unlocks once the manager's phase status, read as an int, reaches
                    // its threshold. Because the thresholds rise, openFinal implies open4 and
                    // open4 implies open8.
                    bool open8 = (int)DeathMatchManager.instance.PhaseStatus >= 9;
                    bool open4 = (int)DeathMatchManager.instance.PhaseStatus >= 13;

                    bool openFinal = (int)DeathMatchManager.instance.PhaseStatus >= 17;

                    // Player i fills icon i, name label i and top8 line i, so those arrays need at
                    // least playerInfos.Count entries.
                    for (int i = 0; i < playerInfos.Count; i++)
                    {
                        var info = playerInfos[i];
                        // Only the first leader entry's "pets" node feeds the icon; its pet_id
                        // also keys the base info lookup that supplies property and rarity.
                        var petJson = info.leaderPetJson[0]["pets"];
                        string petId = petJson["pet_id"].Value;
                        var petBaseInfo = ServerSettingManager.Instance.dict_AllPetBaseInfo[petId];
                        petIcons[i].setupIcon(petId,
                            petJson["level"].AsInt,
                            petJson["star_id"].AsInt,
                            petJson["quality"].AsInt,
                            petBaseInfo.PropertyList[0].ID,
                            (int)petBaseInfo.rarity,
                            PetIconController_v2.Mode.Normal);

                        // The localized prefix has its square brackets removed and is joined to
                        // the user name with a space.
                        playerNameLabels[i].text = (Localization.Get("PVPTower_" + info.prefix)).Replace("[", "").Replace("]", "") + " " + info.userName;

                        // A player with status below 8 is also drawn in the last icon of the list,
                        // which is shown only when openFinal holds.
                        if (info.status < 8)
                        {
                            petIcons.Last().setupIcon(petId,
                            petJson["level"].AsInt,
                            petJson["star_id"].AsInt,
                            petJson["quality"].AsInt,
                            petBaseInfo.PropertyList[0].ID,
                            (int)petBaseInfo.rarity,
                            PetIconController_v2.Mode.Normal);
                        }

                        var top8 = top8GlowLines[i];
                        var top4 = top4GlowLines[i / 2];
                        var final = finalGlowLines[i / 4];

                        
                        top8.SetActive(open8 && playerInfos[i].status < 32);

                        // The activeSelf check keeps a shared line lit once an earlier player of
                        // the pair has lit it. For example, if player 4 (status 10) lights
                        // top4GlowLines[2], player 5 (status 20) does not switch it off.
                        top4.SetActive(open4 && (top4.activeSelf || playerInfos[i].status < 16));
                        
                        final.SetActive(openFinal && (final.activeSelf || playerInfos[i].status < 8));
                    }

                    petIcons.Last().gameObject.SetActive(openFinal);


                    // Buttons 0-3 follow open8, 4-5 follow open4 and the rest follow openFinal,
                    // matching the index ranges OnClick_Replay uses to choose players. Locked
                    // buttons get a gray default color.
                    for (int i = 0; i < replayButtons.Length; i++)
                    {
                        if (i < 4)
                        {
                            replayButtons[i].defaultColor = (open8 ? Color.white : Color.gray);
                            replayButtons[i].isEnabled = open8;
                        }
                        else if (i < 6)
                        {
                            replayButtons[i].defaultColor = (open4 ? Color.white : Color.gray);
                            replayButtons[i].isEnabled = open4;
                        }
                        else
                        {
                            replayButtons[i].defaultColor = (openFinal ? Color.white : Color.gray);
                            replayButtons[i].isEnabled = openFinal;
                        }

                    }
                }
                break;
            case DeathMatchFinalsScheduleType.Top4:
                {
                    // Icons 0-3 show the four players and icon 4 shows the status-1 player. Icons
                    // 5 and 6 take the status-3 and status-4 players in list order.
                    int petIconStartIndex = 5;
                    bool open8 = (int)DeathMatchManager.instance.PhaseStatus >= 17;
                    bool open4 = (int)DeathMatchManager.instance.PhaseStatus >= 21;//第三四名的圖
                    bool openFinal = (int)DeathMatchManager.instance.PhaseStatus >= 25;//決賽的圖

                    for (int i = 0; i < playerInfos.Count; i++)
                    {
                        var info = playerInfos[i];
                        var petJson = info.leaderPetJson[0]["pets"];
                        string petId = petJson["pet_id"].Value;
                        var petBaseInfo = ServerSettingManager.Instance.dict_AllPetBaseInfo[petId];
                        petIcons[i].setupIcon(petId,
                            petJson["level"].AsInt,
                            petJson["star_id"].AsInt,
                            petJson["quality"].AsInt,
                            petBaseInfo.PropertyList[0].ID,
                            (int)petBaseInfo.rarity,
                            PetIconController_v2.Mode.Normal);

                        // Names stay as placeholders until open8.
                        if (open8)
                        {
                            playerNameLabels[i].text = (Localization.Get("PVPTower_" + info.prefix)).Replace("[", "").Replace("]", "") + " " + info.userName;
                        }
                        else
                        {
                            playerNameLabels[i].text = "????????";
                        }

                        // The status-1 player also fills icon 4, which is shown only once
                        // openFinal holds.
                        if (info.status == 1)
                        {
                            petIcons[4].setupIcon(petId,
                            petJson["level"].AsInt,
                            petJson["star_id"].AsInt,
                            petJson["quality"].AsInt,
                            petBaseInfo.PropertyList[0].ID,
                            (int)petBaseInfo.rarity,
                            PetIconController_v2.Mode.Normal);
                        }
                        else if (info.status == 3 || info.status == 4)
                        {
                            // Each qualifying player takes the next third-place icon and label:
                            // the first goes to icon 5 and label 0, the second to icon 6 and label
                            // 1. Since open4 needs a higher phase status than open8, the copied
                            // name is always the real one. The Count check keeps the index inside
                            // the icon list.
                            if (open4 && petIcons.Count > petIconStartIndex)
                            {
                                thirdPlayerNameLabels[petIconStartIndex-5].text = playerNameLabels[i].text;
                                petIcons[petIconStartIndex].setupIcon(petId,
                                petJson["level"].AsInt,
                                petJson["star_id"].AsInt,
                                petJson["quality"].AsInt,
                                petBaseInfo.PropertyList[0].ID,
                                (int)petBaseInfo.rarity,
                                PetIconController_v2.Mode.Normal);
                                petIconStartIndex += 1;
                            }
                        }

                        var top4 = top4GlowLines[i];
                        var final = finalGlowLines[i / 2];
                        var third = thirdGlowLines[i / 2];

                        top4.SetActive(open4 && (top4.activeSelf || playerInfos[i].status < 3));

                        final.SetActive(openFinal && (final.activeSelf || playerInfos[i].status < 2));

                        // The third line lights for a status-3 player and stays lit for that
                        // player's pair partner through the activeSelf check.
                        third.SetActive(openFinal && (third.activeSelf || playerInfos[i].status == 3));
                    }

                    // Fixed indices 0-6 require petIcons to hold at least seven entries.
                    for (int i = 0; i < 4; i++)
                    {
                        petIcons[i].gameObject.SetActive(open8);
                    }

                    petIcons[4].gameObject.SetActive(openFinal);
                    petIcons[5].gameObject.SetActive(open4);
                    petIcons[6].gameObject.SetActive(open4);


                    // Buttons 0-1 follow open4 and the rest follow openFinal.
                    for (int i = 0; i < replayButtons.Length; i++)
                    {
                        if (i < 2)
                        {
                            replayButtons[i].defaultColor = (open4 ? Color.white : Color.gray);
                            replayButtons[i].isEnabled = open4;
                        }
                        else
                        {
                            replayButtons[i].defaultColor = (openFinal ? Color.white : Color.gray);
                            replayButtons[i].isEnabled = openFinal;
                        }
                    }
                }
                break;
            default:
                break;
        }
        
    }
    /// <summary>
    /// Finds the clicked button's index, picks the two players of that match and a round status
    /// used for the title, then requests the replay and its detail before opening the result popup.
    /// </summary>
    public void OnClick_Replay(GameObject go)
    {
        string title = string.Empty;
        DeathMatchFinalPlayerInfo leftPlayer = null, rightPlayer = null;
        int clickIndex =-1;
        // clickIndex stays -1 if go is not one of replayButtons.
        for (int i = 0; i < replayButtons.Length; i++)
        {
            if (replayButtons[i].gameObject == go)
            {
                clickIndex = i;   
                break;
            }
        }
        int status = 0;
        switch (Type)
        {
            case DeathMatchFinalsScheduleType.Top32:
                // First-round buttons pair adjacent slots, so button 2 uses players 4 and 5. Later
                // rounds rebuild pairs from players whose status is below 32 or below 16; button 5
                // takes the third and fourth such players. Too few players leaves both sides null.
                if (clickIndex < 4)
                {
                    leftPlayer = playerInfos[clickIndex *2];
                    rightPlayer = playerInfos[clickIndex * 2 + 1];
                    status = 32;
                }
                else if (clickIndex < 6)
                {
                    var list = playerInfos.Where(info => info.status < 32).ToList();
                    if (list.Count >= 4)
                    {
                        leftPlayer = list[(clickIndex - 4) * 2];
                        rightPlayer = list[(clickIndex - 4) * 2 + 1];
                    }

                    status = 16;
                }
                else 
                {
                    var list = playerInfos.Where(info => info.status < 16).ToList();
                    if (list.Count >= 2)
                    {
                        leftPlayer = list[0];
                        rightPlayer = list[1];

                    }
                    status = 8;
                }

                break;
            case DeathMatchFinalsScheduleType.Top4:
                // Buttons 0 and 1 pair the status-below-8 players in list order. Button 3 needs
                // exactly two players with status 3 or 4, and any other index needs exactly two
                // with status 1 or 2.
                if (clickIndex < 2)
                {
                    var list = playerInfos.Where(info => info.status < 8).ToList();
                    if (list.Count >= 4)
                    {
                        leftPlayer = list[clickIndex * 2];
                        rightPlayer = list[clickIndex * 2 + 1];
                    }

                    status = 4;
                }
                else if (clickIndex == 3)
                {
                    var list = playerInfos.Where(info => info.status == 3 || info.status == 4).ToList();
                    if (list.Count == 2)
                    {
                        leftPlayer = list[0];
                        rightPlayer = list[1];
                    }

                    status = 3;
                }
                else
                {
                    var list = playerInfos.Where(info => info.status == 1 || info.status == 2).ToList();
                    if (list.Count == 2)
                    {
                        leftPlayer = list[0];
                        rightPlayer = list[1];
                    }
                    status = 1;
                }
                break;
        }

        // A click while the phase status equals GEN_FINAL_32, or with either side missing, only
        // plays the blocked sound.
        if (DeathMatchManager.instance.PhaseStatus == GameEngine_Battle.DeathMatchType.GEN_FINAL_32 || leftPlayer == null || rightPlayer == null)
        {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
            return;
        }
        // Two requests run in order: the record for the pair, then its detail, and only then is
        // the popup built. The title comes from the round status and the id of the finals entry
        // whose userId matches the replay's player uid.
        DeathMatchManager.instance.GetFinal32Replay(leftPlayer, rightPlayer
            , delegate (DeathMatchFinal32Record replay)
            {
                DeathMatchManager.instance.GetFinal32ReplayDetail(replay, delegate ()
                {
                    DeathMatchRecordResultPopup popup = CommonMethod.ShowPopUpPage(resultPrefab, false).GetComponent<DeathMatchRecordResultPopup>();
                    var player = DeathMatchManager.instance.final32PlayerInfos.Where(infoPair => infoPair.Value.userId == replay.player.uid).ToDictionary(key => key.Key, key => key.Value).FirstValue(null);
                    title = DeathMatchManager.instance.GetFinalsTitle(status, player.id);
                    if (popup != null)
                    {
                        popup.Setup(replay, title);
                    }
                });
            });
    }
}
