/*
 * Runs a scripted tutorial battle on top of the link-game battle mode. StartSystem marks the core
 * as a guide and loads the battle from the server through APIBattle. AnaysisBattle then builds the
 * player's team from the first wave, the enemy waves from the rest, and the story nodes. On each
 * move, NextMove lets the subclass set the board through FakeBlocks and show hints through
 * ShowGuides, using the finger and tap markers created in StartBattle. Block input is refused
 * while a story or guide dialog is up, and GoToRegisterScene ends the tutorial with a white zoom
 * and a scene load.
 */
using System.Collections;
using System.Collections.Generic;
using GameEngine_Battle;
using GameEngine_Pet;
using SimpleJSON;
using UnityEngine;

public abstract class BattleMode_Guide : BattleMode_LinkGame
{
    /// <summary>
    /// Block types handed out in order by NextDrop; once the queue is empty, NextDrop returns
    /// BlockType.NONE.
    /// </summary>
    protected Queue<BlockType> drops = new Queue<BlockType>();

    protected GameObject finger;
    protected GameObject fingerTap;
    /// <summary>
    /// When true, blocks stay usable even while a guide dialog is showing; see BlockAvailable.
    /// </summary>
    protected bool ShowGuideBlocks;

    public UISprite white;

    public GameObject skipTutorialButton;

    public override string BGM => "pro_fight.mp3";

    public override string Background => "7";
    public override bool Incredible => true;

    public override bool HasEaster => false;

    public override bool EnableAutoBattle => false;

    public override int SpecialPerBlocks => 0;

    public override int SpecialPerCombo => 0;

    public override bool HasGodAbiliy => false;

    public virtual bool DisablePetIconClick => true;

    public override IEnumerator StartSystem()
    {
        core.isGuide = true;
        Application.targetFrameRate = 60;

        // APIBattle finishes before the base setup starts, so the team, waves and stories are
        // already set when base.StartSystem runs.
        yield return StartCoroutine(APIBattle(battle.BattleId));
        yield return StartCoroutine(base.StartSystem());
        ui.btnPause.gameObject.SetActive(true);
        // Set replaces the pause button's handlers, so it opens the game explanation instead of
        // pausing.
        EventDelegate.Set(ui.btnPause.onClick, ShowGameExplain);
        ui.dropChest.widget.gameObject.SetActive(false);
        ui.dropCoins.widget.gameObject.SetActive(false);
        ui.btnSemiAuto.gameObject.SetActive(false);
        ui.btnAuto.gameObject.SetActive(false);
        ui.btnPass.gameObject.SetActive(false);
        // The coin counter is shown only for stage "1003".
        ui.dropCoins.change.transform.parent.gameObject.SetActive(battle.StageId == "1003");
    }

    public virtual IEnumerator APIBattle(string battleId)
    {
        JSONNode response = null;

        // response is always null at this point, so the request is always sent.
        if (response == null)
        {
            var wait = true;
            var request = new APIRequest("system/pet_test?battle_id=" + battleId,
                NetworkHandler.HTTP_METHOD_GET);
            request.name = battleId;
            // Both callbacks clear wait. On an error, response stays null and no battle data is
            // parsed.
            APIRequester.Instance.SendAPIRequestWithResponse(request,
                responseObject =>
                {
                    response = responseObject;
                    wait = false;
                }
                ,
                (www, apiError) =>
                {
                    wait = false;
                }
                
                ,null, 10);
            // Polls once per frame until one of the callbacks has fired.
            while (wait)
            {
                yield return null;
            }
        }

        if (response != null)
        {

            yield return StartCoroutine(AnaysisBattle(response));
        }
        
    }

