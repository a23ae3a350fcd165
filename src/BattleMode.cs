using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameEngine_Battle;

/// <summary>
/// Base of every battle mode. It holds the battle's counters (wave, round, move, combo), the
/// stand positions and the team, sums the team HP for the core, and runs the start of a battle
/// (StartSystem, LoadBattle, StartBattle). The core (CoreGameSystem) drives it.
/// </summary>
public abstract class BattleMode : MonoBehaviour
{
    public CoreGameSystem core;
    public BattleUI ui;
    public BattlePrefabs Prefabs;

    [HideInInspector]
    public BattleObject battle;
    [HideInInspector]
    public PlayerBattleTeam team;
    protected PlayerData me;

    #region counters
    public SecretInt wave = 0;
    public SecretInt waveTotal = 0;
    public SecretInt round = 0;
    public SecretInt roundTotal = 0;
    public SecretInt moveRound = 0;
    public SecretInt moveTotal = 0;
    public SecretInt actionTotal = 0;
    public SecretInt combo = 0;
    public SecretInt comboHighest = 0;
    /// <summary>Zero means no limit.</summary>
    public SecretInt roundLimit = 0;
    public SecretInt damageInBattle = 0;
    public List<int> comboInRound = new List<int>();
    #endregion

    public bool justBattleIn = true;
    public bool justNextWave;
    public bool isEasterRound;

    protected Vector3[] plyPos = new Vector3[0];
    protected Vector3[] enyPos = new Vector3[0];

    protected readonly WaitForEndOfFrame eof = new WaitForEndOfFrame();

    // Set by ComboReset(false) at a round step; taken by the next ComboReset().
    bool comboResetPending;
    int enemyHPSet = -1;
    int enemyHPMaxSet = -1;

    public virtual string BGM { get { return "battle_1.mp3"; } }
    public virtual string Background { get { return battle != null && battle.Meta != null ? battle.Meta.BattleBgId : ""; } }
    public virtual bool Incredible { get { return false; } }
    public virtual bool HasEaster { get { return false; } }
    public virtual bool HasGodAbiliy { get { return true; } }

    public GameState GameState { get { return core._gameState; } }

    protected int moveRemain { get { return core.MoveGetRemain(); } }

    /// <summary>"wave/total", also the key of each wave's enemy log.</summary>
    public string WaveString { get { return string.Format("{0}/{1}", (int)wave, (int)waveTotal); } }

    #region flow
    public virtual IEnumerator StartSystem()
    {
        me = MainGameController.RunningGame.playerInfo;
        if (battle == null)
            battle = BattleManager.GetCurrentBattle();
        if (battle != null && battle.Meta != null)
            waveTotal = battle.Meta.Waves.Count;
        yield return null;
    }

    public virtual IEnumerator LoadBattle()
    {
        yield return null;
    }

    public virtual IEnumerator StartBattle()
    {
        justBattleIn = true;
        yield return null;
    }

    public virtual IEnumerator GameClear()
    {
        yield return null;
    }

    public virtual int SetWave(int wave)
    {
        this.wave = wave;
        justNextWave = true;
        return this.wave;
    }

    /// <summary>The first step counts round 1 and starts its first move; later steps hand over to the core.</summary>
    public virtual void StepRound()
    {
        if (justBattleIn) {
            core.StepFirstRound();
            round++;
            roundTotal++;
            NextMove();
        } else {
            core.nextRound();
        }
    }

    /// <summary>
    /// A move begins. moveRound counts the moves spent in this round (the core's MoveUsed), so it
    /// is 0 during the round's first move, as the first-move buffs and the guide's steps read it.
    /// </summary>
    public virtual void NextMove()
    {
        moveTotal++;
        actionTotal++;
    }

    public virtual void NextRound(bool justNext)
    {
        round++;
        roundTotal++;
        moveRound = 0;
        if (!justNext)
            NextMove();
    }

    public virtual void NextWave()
    {
        SetWave(wave + 1);
        round = 0;
        moveRound = 0;
    }

    public virtual bool BeforeBlocksDestroy(List<Block> blocks)
    {
        return true;
    }

    /// <summary>False stops the core's turn after a link was destroyed.</summary>
    public virtual bool AfterBlocksDestroy()
    {
        justNextWave = false;
        return true;
    }

