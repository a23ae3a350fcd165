/*
 * Scripts a tutorial battle. The board is fed fixed block rows, only listed tiles can be picked at
 * each scripted step, and voiced dialog chains pause and resume play between steps. Each step is
 * identified by the inherited wave, round and moveRound counters. The same counter checks recur in
 * FakeBlocks, ShowGuides, BlockAvailable, BeforeBlocksDestroy, AfterBlocksDestroy, DestroyThunder
 * and SkillCastEnd, so changing one step means changing every method that tests it. A guided step
 * clears core._canPlay and shows dialogs; the last callback sets ShowGuideBlocks, points the
 * finger and restores core._canPlay. AnaysisBattle preloads a story into prologStory for the wave
 * 2, round 2 step, and done1 links the destroy hook of one step to that step's guide.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public sealed class BattleMode_Guide990 : BattleMode_Guide
{
    /// <summary>
    /// Caches story nodes by key. APIStory writes them and the wave 2, round 2 guide reads key
    /// "275", so that entry must exist before that step starts.
    /// </summary>
    public Dictionary<string, JSONNode> prologStory = new Dictionary<string, JSONNode>();

    /// <summary>
    /// Set true only in the dialog callback of AfterBlocksDestroy for wave 1, round 1, moveRound 1.
    /// ShowGuides shows the guide_msg_1.04 dialog for that step only once this is true; otherwise
    /// the step falls through to the plain else branch that just enables play.
    /// </summary>
    public bool done1;

    /// <summary>
    /// The tutorial starts with no bonus blocks.
    /// </summary>
    public override int StartBonusBlocks
    {
        get
        {
            return 0;
        }
    }

    /// <summary>
    /// Pet icon clicks are disabled during waves 0 and 1 and allowed from wave 2, where the wave 2,
    /// round 2 guide resets a pet's skill cooldown.
    /// </summary>
    public override bool DisablePetIconClick
    {
        get
        {
            return wave < 2;
        }
    }

    /// <summary>
    /// After the base setup finishes, every non-null player pet icon is switched into guide mode
    /// and its skill cooldown object is hidden. The wave 2, round 2 guide turns this back for the
    /// first pet only.
    /// </summary>
    public override IEnumerator StartBattle()
    {
        yield return StartCoroutine(base.StartBattle());
        foreach (Pet item in core.GetPlayerTeam(false))
        {
            if (item != null && item.battleIcon != null)
            {
                item.battleIcon.IsUserGuideMode = true;
                item.battleIcon.BattleSkillCDObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Queues scripted rows of block types on the inherited drops queue for the given step. Wave 0
    /// ignores round and moveRound, so every call during wave 0 queues all five seven-block rows
    /// again. Steps without a matching branch queue nothing.
    /// </summary>
    internal override void FakeBlocks(int wave, int round, int moveRound)
    {
        // Local aliases keep the row literals short.
        BlockType red = BlockType.COLOR_RED;
        BlockType blue = BlockType.COLOR_BLUE;
        BlockType green = BlockType.COLOR_GREEN;
        BlockType yellow = BlockType.COLOR_YELLOW;
        if (wave == 0)
        {
            // Rows can mix plain colors with special types such as MATCHED_THUNDER1, MATCHED_BOMB1
            // and MATCHED_1LINE, and they sit in the queue in the order they are enqueued.
            drops.Enqueue(new BlockType[7]
            {
                yellow,
                yellow,
                BlockType.MATCHED_THUNDER1,
                red,
                BlockType.MATCHED_BOMB1,
                BlockType.MATCHED_THUNDER1,
                red
            });
            drops.Enqueue(new BlockType[7]
            {
                blue,
                BlockType.MATCHED_BOMB1,
                green,
                yellow,
                green,
                blue,
                green
            });
            drops.Enqueue(new BlockType[7]
            {
                red,
                green,
                blue,
                yellow,
                green,
                green,
                yellow
            });
            drops.Enqueue(new BlockType[7]
            {
                blue,
                blue,
                red,
                green,
                red,
                green,
                BlockType.MATCHED_1LINE
            });
            drops.Enqueue(new BlockType[7]
            {
                yellow,
                yellow,
                blue,
                yellow,
                red,
                red,
                yellow
            });
        }
        else if (wave == 1 && round == 1 && moveRound == 0)
        {
            // Wave 1 steps queue a single row each: three, four, then nine blocks for moveRounds
            // 0, 1 and 2.
            drops.Enqueue(new BlockType[3]
            {
                yellow,
                green,
                blue
            });
        }
        else if (wave == 1 && round == 1 && moveRound == 1)
        {
            drops.Enqueue(new BlockType[4]
            {
                BlockType.MATCHED_BOMB1,
                blue,
                yellow,
                blue
            });
        }
        else if (wave == 1 && round == 1 && moveRound == 2)
        {
            drops.Enqueue(new BlockType[9]
            {
                red,
                blue,
                red,
                yellow,
                red,
                yellow,
                green,
                red,
                yellow
            });
        }
        else if (wave == 2 && round == 1 && moveRound == 0)
        {
            // Wave 2 steps queue several rows: two rows (2 and 7 blocks) for moveRound 0, three
            // for moveRound 1 and five for moveRound 2.
            drops.Enqueue(new BlockType[2]
            {
                red,
                green
            });
            drops.Enqueue(new BlockType[7]
            {
                green,
                blue,
                red,
                blue,
                blue,
                green,
                BlockType.MATCHED_1LINE
            });
        }
        else if (wave == 2 && round == 1 && moveRound == 1)
        {
            drops.Enqueue(new BlockType[3]
            {
                yellow,
                yellow,
                green
            });
            drops.Enqueue(new BlockType[4]
            {
                red,
                green,
                blue,
                blue
            });
            drops.Enqueue(new BlockType[4]
            {
                red,
                yellow,
                green,
                blue
            });
        }
        else if (wave == 2 && round == 1 && moveRound == 2)
        {
            drops.Enqueue(new BlockType[3]
            {
                green,
                red,
                green
            });
            drops.Enqueue(new BlockType[6]
            {
                green,
                green,
                yellow,
                red,
                blue,
                blue
            });
            drops.Enqueue(new BlockType[3]
            {
                red,
                red,
                yellow
            });
            drops.Enqueue(new BlockType[2]
            {
                yellow,
                yellow
            });
            drops.Enqueue(new BlockType[5]
            {
                green,
                green,
                red,
                red,
                blue
            });
        }
    }

    /// <summary>
    /// Fetches story/{key} with a GET and stores response["story"] in prologStory[key]. The
    /// coroutine polls once per frame until either the success or the error callback clears wait2,
    /// so it relies on the requester eventually calling one of them; 10f is passed along with the
    /// request. On error story stays null, and a null entry is stored under the key.
    /// </summary>
    private IEnumerator APIStory(string key)
    {
        JSONNode story = null;
        if (story == null)
        {
            bool wait2 = true;
            APIRequest request = new APIRequest("story/" + key, NetworkHandler.HTTP_METHOD_GET);
            APIRequester.Instance.SendAPIRequestWithResponse(request, delegate(JSONNode response)
            {
                story = response["story"];
                wait2 = false;
            }, delegate
            {
                wait2 = false;
            }, null, 10f, false);
            while (wait2)
            {
                yield return null;
            }
        }
        prologStory[key] = story;
    }

    /// <summary>
    /// Runs the base analysis to completion first, then waits until story "275" is fetched, so this
    /// coroutine does not finish before prologStory holds that key.
    /// </summary>
    protected override IEnumerator AnaysisBattle(JSONNode response)
    {
        yield return StartCoroutine(base.AnaysisBattle(response));
        yield return StartCoroutine(APIStory("275"));
    }

    /// <summary>
    /// Runs the scripted guide for the current step. Each guided branch first clears core._canPlay
    /// and refreshes the board, then chains dialogs in which each callback stops the previous voice
    /// and plays the next. Only the last callback dismisses the text, points the finger, sets
    /// ShowGuideBlocks and restores core._canPlay. Any unmatched step, including wave 1, round 1,
    /// moveRound 1 while done1 is false, goes straight to the final else and just enables play.
    /// </summary>
    internal override void ShowGuides(int wave, int round, int moveRound)
    {
        if (wave == 1 && round == 1 && moveRound == 0)
        {
            core._canPlay = false;
            core.displayAvailableBlocks();
            PlayVoice("guide_msg_1.01.1");
            GuideDialog.ShowGuideText(Localization.Get("guide_msg_1.01.1"), GuideDialogPosition.Bottom, delegate
            {
                // The tips panel is created inside the first dialog callback and captured as go.
                // It stays up through guide_msg_1.01.2 and 1.02 and is destroyed when
                // guide_msg_1.02 is closed.
                GameObject go = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PuzzleGame/UI/NGUI Pro/TipsPanel_Userguide") as GameObject);
                // Parenting under core._panel and then resetting scale and position places the
                // panel at the parent's origin at unit scale.
                go.transform.parent = core._panel.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                SoundManger.Instance.StopVoice();
                PlayVoice("guide_msg_1.01.2");
                GuideDialog.ShowGuideText(Localization.Get("guide_msg_1.01.2"), GuideDialogPosition.Bottom, delegate
                {
                    SoundManger.Instance.StopVoice();
                    PlayVoice("guide_msg_1.02");
                    GuideDialog.ShowGuideText(Localization.Get("guide_msg_1.02"), GuideDialogPosition.Bottom, delegate
                    {
                        UnityEngine.Object.Destroy(go);
                        SoundManger.Instance.StopVoice();
                        PlayVoice("guide_msg_1.021");
                        GuideDialog.ShowGuideText(Localization.Get("guide_msg_1.021"), GuideDialogPosition.Bottom, delegate
                        {
                            GuideDialog.DismissGuideText();
                            // ShowGuideBlocks switches BlockAvailable to its list for this step,
                            // so only the tiles at (0,1), (1,1) and (2,0) can still pass.
                            ShowFinger("Wave1Round1");
                            ShowGuideBlocks = true;
                            core.displayAvailableBlocks();
                            core._canPlay = true;
                            SoundManger.Instance.StopVoice();
                        });
                    });
                });
            });
        }
        else if (wave == 1 && round == 1 && moveRound == 1 && done1)
        {
            core._canPlay = false;
            core.displayAvailableBlocks();
            PlayVoice("guide_msg_1.04");
            GuideDialog.ShowGuideText(Localization.Get("guide_msg_1.04"), GuideDialogPosition.Top, delegate
            {
                GuideDialog.DismissGuideText();
                ShowFinger("Wave1Round2");
                ShowGuideBlocks = true;
                core.displayAvailableBlocks();
                core._canPlay = true;
                SoundManger.Instance.StopVoice();
            });
        }
        else if (wave == 1 && round == 1 && moveRound == 2)
        {
            core._canPlay = false;
            core.displayAvailableBlocks();
            // The shared hole mask is positioned before the dialog opens, and its GameObject is
            // destroyed in the final callback.
            TipsHoleMask.SharedHoleMask().HolePosition = new Vector2(84f, -247f);
            PlayVoice("guide_msg_1.06.0");
            GuideDialog.ShowGuideText(Localization.Get("guide_msg_1.06.0"), GuideDialogPosition.Top, delegate
            {
                SoundManger.Instance.StopVoice();
                PlayVoice("guide_msg_1.06.1");
                GuideDialog.ShowGuideText(Localization.Get("guide_msg_1.06.1"), GuideDialogPosition.Top, delegate
                {
                    GuideDialog.DismissGuideText();
                    UnityEngine.Object.Destroy(TipsHoleMask.SharedHoleMask().gameObject);
                    ShowFinger("Wave1Round3");
                    ShowGuideBlocks = true;
                    core.displayAvailableBlocks();
                    core._canPlay = true;
                    SoundManger.Instance.StopVoice();
                });
            });
        }
        else if (wave == 2 && round == 1 && moveRound == 0)
        {
            core._canPlay = false;
            core.displayAvailableBlocks();
            TipsHoleMask.SharedHoleMask().HolePosition = new Vector2(254f, -247f);
            PlayVoice("guide_msg_1.07");
            GuideDialog.ShowGuideText(Localization.Get("guide_msg_1.07"), GuideDialogPosition.Top, delegate
            {
                GuideDialog.DismissGuideText();
                UnityEngine.Object.Destroy(TipsHoleMask.SharedHoleMask().gameObject);
                ShowFinger("Wave2Round1");
                ShowGuideBlocks = true;
                core.displayAvailableBlocks();
                core._canPlay = true;
                SoundManger.Instance.StopVoice();
            });
        }
        else if (wave == 2 && round == 1 && moveRound == 1)
        {
            core._canPlay = false;
            core.displayAvailableBlocks();
            TipsHoleMask.SharedHoleMask().HolePosition = new Vector2(172f, -468f);
            PlayVoice("guide_msg_1.09.1");
            GuideDialog.ShowGuideText(Localization.Get("guide_msg_1.09.1"), GuideDialogPosition.Top, delegate
            {
                SoundManger.Instance.StopVoice();
                PlayVoice("guide_msg_1.09.2");
                GuideDialog.ShowGuideText(Localization.Get("guide_msg_1.09.2"), GuideDialogPosition.Top, delegate
                {
                    GuideDialog.DismissGuideText();
                    UnityEngine.Object.Destroy(TipsHoleMask.SharedHoleMask().gameObject);
                    ShowFinger("Wave2Round2");
                    ShowGuideBlocks = true;
                    core.displayAvailableBlocks();
                    core._canPlay = true;
                    SoundManger.Instance.StopVoice();
                });
            });
        }
        else if (wave == 2 && round == 1 && moveRound == 2)
        {
            core._canPlay = false;
            core.displayAvailableBlocks();
            PlayVoice("guide_msg_1.11.1");
            GuideDialog.ShowGuideText(Localization.Get("guide_msg_1.11.1"), GuideDialogPosition.Bottom, delegate
            {
                SoundManger.Instance.StopVoice();
                PlayVoice("guide_msg_1.11.2");
                GuideDialog.ShowGuideText(Localization.Get("guide_msg_1.11.2"), GuideDialogPosition.Bottom, delegate
                {
                    GuideDialog.DismissGuideText();
                    ShowFinger("Wave2Round3");
                    ShowGuideBlocks = true;
                    core.displayAvailableBlocks();
                    core._canPlay = true;
                    SoundManger.Instance.StopVoice();
                });
            });
            // This HP change runs as soon as the step starts, not inside the dialog callbacks, so
            // enemy pets already have 40000 HP while the dialogs are shown.
            foreach (Pet item in core.GetEnemyTeam(true))
            {
                item.setHP(40000f);
            }
        }
        else if (wave == 2 && round == 2 && moveRound == 0)
        {
            core._canPlay = false;
            core.displayAvailableBlocks();
            // Any open skill alert is cancelled before the story is shown.
            if (core._skillAlert != null)
            {
                core._skillAlert.OnClick_Cancel();
            }
            // Reads the entry stored by AnaysisBattle; if that fetch failed, the value passed here
            // is null.
            ui.Story.Show(prologStory["275"], true, delegate
            {
                foreach (Pet item2 in core.GetEnemyTeam(true))
                {
                    // After the story closes, enemy HP is set to 100, down from the 40000 set in
                    // the previous step.
                    item2.setHP(100f);
                }
                ShowGuideBlocks = true;
                core.displayAvailableBlocks();
                // Play stays disabled through both guide_msg_2.01 dialogs and is restored only at
                // the end of the last callback.
                core._canPlay = false;
                PlayVoice("guide_msg_2.01.1");
                GuideDialog.ShowGuideText(Localization.Get("guide_msg_2.01.1"), GuideDialogPosition.Bottom, delegate
                {
                    SoundManger.Instance.StopVoice();
                    PlayVoice("guide_msg_2.01.2");
                    GuideDialog.ShowGuideText(Localization.Get("guide_msg_2.01.2"), GuideDialogPosition.Bottom, delegate
                    {
                        SoundManger.Instance.StopVoice();
                        GuideDialog.DismissGuideText();
                        Pet pet = null;
                        // The loop breaks after its first pass, so only the first pet of the
                        // player team has its cooldown reset to 0 and its cooldown object shown
                        // again, and pet records that pet. With an empty team pet stays null, and
                        // no finger coroutine is started.
                        foreach (Pet item3 in core.GetPlayerTeam(false))
                        {
                            item3.SetSkillCD(0);
                            PetIconController_v2 battleIcon = item3.battleIcon;
                            battleIcon.IsUserGuideMode = false;
                            battleIcon.SetSkillCDValue(0, 0);
                            battleIcon.BattleSkillCDObj.SetActive(true);
                            battleIcon.skillCdGroup.SetActive(false);
                            pet = item3;
                            break;
                        }
                        core.checkPlayerPetsSkillReady();
                        if (pet != null)
                        {
                            // SetToFireFinger keeps moving the finger for as long as the step
                            // stays wave 2, round 2, moveRound 0.
                            StartCoroutine(SetToFireFinger());
                        }
                        core._canPlay = true;
                    });
                });
            });
        }
        else
        {
            // For steps that BlockAvailable does not list, setting ShowGuideBlocks changes
            // nothing. For wave 1, round 1, moveRound 1 reached with done1 false, that step's tile
            // list still applies.
            ShowGuideBlocks = true;
            core.displayAvailableBlocks();
            core._canPlay = true;
        }
    }

    /// <summary>
    /// Moves fingerTap onto trans by copying its local position, optionally adding the parent's and
    /// grandparent's local positions. Only offsets are summed; rotation and scale are ignored.
    /// Example: trans at (10, 0) with a parent at (100, 50) and addParentPos true gives (110, 50).
    /// The grandparent offset is added only when addParentPos is also true and the parent exists.
    /// </summary>
    public void GuildSkillFingerSetPosition(Transform trans, bool addParentPos, bool addGrandParentPos = false)
    {
        fingerTap.SetActive(true);
        if (addParentPos && trans.parent != null)
        {
            fingerTap.transform.localPosition = trans.localPosition + trans.parent.localPosition;
            if (addGrandParentPos && trans.parent.parent != null)
            {
                fingerTap.transform.localPosition = fingerTap.transform.localPosition + trans.parent.parent.localPosition;
            }
        }
        else
        {
            fingerTap.transform.localPosition = trans.localPosition;
        }
    }

    /// <summary>
    /// Points the finger at the battle icon of the first player pet whose skill cooldown is 0 or
    /// less. If no pet is ready, the finger is neither activated nor moved.
    /// </summary>
    private void TapFingerOnPetSkillIcon()
    {
        Pet pet = null;
        foreach (Pet item in core.GetPlayerTeam(false))
        {
            if (item.GetSkillCD() <= 0)
            {
                pet = item;
                break;
            }
        }
        if (pet != null)
        {
            GuildSkillFingerSetPosition(pet.battleIcon.transform, true);
        }
    }

    /// <summary>
    /// Runs while the step stays wave 2, round 2, moveRound 0, and ends once any counter changes.
    /// Each frame it looks for a GameObject named "Fire Button". If found, it waits 0.5 seconds and
    /// looks again, since the button may have gone meanwhile, then points the finger at it using
    /// parent and grandparent offsets. Without the button, the finger goes to the ready pet's skill
    /// icon instead.
    /// </summary>
    private IEnumerator SetToFireFinger()
    {
        GameObject icon = null;
        while (wave == 2 && round == 2 && moveRound == 0)
        {
            icon = GameObject.Find("Fire Button");
            if ((bool)icon)
            {
                yield return new WaitForSeconds(0.5f);
                icon = GameObject.Find("Fire Button");
                if (icon != null)
                {
                    GuildSkillFingerSetPosition(icon.transform, true, true);
                }
                yield return null;
            }
            else
            {
                TapFingerOnPetSkillIcon();
                yield return null;
            }
        }
        yield break;
    }

    /// <summary>
    /// Combines the per-step tile list with the base rule using AND, so the guide can only remove
    /// blocks from play, never allow ones the base rejects. When ShowGuideBlocks is false, or for
    /// steps not listed, flag stays true and the base decides alone. Blocks are matched by their x
    /// and y values.
    /// </summary>
    public override bool BlockAvailable(Block blk)
    {
        bool flag = true;
        if (ShowGuideBlocks)
        {
            // Example: at wave 1, round 1, moveRound 0 a block at (1,1) returns the base result,
            // while one at (1,0) returns false.
            if (wave == 1 && round == 1 && moveRound == 0)
            {
                flag = false;
                if (blk.x == 0 && blk.y == 1)
                {
                    flag = true;
                }
                if (blk.x == 1 && blk.y == 1)
                {
                    flag = true;
                }
                if (blk.x == 2 && blk.y == 0)
                {
                    flag = true;
                }
            }
            if (wave == 1 && round == 1 && moveRound == 1)
            {
                flag = false;
                if (blk.x == 5 && blk.y == 1)
                {
                    flag = true;
                }
                if (blk.x == 5 && blk.y == 2)
                {
                    flag = true;
                }
                if (blk.x == 4 && blk.y == 2)
                {
                    flag = true;
                }
                if (blk.x == 4 && blk.y == 3)
                {
                    flag = true;
                }
            }
            if (wave == 1 && round == 1 && moveRound == 2)
            {
                flag = false;
                if (blk.x == 4 && blk.y == 1)
                {
                    flag = true;
                }
                if (blk.x == 3 && blk.y == 2)
                {
                    flag = true;
                }
                if (blk.x == 3 && blk.y == 3)
                {
                    flag = true;
                }
            }
            if (wave == 2 && round == 1 && moveRound == 0)
            {
                flag = false;
                if (blk.x == 5 && blk.y == 0)
                {
                    flag = true;
                }
                if (blk.x == 5 && blk.y == 1)
                {
                    flag = true;
                }
                if (blk.x == 6 && blk.y == 1)
                {
                    flag = true;
                }
            }
            if (wave == 2 && round == 1 && moveRound == 1)
            {
                flag = false;
                if (blk.x == 3 && blk.y == 4)
                {
                    flag = true;
                }
                if (blk.x == 4 && blk.y == 3)
                {
                    flag = true;
                }
                if (blk.x == 5 && blk.y == 4)
                {
                    flag = true;
                }
                if (blk.x == 6 && blk.y == 4)
                {
                    flag = true;
                }
            }
            if (wave == 2 && round == 1 && moveRound == 2)
            {
                flag = false;
                if (blk.x == 4 && blk.y == 0)
                {
                    flag = true;
                }
                if (blk.x == 5 && blk.y == 1)
                {
                    flag = true;
                }
                if (blk.x == 6 && blk.y == 1)
                {
                    flag = true;
                }
                if (blk.x == 5 && blk.y == 2)
                {
                    flag = true;
                }
            }
            // At this step no block passes, whatever the base says.
            if (wave == 2 && round == 2 && moveRound == 0)
            {
                flag = false;
            }
        }
        return flag && base.BlockAvailable(blk);
    }

    /// <summary>
    /// For the three listed steps the result is true only when exactly four blocks are given; a
    /// three-block list at wave 2, round 1, moveRound 1 yields false. All other steps return true
    /// without looking at the list.
    /// </summary>
    public override bool BeforeBlocksDestroy(List<Block> blocks)
    {
        if (wave == 1 && round == 1 && moveRound == 1)
        {
            return blocks.Count == 4;
        }
        if (wave == 2 && round == 1 && moveRound == 1)
        {
            return blocks.Count == 4;
        }
        if (wave == 2 && round == 1 && moveRound == 2)
        {
            return blocks.Count == 4;
        }
        return true;
    }

    /// <summary>
    /// At wave 1, round 1, moveRound 1 this returns false right away and skips the base handler.
    /// The countdown animation and OnFinishedChargingPlayerPetsAttack run later from the dialog
    /// callback instead. Setting done1 there lets the guide_msg_1.04 branch of ShowGuides run for
    /// this step. Every other step defers to the base.
    /// </summary>
    public override bool AfterBlocksDestroy()
    {
        if (wave == 1 && round == 1 && moveRound == 1)
        {
            core.chargePlayerPetsAttack();
            core._canPlay = false;
            TipsHoleMask.SharedHoleMask().HolePosition = new Vector2(-244f, -105f);
            PlayVoice("guide_msg_1.03");
            GuideDialog.ShowGuideText(Localization.Get("guide_msg_1.03"), GuideDialogPosition.Bottom, delegate
            {
                SoundManger.Instance.StopVoice();
                GuideDialog.DismissGuideText();
                UnityEngine.Object.Destroy(TipsHoleMask.SharedHoleMask().gameObject);
                core._canPlay = true;
                done1 = true;
                core.showMoveCountDownAnimation(new EventDelegate.Callback(delegate
                {
                    // round is read when the countdown callback runs, not when the dialog opened,
                    // and the coroutine is started on core rather than on this object.
                    core.StartCoroutine(core.OnFinishedChargingPlayerPetsAttack(0.5f, round));
                }));
            });
            return false;
        }
        return base.AfterBlocksDestroy();
    }

    public override void StepRound()
    {
        base.StepRound();
    }

    /// <summary>
    /// Runs the base handling first, then adds guide steps at wave 2, round 2, moveRound 2. A cast
    /// by the pet whose pet_id is "1051" disables play, shows a 90 by 90 hole at (-240, 50) and two
    /// voiced dialogs, then re-enables play and shows the skill tap finger. A cast by any other pet
    /// shows the tap finger at once.
    /// </summary>
    public override void SkillCastEnd(Pet pet)
    {
        base.SkillCastEnd(pet);
        if (wave == 2 && round == 2 && moveRound == 2)
        {
            if (pet.PetData.pet_id == "1051")
            {
                core._canPlay = false;
                TipsHoleMask.SharedHoleMask().HolePosition = new Vector2(-240f, 50f);
                TipsHoleMask.SharedHoleMask().HoleSize = new Vector2(90f, 90f);
                PlayVoice("guide_msg_2.02.1");
                GuideDialog.ShowGuideText(Localization.Get("guide_msg_2.02.1"), GuideDialogPosition.Bottom, delegate
                {
                    SoundManger.Instance.StopVoice();
                    // The mask is destroyed when the first dialog closes, so the second dialog
                    // shows without it.
                    UnityEngine.Object.Destroy(TipsHoleMask.SharedHoleMask().gameObject);
                    PlayVoice("guide_msg_2.02.2");
                    GuideDialog.ShowGuideText(Localization.Get("guide_msg_2.02.2"), GuideDialogPosition.Bottom, delegate
                    {
                        SoundManger.Instance.StopVoice();
                        GuideDialog.DismissGuideText();
                        core._canPlay = true;
                        core.showTapFingerForSkillUserGuide();
                    });
                });
            }
            else
            {
                core.showTapFingerForSkillUserGuide();
            }
        }
    }

    /// <summary>
    /// For two wave 2, round 1 steps the thunder clears a fixed set of four tiles read from the
    /// link-match tile array, ignoring blk; other steps return the base result. The cast through
    /// object lets core be treated as GameSystem_LinkMatch and throws InvalidCastException if core
    /// is another type. It runs on every call, before any step is checked.
    /// </summary>
    public override List<Block> DestroyThunder(Block blk)
    {
        Block[,] tiles = ((GameSystem_LinkMatch)(object)core)._tiles;
        List<Block> list = new List<Block>();
        if (wave == 2 && round == 1 && moveRound == 1)
        {
            list.Add(tiles[4, 4]);
            list.Add(tiles[3, 3]);
            list.Add(tiles[5, 1]);
            list.Add(tiles[2, 0]);
        }
        else if (wave == 2 && round == 1 && moveRound == 2)
        {
            list.Add(tiles[1, 2]);
            list.Add(tiles[3, 3]);
            list.Add(tiles[4, 1]);
            list.Add(tiles[6, 1]);
        }
        // An empty list means no scripted step matched, and only then is the base used.
        if (list.Count > 0)
        {
            return list;
        }
        return base.DestroyThunder(blk);
    }

    /// <summary>
    /// Calls the base GameClear, then waits for GoToRegisterScene to finish before this coroutine
    /// ends.
    /// </summary>
    public override IEnumerator GameClear()
    {
        base.GameClear();
        yield return StartCoroutine(GoToRegisterScene(""));
    }
}