    protected virtual IEnumerator AnaysisBattle(JSONNode response)
    {
        // The battle manager gets an empty BattleObject, and the player team starts from empty
        // lists that are filled below.
        GameEngine_Battle.BattleManager.PrepareBattle(new GameEngine_Battle.BattleObject(), null);
        me = MainGameController.RunningGame.playerInfo;
        team = new PlayerBattleTeam(JSON.Parse("[]"), JSON.Parse("[]"));

        // Wave 0 holds the player's pets, not enemies. Each pet's CurrentHP and FullHP both come
        // from current_hp, so a pet with 1200 starts at 1200/1200.
        foreach (JSONNode p in response["waves"][0]["pets"].AsArray)
        {
            var pet = new PetSerializedData_v2(p);
            int fullHp = p["current_hp"].AsInt;
            pet.CurrentHP.Value = fullHp;
            pet.FullHP.Value = fullHp;
            pet.Attack.Value = p["current_atk"].AsInt;
            pet.RecoveryHP.Value = p["current_rhp"].AsInt;
            team.PetList.Add(pet);
        }

        List<BattleWave> waves = new List<BattleWave>();
        // Starting at index 1 skips the player wave, so a response with 4 waves gives the battle
        // 3.
        for (int i = 1; i < response["waves"].Count; i++)
        {
            BattleWave wave = new BattleWave(response["waves"][i]);
            waves.Add(wave);
        }

        battle.Waves = waves;
        if (response != null)
        {
            if (response["pre_story"] != null)
            {
                core.preStoryNode = response["pre_story"];
            }
            if (response["pre_boss_story"] != null)
            {
                core.preBossStory = response["pre_boss_story"];
            }
            if (response["post_story"] != null)
            {
                core.postStoryNode = response["post_story"];
            }
            if (response["post_settlement_story"] != null)
            {
                core.postBattleStory = response["post_settlement_story"];
            }
            // A story id is looked up only when no inline story node filled that slot, so inline
            // stories take priority.
            if (core.preStoryNode == null && response["pre_story_id"] != null)
            {
                core.preStoryNode = BattleManager.FindStory(response["pre_story_id"].AsInt);
            }

            if (core.preBossStory == null && response["pre_boss_story_id"] != null)
            {
                core.preBossStory = BattleManager.FindStory(response["pre_boss_story_id"].AsInt);
            }

            if (core.postStoryNode == null && response["post_story_id"] != null)
            {
                core.postStoryNode = BattleManager.FindStory(response["post_story_id"].AsInt);
            }

            if (core.postBattleStory == null && response["post_settlement_story_id"] != null)
            {
                core.postBattleStory = BattleManager.FindStory(response["post_settlement_story_id"].AsInt);
            }
        }
        yield return null;

    }

    public override IEnumerator StartBattle()
    {

        yield return StartCoroutine(base.StartBattle());

        // The counters reset after the base setup so that the first StepRound brings them to 1.
        round.Value = 0;
        roundTotal.Value = 0;

        finger = Instantiate(Prefabs.guideFinger) as GameObject;
        // Both markers live under core._drawAfter and stay hidden until a guide shows them.
        finger.transform.parent = core._drawAfter.transform;
        finger.transform.Reset();
        finger.SetActive(false);

        fingerTap = Instantiate(Prefabs.guideTap) as GameObject;
        fingerTap.transform.parent = core._drawAfter.transform;
        fingerTap.transform.Reset();
        fingerTap.SetActive(false);
    }


    public override IEnumerator LoadBattle()
    {
        yield return StartCoroutine(base.LoadBattle());
        // Sets the opening board for wave 0, round 0, move 0.
        FakeBlocks(0, 0, 0);
    }

    protected GodSerializedData ReadGodData(JSONNode node)
    {
        GodSerializedData god = new GodSerializedData(node);
        // Each stat is overwritten only when the node carries it; otherwise the value from the
        // GodSerializedData constructor stays.
        if (node["current_hp"] != null) god.CurrentHP.Value = node["current_hp"].AsInt;
        if (node["current_atk"] != null) god.Attack.Value = node["current_atk"].AsInt;
        if (node["current_rhp"] != null) god.RecoveryHP.Value = node["current_rhp"].AsInt;
        return god;
    }

    internal abstract void FakeBlocks(int wave, int round, int moveRound);

    internal abstract void ShowGuides(int wave, int round, int moveRound);