    public virtual void SkillCast(Pet pet)
    {
        actionTotal++;
    }

    public virtual void SkillCastEnd(Pet pet)
    {
    }

    public virtual bool IsOverRoundLimit()
    {
        return roundLimit > 0 && roundTotal > roundLimit;
    }

    public virtual bool LostIfOverRoundLimit()
    {
        return IsOverRoundLimit();
    }

    public bool IsAllWaveClear()
    {
        return wave > waveTotal || (wave == waveTotal && IsEnemyDead);
    }

    /// <summary>ComboReset(false) asks for a reset at the next link; ComboReset() takes that request.</summary>
    public virtual bool ComboReset(bool take = true)
    {
        if (!take) {
            comboResetPending = true;
            return true;
        }
        bool reset = comboResetPending;
        comboResetPending = false;
        return reset;
    }
    #endregion

    #region HP
    static IEnumerable<Pet> Alive(List<Pet> pets)
    {
        if (pets == null)
            yield break;
        foreach (Pet p in pets) {
            if (p != null && !p.IsDead())
                yield return p;
        }
    }

    public virtual int GetPlayerHP(bool withBuff = false)
    {
        float hp = 0;
        foreach (Pet p in Alive(core._playerPets))
            hp += p.GetHP();
        return Mathf.FloorToInt(hp);
    }

    public virtual int GetPlayerHPMax(bool withBuff = true)
    {
        float hp = 0;
        if (core._playerPets != null) {
            foreach (Pet p in core._playerPets) {
                if (p != null)
                    hp += p.GetMaxHP(withBuff);
            }
        }
        return Mathf.FloorToInt(hp);
    }

    public int PlayerHP { get { return GetPlayerHP(false); } }

    /// <summary>Sets every player pet to percent (0..1) of its max HP; 0 kills the team.</summary>
    public virtual void SetPlayerHP(float percent)
    {
        if (core._playerPets == null)
            return;
        foreach (Pet p in core._playerPets) {
            if (p != null)
                p.setHP(Mathf.Floor(p.GetMaxHP(true) * Mathf.Clamp01(percent)));
        }
    }

    public virtual int GetEnemyHP()
    {
        if (core._enemyPets == null || core._enemyPets.Count == 0)
            return Mathf.Max(enemyHPSet, 0);
        float hp = 0;
        foreach (Pet p in Alive(core._enemyPets))
            hp += p.GetHP();
        return Mathf.FloorToInt(hp);
    }

    public virtual int GetEnemyHPMax(bool withBuff = true)
    {
        if (enemyHPMaxSet >= 0)
            return enemyHPMaxSet;
        float hp = 0;
        if (core._enemyPets != null) {
            foreach (Pet p in core._enemyPets) {
                if (p != null)
                    hp += p.GetMaxHP(withBuff);
            }
        }
        return Mathf.FloorToInt(hp);
    }

    /// <summary>Records the enemy team's HP; asMax also makes it the wave's max HP.</summary>
    public virtual void SetEnemyHP(int hp, bool asMax)
    {
        enemyHPSet = hp;
        if (asMax)
            enemyHPMaxSet = hp;
    }

    public float GetPlayerPercent()
    {
        int max = GetPlayerHPMax(true);
        return max <= 0 ? 0f : (float)GetPlayerHP(false) / max;
    }

    public float GetEnemyPercent()
    {
        int max = GetEnemyHPMax(true);
        return max <= 0 ? 0f : (float)GetEnemyHP() / max;
    }

    public bool IsPlayerDead {
        get {
            foreach (Pet p in Alive(core._playerPets))
                return false;
            return true;
        }
    }

    public bool IsEnemyDead {
        get {
            foreach (Pet p in Alive(core._enemyPets))
                return false;
            return true;
        }
    }
    #endregion

    public Vector3 GetPlayerPosition(int index)
    {
        return index >= 0 && index < plyPos.Length ? plyPos[index] : Vector3.zero;
    }

    public Vector3 GetEnemyPosition(int index)
    {
        if (enyPos == null || index < 0 || index >= enyPos.Length)
            return Vector3.zero;
        return enyPos[index];
    }
}
