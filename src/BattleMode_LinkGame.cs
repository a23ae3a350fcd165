/*
 * Adds the shared link-match layer over BattleMode: team selection, block counters for move,
 * round, wave and battle scope, pooled particle effects and pet placement on screen. StartSystem
 * picks the team, creates the counters and pools and sets the move budget; LoadBattle then places
 * the pets. The Next* overrides step the finer counters whenever a coarser unit ends, StepRound
 * resets combo state, and subclasses change the auto, pass-round and bonus settings through the
 * virtual properties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SimpleJSON;

public abstract class BattleMode_LinkGame : BattleMode
{
    #region Extra Particles
    /// <summary>
    /// Parent objects and pools for particles, filled in PrepareEffects during StartSystem and used
    /// by the Get/Recycle pairs.
    /// </summary>
    protected GameObject panelBlockDestroy = null;
    protected ObjectPool poolBlockDestroy = null;

    protected GameObject panelAttackParticle = null;
    protected ObjectPool poolAttackParticle = null;
    #endregion

    #region COUNTERS
    [HideInInspector]
    public BlockCounter blocksThisMove;
    [HideInInspector]
    public BlockCounter blocksThisRound;
    [HideInInspector]
    public BlockCounter blocksThisWave;
    [HideInInspector]
    public BlockCounter blocksThisBattle;
    #endregion

    /// <summary>
    /// Destroy totals; created fresh in StartSystem, so they start empty for each battle.
    /// </summary>
    protected internal BlockCounter.CountSet destroyCount;
    protected internal BlockCounter.CountSet destroyRecord;

    protected internal GameObject gameExplain;

    public virtual bool EnableAutoBattle {
        get { return Config.autoEnable && battle.Meta.allowAuto; }
    }
    public virtual bool EnablePassRound {
        get { return Config.passRoundEnable; }
    }

    public virtual int StartBonusBlocks{
        get { return Config.bonusBlocks; }
    }

    public virtual int SpecialPerBlocks {
        get { return Config.specialPerBlocks; }
    }

    public virtual int SpecialPerCombo {
        get { return Config.specialPerCombo; }
    }

    public override IEnumerator StartSystem()
    {
        yield return StartCoroutine(base.StartSystem());
        // A team that is already set is kept. Otherwise explore battles use the explore team, a
        // PvP match (or a replay) its own team and all others the team at the local NormalTeamID.
        if(team == null){
            if(battle.IsExplore){
                team = MainGameController.RunningGame.exploreTeam;
            }else{
                team = battle.Meta.MyPVPTeam ?? battle.Meta.Replay_MyTeam ?? me.battleTeams[MainGameController.RunningGame.playerInfo.localSetting.NormalTeamID];
            }
        }
        // The chosen team is passed to the core whether it came from the field or from the
        // fallback above.
        core._myTeam = team;


        // All four counters are children of the block balancer's transform, so they share its
        // lifetime.
        Transform counters = core.blockBalancer.transform;
        blocksThisMove = BlockCounter.Create("Blocks in move", counters);
        blocksThisRound = BlockCounter.Create("Blocks in round", counters);
        blocksThisWave = BlockCounter.Create("Blocks in wave", counters);
        blocksThisBattle = BlockCounter.Create("Blocks in battle", counters);
        destroyCount = new BlockCounter.CountSet();
        destroyRecord = new BlockCounter.CountSet();

        // Limit and remaining moves both start at the configured default.
        core.MoveSetLimit(Config.moveDefault, false);
        core.MoveSetRemain(Config.moveDefault, false);

        PrepareEffects();
    }


    public override IEnumerator LoadBattle()
    {
        PlayerData me = MainGameController.RunningGame.playerInfo;
        yield return StartCoroutine(base.LoadBattle());
        
        // The helper teammate, when chosen, takes one more slot, e.g. four pets plus a teammate
        // gives five positions.
        int totalNumber = team.PetList.Count;
        if(me.selectedTeamateData != null){
            totalNumber++;
        }
        SetupPetsPosition(totalNumber);
    }
    
    
    /// <summary>
    /// Sets player positions for 0 to 5 pets, with any other count giving none; enemy positions are
    /// a fixed list of eight whatever the count.
    /// </summary>
    public void SetupPetsPosition(int team)
    {
        switch (team) {
        case 0:                 
            plyPos = new Vector3[0];
            break;
        case 1:
            plyPos = new Vector3[] {
                new Vector3(-190, 265, 100)
            };
            break;
        case 2:
            plyPos = new Vector3[] {
                new Vector3(-140, 297, 200), new Vector3(-170, 171, 100)
            };
            break;
        case 3:
            plyPos = new Vector3[] {
                new Vector3(-130, 250, 200), new Vector3(-210, 320, 300), new Vector3(-240, 180, 100)
            };
            break;
        case 4:
            plyPos = new Vector3[] {
                new Vector3(-100, 285, 300), new Vector3(-130, 175, 100), new Vector3(-200, 360, 400), new Vector3(-230, 250, 200)
            };
            break;
        case 5:
            plyPos = new Vector3[] {
                new Vector3(-90, 285, 400), new Vector3(-120, 175, 200), new Vector3(-200, 360, 500), new Vector3(-230, 250, 300), new Vector3(-260, 140, 100)
            };
            break;
        default:
            plyPos = new Vector3[0];
            break;
        }
        enyPos = new Vector3[] {
            new Vector3(80, 285, 400), new Vector3(110, 175, 200), 
                new Vector3(200, 360, 500), new Vector3(230, 250, 300), new Vector3(260, 140, 100),
                new Vector3(190, 265, 300), new Vector3(185, 320, 400), new Vector3(215, 160, 200)
        };
    }

    
    #region extra particles
    void PrepareEffects()
    {
        panelBlockDestroy = NGUITools.AddChild(core._panel);
        panelBlockDestroy.name = "[Group]BlockDestroyEffects";
        panelBlockDestroy.transform.localPosition = new Vector3(0, 0, -100);

        // 70 objects per pool at a 60 FPS target, otherwise 32; the same size is used for both
        // pools.
        int poolSize = Config.targetFPS60? 70: 32;
        this.poolBlockDestroy = Prefabs.gameObject.AddComponent<ObjectPool>();
        this.poolBlockDestroy.Prepare(Prefabs.blockDestroy, poolSize);

        panelAttackParticle = NGUITools.AddChild(core._top_UI);
        panelAttackParticle.name = "[Group]PlayerAttackParticles";
        this.poolAttackParticle = Prefabs.gameObject.AddComponent<ObjectPool>();
        this.poolAttackParticle.Prepare(Prefabs.attackParticle, poolSize);
    }

    /// <summary>
    /// Returns null when the pool yields nothing; otherwise the particle is moved under the attack
    /// panel, its transform reset and the core assigned before use.
    /// </summary>
    public ParticleDot GetAttackParticle()
    {
        ParticleDot obj = poolAttackParticle.Pop<ParticleDot>();
        if (obj != null) {
            obj.transform.SetParent(panelAttackParticle.transform);
            obj.transform.Reset();
            obj.core = core;
        }
        return obj;
    }
    public void RecycleAttackParticle(ParticleDot obj)
    {
        poolAttackParticle.Push(obj);
    }

    /// <summary>
    /// Same as the attack particle path, but callers get the GameObject, or null when the pool is
    /// empty.
    /// </summary>
    public GameObject GetBlockDestroyParticle()
    {
        Transform obj = poolBlockDestroy.Pop<Transform>();
        if (obj != null) {
            obj.SetParent(panelBlockDestroy.transform);
            obj.Reset();
        }
        return obj != null ? obj.gameObject : null;
    }
    public void RecycleBlockDestroyParticle(GameObject obj)
    {
        poolBlockDestroy.Push(obj.transform);
    }
    #endregion

    /// <summary>
    /// Returns this.wave after the base call, so the caller gets the value the base stored, not the
    /// argument.
    /// </summary>
    public override int SetWave(int wave) {
        base.SetWave(wave);
        ui.battleWave.wave.text = WaveString;
        return this.wave;
    }


    public override void StepRound() {
        base.StepRound();
        // Combo state is reset every round, so combos never carry across rounds.
        ComboReset(false);
        comboInRound.Clear();
    }

    public virtual bool BlockAvailable(Block blk)
    {
        // Blocks are usable only while the game is running, in the playing state and with moves
        // left.
        if (!core._gameEnd && GameState == GameState.GAME_PLAYING && moveRemain > 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Thunder levels 1, 2 and 3 remove 4, 8 and 12 blocks; any other block passes a count of 0.
    /// </summary>
    public virtual List<Block> DestroyThunder(Block blk)
    {
        var core = this.core as GameSystem_LinkMatch;

        int count = 0;
        if (blk.isThunder1()) {
            count = 4;
        } else
        if (blk.isThunder2()) {
            count = 8;
        } else
        if (blk.isThunder3()) {
            count = 12;
        }
        return core.findBlocksByThunderDestroy(blk, count);
    }

    #region Count Statistics
    public override void NextMove()
    {
        base.NextMove();
        blocksThisMove.Next(false);
    }

    /// <summary>
    /// A round end steps the round counter and the move counter; the battle counter is never
    /// stepped by these overrides.
    /// </summary>
    public override void NextRound(bool justNext)
    {
        base.NextRound(justNext);
        blocksThisRound.Next(false);

        blocksThisMove.Next(true);
    }

    /// <summary>
    /// A wave end also steps the move and round counters before the wave counter.
    /// </summary>
    public override void NextWave()
    {
        base.NextWave();
        blocksThisMove.Next(true);
        blocksThisRound.Next(true);

        blocksThisWave.Next(false);
    }
    #endregion
    public void ShowGameExplain()
    {
        GameState gameState = core._gameState;
        // The guide opens only while playing, paused or selecting a skill; it stops play until
        // HideGameExplain runs.
        if (gameState == GameState.GAME_PLAYING
            || gameState == GameState.GAME_PAUSED
            || gameState == GameState.GAME_SELECTING_SKILL) {
            core._canPlay = false;
            this.gameExplain = GameObject.Instantiate(Prefabs.gameExplain) as GameObject;
            gameExplain.transform.parent = ui.drawAfter;
            gameExplain.transform.Reset();
            gameExplain.transform.localPosition = new Vector3(0, 0, -100);
            gameExplain.GetComponent<GuidePopup>().core = this;
        }
    }

    public void HideGameExplain(){
        // Play is re-enabled even if no guide is open.
        core._canPlay = true;
        if(gameExplain != null)
        {
            GameObject.Destroy(gameExplain);
            gameExplain = null;
        }
    }

    public virtual bool ShouldDisableBoardTouch()
    {
        return false;
    }
}