    public override void StepRound()
    {
        // On the first step of a battle, the tutorial mask is removed, play is enabled and the
        // round counters go from 0 to 1 before the first move. Later steps go through
        // core.nextRound.
        if (justBattleIn)
        {

            ChapterMap_UserGuide.RemoveBlackTutorialMask();
            core._canPlay = true;
            core.StepFirstRound();
            round++;
            roundTotal++;
            NextMove();
        }
        else
        {
            core.nextRound();
        }
    }

    public override void NextMove()
    {
        base.NextMove();
        // After the base move handling, the subclass sets the board and then shows hints for the
        // current wave, round and move.
        FakeBlocks(wave, round, moveRound);

        ShowGuides(wave, round, moveRound);
    }

    public override void NextWave()
    {
        // Resetting round before advancing makes each wave's scripted rounds count from 0 again.
        round.Value = 0;
        SetWave(wave + 1);
    }

    public void ShowFinger(string animation)
    {
        // Outside GAME_PLAYING the call does nothing, so no finger is shown during other states.
        if (core._gameState == global::GameState.GAME_PLAYING)
        {
            finger.SetActive(true);
            finger.GetComponent<Animator>().Play(animation);
        }
    }

    public void HideFinger()
    {
        finger.SetActive(false);
    }

    public void GuideSkill(Pet pet)
    {
        GuideSkill(pet.battleIcon.transform);
    }

    public void GuideSkill(Transform trans)
    {
        fingerTap.SetActive(true);
        // Parenting the tap marker to the target makes it follow the icon. HideGuideSkill moves it
        // back under _drawAfter.
        fingerTap.transform.parent = trans;
        fingerTap.transform.Reset();
    }


    public void HideGuideSkill()
    {
        fingerTap.transform.parent = core._drawAfter.transform;
        fingerTap.SetActive(false);
    }


    public override bool BlockAvailable(Block blk)
    {

        // Blocks are refused while a story plays, and while a guide dialog shows unless
        // ShowGuideBlocks is set.
        if (StoryPlayer.isShow)
        {
            return false;
        }

        if (GuideDialog.IsShowing && !ShowGuideBlocks)
        {
            return false;
        }

        return base.BlockAvailable(blk);
    }

    internal virtual BlockType NextDrop()
    {
        if (drops.Count > 0)
        {
            return drops.Dequeue();
        }
        return BlockType.NONE;
    }

    public override bool AfterBlocksDestroy()
    {
        // Destroying blocks, like casting a skill, hides the finger hint.
        HideFinger();
        return base.AfterBlocksDestroy();
    }

    public override void SkillCast(Pet pet)
    {
        base.SkillCast(pet);
        HideFinger();
    }

    protected internal void PlayVoice(string key)
    {
    }

    public IEnumerator GoToRegisterScene(string cause = "")
    {
        var eof = new WaitForEndOfFrame();

        // Waits until the first player pet has finished its dying animation before starting the
        // transition.
        var pet = core._playerPets.First();
        while (pet != null && pet.isDyingAnimating)
        {
            yield return eof;
        }

        white.gameObject.SetActive(true);
        white.alpha = 1;
        white.transform.localScale = Vector3.one * 0.01f;
        // The white sprite starts fully opaque and grows from 0.01 to 80 times its size over one
        // second.
        TweenScale.Begin(white.gameObject, 1, Vector3.one * 80);

        Hashtable ht2 = new Hashtable();
        // Logs the tutorial end step to GuideLog with no response handler, so the flow does not
        // wait for the reply.
        ht2["action"] = "tutorial-step";
        ht2["data"] = "993-end";
        APIRequest.APICall(APIPath.GuideLog, NetworkHandler.HTTP_METHOD_POST, ht2, null);
        // The story map plays the battle's post-settlement story once it shows.
        MainGameController.postBattleStory = core.postBattleStory;

        // The two-second wait lets the one-second scale tween finish before RegisterScene loads.
        yield return new WaitForSeconds(2);

        yield return Application.LoadLevelAsync("RegisterScene");
    }
}
