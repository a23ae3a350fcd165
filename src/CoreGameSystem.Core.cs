/*
 * The state and the shared helpers of the battle core: the battle mode and its flags, both teams
 * and the gods, the 7x5 rune board (_tiles) with the selected link (_stackBlock), the move count,
 * the game state machine, the deterministic random table (_arcR), team queries (GetTeam,
 * GetHP, GetAllBuffs), target finders (SC_*), the EffectProperty slot readers (PP_Where*),
 * the skill condition checks (SCC*), damage/heal application and the co-op state that the
 * link-match and co-op layers build on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameEngine_Battle;
using GameEngine_Pet;
using GameEngine_Pet.Skill;
using SimpleJSON;
using UnityEngine;

public partial class CoreGameSystem : MonoBehaviour
{
    #region Constants
    /// <summary>Faction ids of skill data (slot F).</summary>
    public static class FactionTarget
    {
        public const int Ally = 1;
        public const int Enemy = 2;
    }

    /// <summary>Characteristic ids of skill data (slot M): which pets of the faction.</summary>
    public static class CharacteristicTarget
    {
        public const int Self = 1;
        public const int All = 2;
        public const int Random = 3;
        public const int LowestHP = 4;
        public const int Others = 5;
    }

    public static class ECoreGameComp
    {
        public const float PLAYER_PET_GRID_CHILD_X_POS = 106f;
        public static readonly Vector3 PLAYER_PET_GRID_TWEEN_START_POS = new Vector3(0f, -300f, 0f);
    }

    public const int EnemyBlock_Death_PlayAnimationTrackIndex = 1;
    public const int BOARD_WIDTH = ECoreGame.GAME_TILE_COLUMN;
    public const int BOARD_HEIGHT = ECoreGame.GAME_TILE_ROW;
    #endregion

    #region Nested helpers
    /// <summary>The rune board object: block positions, appended objects and the flash cycle.</summary>
    public class BoardBlocks
    {
        public CoreGameSystem core;
        public BlockAppendage appendage;
        public FlashCycle flashing;
        public float cellWidth = 100f;
        public float cellHeight = 100f;

        private int[,] grouped;

        public BoardBlocks(CoreGameSystem core)
        {
            this.core = core;
        }

        /// <summary>Every cell holds a block and none is still dropping or animating.</summary>
        public bool IsReady()
        {
            if (core._tiles == null)
                return false;
            foreach (Block b in core._tiles)
                if (b == null || !b.dropFin || b.isAnimation())
                    return false;
            return true;
        }

        /// <summary>The board differs from the one last grouped (or none was grouped yet).</summary>
        public bool AnyChange()
        {
            if (core._tiles == null)
                return false;
            if (grouped == null || grouped.GetLength(0) != core._tiles.GetLength(0) || grouped.GetLength(1) != core._tiles.GetLength(1))
                return true;
            for (int x = 0; x < grouped.GetLength(0); x++)
                for (int y = 0; y < grouped.GetLength(1); y++)
                    if (grouped[x, y] != TypeAt(x, y))
                        return true;
            return false;
        }

        /// <summary>Takes the board as it is now as the one the auto play thinks on.</summary>
        public void Grouping()
        {
            if (core._tiles == null)
                return;
            grouped = new int[core._tiles.GetLength(0), core._tiles.GetLength(1)];
            for (int x = 0; x < grouped.GetLength(0); x++)
                for (int y = 0; y < grouped.GetLength(1); y++)
                    grouped[x, y] = TypeAt(x, y);
        }

        private int TypeAt(int x, int y)
        {
            Block b = core._tiles[x, y];
            return b != null ? b._type : -1;
        }

        /// <summary>Local position of cell (x, y), the board centred on 0 and row 0 at the bottom.</summary>
        public Vector3 GetPosition(int x, int y)
        {
            float w = core._tiles != null ? core._tiles.GetLength(0) : BOARD_WIDTH;
            float h = core._tiles != null ? core._tiles.GetLength(1) : BOARD_HEIGHT;
            return new Vector3((x - (w - 1) / 2f) * cellWidth, (y - (h - 1) / 2f) * cellHeight, 0f);
        }

        /// <summary>One colour block drawn from the random table, or null.</summary>
        public Block GetBasic()
        {
            var list = new List<Block>(GetBasic(BOARD_WIDTH * BOARD_HEIGHT, true));
            if (list.Count == 0)
                return null;
            return list[core._arcR.Next(list.Count, RandomTable.RT_KEY_SWAPBLOCK)];
        }

        /// <summary>Up to count colour blocks on the board (optionally only unlocked ones), in board order.</summary>
        public IEnumerable<Block> GetBasic(int count, bool unlockedOnly)
        {
            var list = new List<Block>();
            if (core._tiles == null)
                return list;
            foreach (Block b in core._tiles)
            {
                if (b == null || b._type < (int)BlockType.COLOR_RED || b._type > (int)BlockType.COLOR_DARK)
                    continue;
                if (unlockedOnly && appendage != null && appendage.GetLocker(b) != null)
                    continue;
                list.Add(b);
                if (list.Count >= count)
                    break;
            }
            return list;
        }
    }

    /// <summary>Cycles a highlight over the board's blocks while the player may link.</summary>
    public class FlashCycle : MonoBehaviour
    {
        public bool cycling;
        public void StartCycle() { cycling = true; }
        public void StopCycle() { cycling = false; }
    }

    /// <summary>The combo counter on the board: counts up per linked step and fades out.</summary>
    public class ComboDisplay : MonoBehaviour
    {
        public UILabel label;
        public bool selfFadeout = true;
        public int count;

        public void Add(int n = 1)
        {
            count += n;
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);
            if (label != null)
                label.text = count.ToString();
        }

        /// <summary>Shows the counter at combo (from 2 upward).</summary>
        public void Show(int combo)
        {
            count = 0;
            Add(combo);
        }

        public void Hide(bool immediately, int combo = 0)
        {
            count = 0;
            if (label != null)
                label.text = combo > 0 ? combo.ToString() : string.Empty;
            if (immediately || selfFadeout)
                gameObject.SetActive(false);
        }
    }

    /// <summary>Log of one round: the combos made and each side's HP at its start.</summary>
    public class BattleRoundWriter : BattleWriter
    {
        public class HPMark : BattleWriter
        {
            public List<float> hp = new List<float>();
            public void MarkHP(CoreGameSystem core, List<Pet> pets)
            {
                hp.Clear();
                if (pets != null)
                    foreach (Pet p in pets)
                        hp.Add(p != null ? p.GetHP() : 0f);
            }
            public override JSONNode Write()
            {
                var node = base.Write();
                node["hp"] = GetJSON(hp);
                return node;
            }
        }

        public class Side
        {
            public HPMark @base = new HPMark();
        }

        public class IntList
        {
            public List<int> list = new List<int>();
        }

        public Side player;
        public Side enemy;
        public IntList combo;

        public override void Reset()
        {
            base.Reset();
            player = new Side();
            enemy = new Side();
            combo = new IntList();
        }

        public override JSONNode Write()
        {
            var node = base.Write();
            node["player"] = player.@base.Write();
            node["enemy"] = enemy.@base.Write();
            node["combo"] = GetJSON(combo.list);
            return node;
        }
    }
    #endregion

    #region Scene links
    [Header("Core Links")]
    public BattleUI ui;
    public GameObject _board;
    public GameObject _panel;
    public GameObject _top_UI;
    public GameObject _top_field;
    public GameObject _drawAfter;
    public UIWidget _boardMask;
    public UIGrid _playerPetsGrid;
    public GameObject _PetHoldEnemys;
    public GameObject groupBlocks;
    public Transform transBlocks;
    public ComboDisplay _combo;
    public ComboDisplay _hitCombo_UI;
    public StrategyBall godball;
    public BlockBalancer blockBalancer;
    public MessagerControllerPanel chatMessager;
    public GameObject swapTips;

    [Header("Prefabs")]
    public GameObject[] _blocksPrefab = new GameObject[0];
    public GameObject _lineDestroyEffectPrefab;
    public GameObject _bombDestroyEffectPrefab;
    public GameObject _bombDestroyEffectPrefab_lv2;
    public GameObject _bombDestroyEffectPrefab_lv3;
    public GameObject prefabGrimReaper;
    public GameObject prefabPassivefEffect;
    public GameObject prefabTargetMarker;
    [SerializeField] private GameObject _prefabDamageLabel;

    /// <summary>The floating damage number (a UILabel with FlyDamage); loaded when not set.</summary>
    public GameObject prefabDamageLabel
    {
        get
        {
            if (_prefabDamageLabel == null)
                _prefabDamageLabel = Resources.Load<GameObject>("Prefabs/Battle/DamageText");
            return _prefabDamageLabel;
        }
    }
    public Vector3 petScale = Vector3.one;
    #endregion

    #region Modes
    public BattleMode currentMode;
    public BattleMode_LinkGame modeLinkGame;
    public BattleMode_Normal modeNormal;
    public BattleMode_GuildBoss modeGuildBoss;
    public BattleMode_Guide modeTutorialGuide;

    public BattleMode Mode { get { return currentMode; } }

    public BattleObject _currentBattle;
    public PlayerBattleTeam _myTeam;
    public List<BattleWave> _waves = new List<BattleWave>();

    public bool isGuide;
    public bool isJoined;
    public bool m_IsQuickPVPMode;
    public bool m_PlaySndPVPMode;
    public bool IsDeathMatch { get; set; }
    public bool IsSubspaceBoss { get; set; }

    public bool IsPVPBattle { get { return _currentBattle != null && _currentBattle.IsPVPBattle; } }
    public bool IsPVP { get { return IsPVPBattle || IsDeathMatch || (_currentBattle != null && _currentBattle.IsPVPTower); } }
    public bool IsCoopBattle { get { return this is Coop_LinkMatch; } }
    public bool IsGuildBoss { get { return currentMode != null && currentMode is BattleMode_GuildBoss; } }

    /// <summary>Picks the battle mode component on this object (GuildRaidGameCore forces the boss mode).</summary>
    protected virtual void SetGameMode()
    {
        modeLinkGame = GetComponent<BattleMode_LinkGame>();
        modeNormal = modeLinkGame as BattleMode_Normal;
        modeGuildBoss = modeLinkGame as BattleMode_GuildBoss;
        modeTutorialGuide = modeLinkGame as BattleMode_Guide;
        currentMode = modeLinkGame != null ? (BattleMode)modeLinkGame : GetComponent<BattleMode>();
        if (currentMode != null)
            currentMode.core = this;
    }

    /// <summary>Takes the waves of the battle from its meta data.</summary>
    protected virtual void SetWaveFromData()
    {
        _waves = _currentBattle != null && _currentBattle.Meta != null ? new List<BattleWave>(_currentBattle.Meta.Waves) : new List<BattleWave>();
    }
    #endregion

    #region Teams
    public List<Pet> _playerPets = new List<Pet>();
    public List<Pet> _enemyPets = new List<Pet>();
    public Pet _godPet;
    public Pet _enemyGodPet;
    public Dictionary<string, PetIconController_v2> _petIconControllers = new Dictionary<string, PetIconController_v2>();
    public bool[] petStand = new bool[5];
    public bool _isBossWave;
    public Dictionary<string, GuildBuildingItem> playerGuild;
    public Dictionary<string, GuildBuildingItem> enemyGuild;
    public Dictionary<string, int> limitedSkillRecord = new Dictionary<string, int>();
    public List<Pet> targetedPets = new List<Pet>();
    public bool canCastGodSkill = true;
    public bool reviving;
    public Dictionary<int, int> enemyMaxHP = new Dictionary<int, int>();
    public Dictionary<string, int> playerAttackCharge = new Dictionary<string, int>();

    /// <summary>The pets of the chosen sides; withGod adds each side's god.</summary>
    public List<Pet> GetTeam(bool player, bool enemy, bool withGod = false)
    {
        var team = new List<Pet>();
        if (player)
        {
            if (_playerPets != null) team.AddRange(_playerPets.Where(p => p != null));
            if (withGod && _godPet != null) team.Add(_godPet);
        }
        if (enemy)
        {
            if (_enemyPets != null) team.AddRange(_enemyPets.Where(p => p != null));
            if (withGod && _enemyGodPet != null) team.Add(_enemyGodPet);
        }
        return team;
    }

    public List<Pet> GetPlayerTeam(bool withGod = false)
    {
        return GetTeam(true, false, withGod);
    }

    public List<Pet> GetEnemyTeam(bool withGod = false)
    {
        return GetTeam(false, true, withGod);
    }

    /// <summary>The buffs of type T on the chosen sides and lists (gods included when withGod).</summary>
    public List<T> GetAllBuffs<T>(bool player = true, bool enemy = true, bool withAppendBuff = true, bool withPassiveSkillBuff = true, bool withFusionSkillBuff = true, bool withGod = true) where T : class
    {
        var list = new List<T>();
        foreach (Pet p in GetTeam(player, enemy, withGod))
            list.AddRange(p.GetAllBuffs<T>(withAppendBuff, withPassiveSkillBuff, withFusionSkillBuff));
        return list;
    }

    /// <summary>The HP of the pet's side: one shared pool in this game (the team HP).</summary>
    public void GetHP(Pet pet, out int hp, out int hpMax)
    {
        float h, m;
        GetHP(pet, out h, out m);
        hp = Mathf.FloorToInt(h);
        hpMax = Mathf.FloorToInt(m);
    }

    public void GetHP(Pet pet, out float hp, out float hpMax)
    {
        if (pet != null && pet.IsEnemy && currentMode != null)
        {
            hp = currentMode.GetEnemyHP();
            hpMax = currentMode.GetEnemyHPMax(true);
        }
        else if (currentMode != null)
        {
            hp = currentMode.GetPlayerHP(true);
            hpMax = currentMode.GetPlayerHPMax(true);
        }
        else
        {
            hp = pet != null ? pet.GetHP() : 0f;
            hpMax = pet != null ? pet.GetMaxHP(true) : 0f;
        }
    }

    protected virtual bool checkPetAlive(PetSerializedData_v2 petData)
    {
        return petData != null;
    }

    /// <summary>Skips to the first wave that still has a live enemy; false when none is left.</summary>
    protected virtual bool checkWaveEnemyAlive(ref int waveNum, ref BattleWave wave)
    {
        while (wave != null && wave.IsAllDead() && waveNum + 1 < _waves.Count)
        {
            waveNum++;
            currentMode.wave = waveNum + 1;
            wave = _waves[waveNum];
        }
        return wave != null && !wave.IsAllDead();
    }

    /// <summary>Adds a pet to its side's HP totals (GuildRaidGameCore counts the boss differently).</summary>
    protected virtual void TeamHPCalculate(Pet pet, ref float petHP, ref float petMaxHP, ref float teamHP, ref float teamMaxHP)
    {
        teamHP += petHP;
        teamMaxHP += petMaxHP;
    }

    protected virtual void GameModeExtraAbility(ref Pet pet)
    {
    }

    protected void clearEnemyPets()
    {
        if (_enemyPets != null)
            foreach (Pet p in _enemyPets)
                if (p != null)
                    Destroy(p.gameObject);
        _enemyPets = new List<Pet>();
        if (_enemyGodPet != null)
            Destroy(_enemyGodPet.gameObject);
        _enemyGodPet = null;
    }

    protected void initEnemyPetHolder()
    {
        if (_PetHoldEnemys == null)
        {
            _PetHoldEnemys = new GameObject("PetHoldEnemys");
            _PetHoldEnemys.transform.SetParent(transform, false);
        }
        for (int i = 0; i < petStand.Length; i++)
            petStand[i] = false;
    }

    /// <summary>Builds a battle panel for a pet from the PetPanel prefab and hands it over.</summary>
    protected void createPetPanelObject(PetSerializedData_v2 petData, bool isGod, Action<PetPanel> onCreated)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/Battle/PetPanel");
        GameObject go = prefab != null ? Instantiate(prefab) : new GameObject("PetPanel");
        go.name = petData != null ? "Pet_" + petData.SerialId : "PetPanel";
        PetPanel panel = go.GetComponent<PetPanel>() ?? go.AddComponent<PetPanel>();
        if (onCreated != null)
            onCreated(panel);
    }

    protected void createGodPanelObject(GodSerializedData godData, bool isEnemy, Action<PetPanel> onCreated)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/Battle/GodPanel");
        GameObject go = prefab != null ? Instantiate(prefab) : new GameObject("GodPanel");
        go.name = isEnemy ? "EnemyGod" : "God";
        PetPanel panel = go.GetComponent<PetPanel>() ?? go.AddComponent<PetPanel>();
        if (onCreated != null)
            onCreated(panel);
    }

    public void SetPlayerAttackCharge(string serialId, int charge)
    {
        playerAttackCharge[serialId] = charge;
    }

    /// <summary>Fills every player pet's attack charge (the guide uses it to show a full attack).</summary>
    public void chargePlayerPetsAttack()
    {
        foreach (Pet p in GetPlayerTeam())
            if (p.PetData != null)
                playerAttackCharge[p.PetData.SerialId] = Mathf.Max(1, (int)p.AttackCD);
    }
    #endregion

    #region Game state
    public GameState _gameState = GameState.GAME_ENTRY;
    public bool _canPlay;
    public bool _gameEnd;
    public bool isInitBattle;
    public bool isBossEntry;
    public bool allMissionDone;
    public bool allEnemyDead;
    public bool checkAllEnemyDead;
    public bool playingSkill;
    public bool showAlertDisconnect;
    public UIAlert showMsgBox;
    public SkillAlert _skillAlert;
    public PetBattleDetailPopup _petBattleDetailPopup;
    public bool _petCanCastSkill;
    public bool canSelectTarget;
    public bool debugKill;
    public bool _skillOnBoard;
    public float _pShakeRange;
    public float _pShakingScreen;
    public float _fShakeRange;
    public int chainAttackTargetIndex;
    public JSONNode gameLog = new JSONClass();
    public JSONNode waveEnyLog = new JSONClass();
    public JSONArray affectLog;
    public BattleRoundWriter RoundWriter = new BattleRoundWriter();
    public JSONNode preStoryNode;
    public JSONNode postStoryNode;
    public JSONNode preBossStory;
    public JSONNode postBattleStory;
    public RandomTable _arcR = new RandomTable(string.Empty);

    protected Coroutine coAttack;
    protected Coroutine coNextWave;
    protected Coroutine coRefillBlocks;
    protected Coroutine coSwapSim;

    /// <summary>Moves to state; false when the battle has ended and only GAME_END/RESULT may follow.</summary>
    internal virtual bool changeGameState(GameState state)
    {
        if (_gameEnd && state != GameState.GAME_END && state != GameState.GAME_RESULT && state != GameState.GAME_RESULT_SCORE_SUMMARY)
            return false;
        _gameState = state;
        return true;
    }

    /// <summary>Builds the battle: mode, waves, board pool, then hands the flow to the mode.</summary>
    protected virtual IEnumerator Start()
    {
        SetGameMode();
        if (currentMode != null)
        {
            if (currentMode.battle != null)
                _currentBattle = currentMode.battle;
            if (currentMode.ui != null && ui == null)
                ui = currentMode.ui;
        }
        if (_currentBattle != null && _currentBattle.Meta != null && !string.IsNullOrEmpty(_currentBattle.Meta.pvpSeed))
            _arcR = new RandomTable(_currentBattle.Meta.pvpSeed);
        else if (_currentBattle != null && _currentBattle.Meta != null)
            _arcR = new RandomTable(_currentBattle.Meta.BattleLogId);
        if (blocks == null)
            blocks = new BoardBlocks(this);
        SetWaveFromData();
        RoundWriter.Reset();
        isInitBattle = true;
        yield return StartCoroutine(InitPool());
        if (currentMode != null)
            yield return StartCoroutine(currentMode.StartSystem());
        isInitBattle = false;
    }

    public virtual void Update()
    {
        if (_gameEnd || currentMode == null)
            return;
        if (_gameState == GameState.GAME_PLAYING && !_canPlay && !isBossEntry && !playingSkill)
            _canPlay = true;
    }

    protected virtual IEnumerator InitPool()
    {
        if (_tiles == null)
            _tiles = new Block[BOARD_WIDTH, BOARD_HEIGHT];
        yield break;
    }

    /// <summary>First round of the battle: moves reset, passive skills and the board come alive.</summary>
    protected internal virtual void StepFirstRound()
    {
        MoveSetRemain(moveLimit, false);
        BuffsMoveStart();
        changeGameState(GameState.GAME_PLAYING);
        _canPlay = true;
        checkPlayerPetsSkillReady();
    }

    /// <summary>
    /// A new round (the mode's StepRound after the first): turn counters go down, the ending round's
    /// buffs tick, then the mode counts the new round and starts its first move (a guide may lock
    /// play again for its dialog) before that move's buffs start.
    /// </summary>
    public virtual void nextRound()
    {
        decreaseTurn();
        descreaseEnemyPetsSkillTurn();
        roundEnd((int)currentMode.round);
        MoveSetRemain(moveLimit, false);
        updateTurnUI();
        changeGameState(GameState.GAME_PLAYING);
        _canPlay = true;
        currentMode.NextRound(false);
        BuffsMoveStart();
    }

    protected internal virtual void decreaseTurn()
    {
        foreach (Pet p in GetEnemyTeam())
            if (p.IsAlive() && p.AttackCD > 0)
                p.AttackCD = p.AttackCD - 1;
    }

    internal virtual void descreaseEnemyPetsSkillTurn()
    {
        foreach (Pet p in GetEnemyTeam())
            if (p.IsAlive() && p.runtimeSkill.HasSkill && p.GetSkillCD() > 0)
                p.SetSkillCD(p.GetSkillCD() - 1);
    }

    /// <summary>The round's buffs tick (WhenRoundEnd) before the round log is reset for the next one.</summary>
    protected virtual void roundEnd(int roundNumber)
    {
        foreach (Status_Buff b in TickingBuffs())
            if (!b.isEnd)
                b.WhenRoundEnd();
        RemoveEndedTickingBuffs();
        RoundWriter.Reset();
        RoundWriter.player.@base.MarkHP(this, _playerPets);
        RoundWriter.enemy.@base.MarkHP(this, _enemyPets);
    }

    /// <summary>Ends the battle once a side has no HP left.</summary>
    protected virtual void hpStatusCheck()
    {
        if (currentMode == null || _gameEnd)
            return;
        if (currentMode.IsPlayerDead)
            CheckLose();
        else if (currentMode.IsEnemyDead)
            StartCoroutine(GameClear());
    }

    public void updateTurnUI()
    {
        foreach (Pet p in GetEnemyTeam())
            if (p._turnLabel != null)
                p._turnLabel.text = ((int)p.AttackCD).ToString();
    }

    protected virtual bool NeedDisablePause()
    {
        return _gameEnd || _gameState == GameState.GAME_RESULT || _gameState == GameState.GAME_END || isBossEntry;
    }

    public void OnPauseTapped()
    {
        if (NeedDisablePause() || !CoreGameHelper.CanPauseGame(_gameState))
            return;
        bool pause = _gameState != GameState.GAME_PAUSED;
        Time.timeScale = pause ? 0f : 1f;
        changeGameState(pause ? GameState.GAME_PAUSED : GameState.GAME_PLAYING);
    }

    protected virtual IEnumerator NextWave()
    {
        changeGameState(GameState.GAME_WORKING);
        currentMode.NextWave();
        yield return StartCoroutine(createEnemyPets());
        changeGameState(GameState.GAME_PLAYING);
        coNextWave = null;
    }

    /// <summary>All waves cleared: the mode's clear flow, then the result.</summary>
    internal virtual IEnumerator GameClear(bool force = false)
    {
        if (_gameEnd && !force)
            yield break;
        _gameEnd = true;
        _canPlay = false;
        changeGameState(GameState.GAME_RESULT);
        battleClearCloseAutoBattle();
        if (currentMode != null)
            yield return StartCoroutine(currentMode.GameClear());
    }

    /// <summary>The player lost (reason), with or without the easter round.</summary>
    protected IEnumerator GameOver(SocketReason reason, bool withEaster, bool forceQuit)
    {
        if (_gameEnd)
            yield break;
        _gameEnd = true;
        _canPlay = false;
        changeGameState(GameState.GAME_END);
        battleClearCloseAutoBattle();
        gameLog["lose"] = reason.ToString();
        if (forceQuit)
            initMainSceneAndUnloadCaches();
    }

    protected IEnumerator TimeoutGameOver()
    {
        yield return StartCoroutine(GameOver(SocketReason.LoseDisconnect, false, true));
    }

    public void ManualQuit(bool withEaster)
    {
        StartCoroutine(GameOver(SocketReason.LoseDisconnect, withEaster, false));
    }

    public void CheckLose()
    {
        if (!_gameEnd && currentMode != null && currentMode.IsPlayerDead && !reviving)
            StartCoroutine(GameOver(SocketReason.LoseDeath, currentMode.HasEaster, false));
    }

    protected virtual void battleClearCloseAutoBattle()
    {
    }

    protected virtual void afterBattleWin(JSONNode responseObject)
    {
        gameLog["result"] = responseObject;
    }

    protected virtual void showResultPage(JSONNode responseObject, GameObject fromObj, bool isWin)
    {
        changeGameState(GameState.GAME_RESULT_SCORE_SUMMARY);
    }

    /// <summary>Leaves the battle for the main scene and drops the battle caches.</summary>
    protected void initMainSceneAndUnloadCaches()
    {
        Time.timeScale = 1f;
        Resources.UnloadUnusedAssets();
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainGameScene");
    }

    protected void pauseAllChildrenOnGameObject(GameObject go, bool pause)
    {
        if (go == null)
            return;
        foreach (Animator a in go.GetComponentsInChildren<Animator>(true))
            a.speed = pause ? 0f : 1f;
    }

    protected virtual void SetupRestorePageID()
    {
    }

    public virtual void CheckGuildMission()
    {
    }
    #endregion

    #region Moves
    protected int moveLimit = 1;
    protected int moveRemain;
    protected int moveCount;

    public int MoveGetRemain() { return moveRemain; }
    public int MoveGetCount() { return moveCount; }

    public void MoveSetLimit(int limit, bool updateUI = true)
    {
        moveLimit = Mathf.Max(0, limit);
    }

    public void MoveSetRemain(int remain, bool updateUI = true)
    {
        moveRemain = Mathf.Max(0, remain);
    }

    /// <summary>
    /// Spends n moves (never below 0) and counts them, also in the mode's moveRound. A spent move
    /// ends (WhenMoveEnd); while moves remain the mode starts the next one (NextMove) and its buffs
    /// start (WhenMoveStart); the round's first move starts in the mode's StepRound/NextRound.
    /// </summary>
    public void MoveUsed(int n)
    {
        n = Mathf.Min(n, moveRemain);
        moveRemain -= n;
        moveCount += n;
        if (n <= 0)
            return;
        if (currentMode != null)
            currentMode.moveRound = currentMode.moveRound + n;
        foreach (Status_Buff b in TickingBuffs())
            if (!b.isEnd)
                b.WhenMoveEnd();
        RemoveEndedTickingBuffs();
        if (moveRemain > 0 && !_gameEnd)
        {
            if (currentMode != null)
                currentMode.NextMove();
            BuffsMoveStart();
        }
    }

    /// <summary>
    /// The buffs that hear moves and rounds: both sides' pets and gods (as the destroy hooks take
    /// them, fusion buffs aside), then the block-destroy triggers. A copy, so hooks may add or remove.
    /// </summary>
    protected List<Status_Buff> TickingBuffs()
    {
        var list = new List<Status_Buff>();
        foreach (Pet p in GetTeam(true, true, true))
            list.AddRange(p.GetAllBuffs<Status_Buff>(withAppendBuff: true, withPassiveSkillBuff: true, withFusionSkillBuff: false));
        list.AddRange(GetAllBlockDestroyBuffs().Cast<Status_Buff>());
        return list;
    }

    protected void BuffsMoveStart()
    {
        foreach (Status_Buff b in TickingBuffs())
            if (!b.isEnd)
                b.WhenMoveStart();
    }

    /// <summary>Buffs that ran out are taken off, as Pet.RemoveEndedBuffs does for a pet.</summary>
    protected void RemoveEndedTickingBuffs()
    {
        foreach (Pet p in GetTeam(true, true, true))
            p.RemoveEndedBuffs();
        blockDestroyActives.RemoveAll(b => b.isEnd);
        blockDestroyPassive.RemoveAll(b => b.isEnd && !b.dontRemove);
    }
    #endregion

    #region Board
    public Block[,] _tiles;
    public BoardBlocks blocks;
    public List<Block> _stackBlock = new List<Block>();
    public List<Block> _triggerredSpecialBlocks = new List<Block>();
    public List<BlockType> _pushingNewSpeialBlocks = new List<BlockType>();
    public Dictionary<int, Queue<GameObject>> poolBlocks = new Dictionary<int, Queue<GameObject>>();
    public List<BlockDestroyTrigger> blockDestroyPassive = new List<BlockDestroyTrigger>();
    public List<BlockDestroyTrigger> blockDestroyActives = new List<BlockDestroyTrigger>();
    public BlockItemGroup _currentSpecialBlockGroup = BlockItemGroup.SBG_UNKNOWN;
    public BlockAvailableMode selectedBlockMode = BlockAvailableMode.DisplayAll;
    public BlockType selectedBlockType = BlockType.ANY_COLOR;
    public BlockType swapToBlockType = BlockType.NONE;
    public int swapCount;
    public bool refillingBlocks;
    public bool isTriggerCombo;
    public bool isSwapBlock;
    public bool isPurify;
    public int purifyTarget1;
    public int purifyTarget2;
    public bool _onFinishedBlocksDropDown = true;
    public Block _lastDropDownBlock;
    public float refillTime;
    public float lastDropFinish;
    public bool couldskip;
    public float totalSpecial = 1f;
    public float skill_114;
    public bool blockReloadedOnce;
    public bool waitDMGBuff;
    public ReactiveFloat _healingPoint = new ReactiveFloat();

    /// <summary>Destroyed runes of this link by type (for the SCC conditions).</summary>
    public Dictionary<int, int> destroyedInLink = new Dictionary<int, int>();
    /// <summary>Destroyed runes of this round by type.</summary>
    public Dictionary<int, int> destroyedInRound = new Dictionary<int, int>();

    /// <summary>A float the heal-point counter listens to (Value, and reads as float).</summary>
    public class ReactiveFloat
    {
        public float Value;
        public static implicit operator float(ReactiveFloat r) { return r == null ? 0f : r.Value; }
    }

    protected int BoardW { get { return _tiles != null ? _tiles.GetLength(0) : BOARD_WIDTH; } }
    protected int BoardH { get { return _tiles != null ? _tiles.GetLength(1) : BOARD_HEIGHT; } }

    public virtual GameObject specialBlockObject(BlockType type, BlockItemGroup group, bool forceNew = false)
    {
        return pushNewSpecialBlockObjectForType(type);
    }

    /// <summary>The prefab of a special block type: its colour prefab index by family, else none.</summary>
    protected GameObject pushNewSpecialBlockObjectForType(BlockType type)
    {
        int index = (int)type % 100;
        if (_blocksPrefab != null && index >= 0 && index < _blocksPrefab.Length)
            return _blocksPrefab[index];
        return null;
    }

    /// <summary>Takes a block object of type r from the pool (or makes one) and sets it up.</summary>
    protected Block pushNewColorBlock(int r, bool checkEmpty = true)
    {
        GameObject obj = null;
        if (poolBlocks.ContainsKey(r) && poolBlocks[r].Count > 0)
            obj = poolBlocks[r].Dequeue();
        else if (_blocksPrefab != null && r >= 0 && r < _blocksPrefab.Length && _blocksPrefab[r] != null)
            obj = Instantiate(_blocksPrefab[r]);
        else
            obj = new GameObject("Block" + r);
        if (transBlocks != null)
            obj.transform.SetParent(transBlocks, false);
        obj.SetActive(true);
        Block b = obj.GetComponent<Block>() ?? obj.AddComponent<Block>();
        b._type = r;
        b.pool = r;
        return b;
    }

    /// <summary>A new block for column x at row r: a queued special block, else a drawn colour.</summary>
    protected virtual Block pushNewItem(int r, int x, bool checkEmpty = true)
    {
        int type = blockBalancer != null ? blockBalancer.NextBase() : 1 + _arcR.Next(4, RandomTable.RT_KEY_PUSHBLOCK);
        Block b = pushNewColorBlock(type, checkEmpty);
        b.SetPosition(x, r);
        if (_tiles != null && x < BoardW && r < BoardH)
            _tiles[x, r] = b;
        return b;
    }

    /// <summary>Puts newBlock in old's cell and recycles old.</summary>
    protected void replaceWithBlock(Block newBlock, Block old, bool animate, float delay, bool triggerred)
    {
        if (newBlock == null || old == null)
            return;
        newBlock.SetPosition(old.x, old.y);
        newBlock.transform.localPosition = old.transform.localPosition;
        if (_tiles != null)
            _tiles[old.x, old.y] = newBlock;
        newBlock.isTriggerred = triggerred;
        RecycleBlock(old);
    }

    protected void replaceWithSpecialBlockType(BlockType type, Block old, bool animate, float delay = 0f)
    {
        GameObject prefab = specialBlockObject(type, BlockItemGroup.SBG_UNKNOWN);
        Block b = prefab != null ? (Instantiate(prefab).GetComponent<Block>()) : pushNewColorBlock((int)type, false);
        if (b == null)
            b = pushNewColorBlock((int)type, false);
        b._type = (int)type;
        replaceWithBlock(b, old, animate, delay, false);
    }

    protected void replaceWithNewBlockType(BlockType type, Block old, bool animate, float delay, bool log)
    {
        if ((int)type >= (int)BlockType.MATCHED_1LINE)
            replaceWithSpecialBlockType(type, old, animate, delay);
        else
            replaceWithBlock(pushNewColorBlock((int)type, false), old, animate, delay, false);
    }

    /// <summary>Returns a block object to its pool.</summary>
    protected void RecycleBlock(Block b)
    {
        if (b == null)
            return;
        if (_tiles != null && b.x >= 0 && b.y >= 0 && b.x < BoardW && b.y < BoardH && _tiles[b.x, b.y] == b)
            _tiles[b.x, b.y] = null;
        b.isSeleced = false;
        b.isStacked = false;
        b.isTriggerred = false;
        if (!poolBlocks.ContainsKey(b.pool))
            poolBlocks[b.pool] = new Queue<GameObject>();
        b.gameObject.SetActive(false);
        poolBlocks[b.pool].Enqueue(b.gameObject);
    }

    /// <summary>Counts the rune and takes the block off the board.</summary>
    protected virtual void destroyBlock(Block b)
    {
        if (b == null)
            return;
        int t = b._type;
        destroyedInLink[t] = (destroyedInLink.ContainsKey(t) ? destroyedInLink[t] : 0) + 1;
        destroyedInRound[t] = (destroyedInRound.ContainsKey(t) ? destroyedInRound[t] : 0) + 1;
        RecycleBlock(b);
    }

    protected void destroyBlocks(List<Block> list, Block triggerred = null, bool callRefill = true)
    {
        destroyedInLink.Clear();
        foreach (Block b in new List<Block>(list))
            if (b != triggerred)
                destroyBlock(b);
        list.Clear();
        if (callRefill)
            FillBlocks(false);
    }

    /// <summary>Drops the blocks down each column and fills the empty cells from the top.</summary>
    protected void FillBlocks(bool instant)
    {
        if (_tiles == null)
            return;
        for (int x = 0; x < BoardW; x++)
        {
            int write = 0;
            for (int y = 0; y < BoardH; y++)
            {
                Block b = _tiles[x, y];
                if (b == null)
                    continue;
                if (write != y)
                {
                    _tiles[x, write] = b;
                    _tiles[x, y] = null;
                    b.SetPosition(x, write);
                }
                write++;
            }
            for (int y = write; y < BoardH; y++)
                pushNewItem(y, x, true);
        }
        ReassignTiles();
        refillTime = Time.time;
    }

    protected IEnumerator FillBlocksCoroutine()
    {
        refillingBlocks = true;
        FillBlocks(false);
        yield return null;
        refillingBlocks = false;
        onBlockDropDownFinished();
    }

    /// <summary>Moves every block's object to its cell's position.</summary>
    protected void ReassignTiles()
    {
        if (_tiles == null || blocks == null)
            return;
        for (int x = 0; x < BoardW; x++)
            for (int y = 0; y < BoardH; y++)
                if (_tiles[x, y] != null)
                {
                    _tiles[x, y].SetPosition(x, y);
                    _tiles[x, y].transform.localPosition = blocks.GetPosition(x, y);
                }
    }

    protected void PushIntoGroup(Block b, int x)
    {
        if (b != null && transBlocks != null)
            b.transform.SetParent(transBlocks, false);
    }

    protected virtual void onBlockDropDownFinished()
    {
        _onFinishedBlocksDropDown = true;
        lastDropFinish = Time.time;
    }

    protected bool isBlocksMoveToAnim()
    {
        if (_tiles == null)
            return false;
        foreach (Block b in _tiles)
            if (b != null && !b.dropFin)
                return true;
        return false;
    }

    /// <summary>Clears the link (and the triggered special blocks).</summary>
    public virtual void PopAll(bool withTriggerred = false)
    {
        foreach (Block b in _stackBlock)
            if (b != null)
            {
                b.isSeleced = false;
                b.isStacked = false;
            }
        _stackBlock.Clear();
        if (withTriggerred)
            _triggerredSpecialBlocks.Clear();
        _currentSpecialBlockGroup = BlockItemGroup.SBG_UNKNOWN;
    }

    protected virtual bool comboDestroy()
    {
        return _triggerredSpecialBlocks.Count > 0;
    }

    protected virtual void EndSwapBlock()
    {
        changeGameState(GameState.GAME_PLAYING);
    }

    protected virtual void CheckNoMoreMove(bool force = false)
    {
    }

    /// <summary>Draws a fresh board.</summary>
    public virtual void ReloadBlocks()
    {
        if (_tiles == null)
            return;
        for (int x = 0; x < BoardW; x++)
            for (int y = 0; y < BoardH; y++)
                if (_tiles[x, y] != null)
                    RecycleBlock(_tiles[x, y]);
        FillBlocks(true);
    }

    /// <summary>Greys out the blocks that cannot join the current link.</summary>
    protected internal virtual void displayAvailableBlocks()
    {
        if (_tiles == null)
            return;
        foreach (Block b in _tiles)
            if (b != null)
                b.CanSelect = selectedBlockMode == BlockAvailableMode.DisplayAll || b._type == (int)selectedBlockType;
    }

    /// <summary>Purifies a negative rune of type target1 or target2 (0 and 0: any) into a fresh colour.</summary>
    protected void purifyBlock(Block b, bool log, int target1, int target2)
    {
        if (b == null)
            return;
        if (target1 > 0 || target2 > 0)
            if (b._type != target1 && b._type != target2)
                return;
        int type = 1 + _arcR.Next(4, RandomTable.RT_KEY_AFFECT);
        replaceWithNewBlockType((BlockType)type, b, true, 0f, log);
    }

    public List<BlockDestroyTrigger> GetAllBlockDestroyBuffs()
    {
        var list = new List<BlockDestroyTrigger>(blockDestroyPassive);
        list.AddRange(blockDestroyActives);
        return list;
    }

    protected void AddBlockDestroyBuff(BlockDestroyTrigger buff, bool isPassive)
    {
        if (buff == null)
            return;
        // Set up against its caster, as a pet's buff is when added.
        buff.Setup(this, buff.buffCaster, isPassive);
        (isPassive ? blockDestroyPassive : blockDestroyActives).AddUnqiue(buff);
    }

    /// <summary>Ice and death blocks on the board count down and act.</summary>
    protected void checkEnemyBlocks()
    {
        if (_tiles == null)
            return;
        foreach (Block b in _tiles)
            if (b is EnemyBlock)
                ((EnemyBlock)b).CountDown();
    }

    protected Vector3 screenTo2DPoint(Vector3 screen)
    {
        Camera cam = Camera.main;
        Vector3 p = cam != null ? cam.ScreenToWorldPoint(screen) : screen;
        p.z = 0f;
        return p;
    }

    protected bool intersectNodeToPoint(GameObject node, Vector3 worldPoint)
    {
        if (node == null)
            return false;
        BoxCollider box = node.GetComponent<BoxCollider>();
        Vector3 local = node.transform.InverseTransformPoint(worldPoint);
        Vector3 size = box != null ? box.size : Vector3.zero;
        Vector3 center = box != null ? box.center : Vector3.zero;
        return Mathf.Abs(local.x - center.x) <= size.x / 2f && Mathf.Abs(local.y - center.y) <= size.y / 2f;
    }

    /// <summary>The board cell under a world point, or (-1, -1).</summary>
    protected Vector2 findIntersectBlock(Vector3 worldPoint)
    {
        if (_tiles != null)
            for (int x = 0; x < BoardW; x++)
                for (int y = 0; y < BoardH; y++)
                    if (_tiles[x, y] != null && intersectNodeToPoint(_tiles[x, y].gameObject, worldPoint))
                        return new Vector2(x, y);
        return new Vector2(-1, -1);
    }

    public void showMoveCountDownAnimation(EventDelegate.Callback done)
    {
        if (done != null)
            done();
    }

    /// <summary>
    /// The player pets' attack was charged (chargePlayerPetsAttack) in round: after delay seconds
    /// they attack, unless the battle ended or moved to another round meanwhile.
    /// </summary>
    public IEnumerator OnFinishedChargingPlayerPetsAttack(float delay, int round)
    {
        if (delay > 0f)
            yield return new WaitForSeconds(delay);
        if (_gameEnd || currentMode == null || (int)currentMode.round != round)
            yield break;
        yield return StartCoroutine(OnAttackParticleArrived());
    }

    /// <summary>The boss's entry has played: the board takes input again.</summary>
    public void BossEntryFinished()
    {
        if (!isBossEntry)
            return;
        isBossEntry = false;
        if (_gameState == GameState.GAME_PLAYING && !playingSkill)
            _canPlay = true;
        displayAvailableBlocks();
    }

    protected IEnumerator OnAttackParticleArrived()
    {
        yield return null;
        GoAttack();
    }

    /// <summary>The link is done: pets attack with what it charged.</summary>
    protected void GoAttack()
    {
        changeGameState(GameState.GAME_ATTACKING);
    }
    #endregion

    #region Rune helpers (SC_Rune*)
    /// <summary>A rune id of skill data as a board type: 1-5 colours, 51-55 the same, 6/7 any, else none.</summary>
    public BlockType SC_RuneSR(int rune)
    {
        if (rune > 50 && rune < 56)
            rune -= 50;
        if (rune >= 1 && rune <= 5)
            return (BlockType)rune;
        if (rune == 6 || rune == 7 || rune == 0)
            return BlockType.ANY_COLOR;
        return (BlockType)rune;
    }

    /// <summary>The board types a rune id accepts, and its display name.</summary>
    public List<BlockType> SC_AcceptRunes(int rune, out string desc)
    {
        var list = new List<BlockType>();
        BlockType t = SC_RuneSR(rune);
        if (t == BlockType.ANY_COLOR)
        {
            for (int i = 1; i <= 5; i++)
                list.Add((BlockType)i);
        }
        else if (rune >= 37 && rune <= 40)
        {
            for (int i = 1; i <= 4; i++)
                if (Pet.IsTargetProperty((BlockType)i, rune))
                    list.Add((BlockType)i);
        }
        else
            list.Add(t);
        desc = Block.GetRuneName(rune);
        return list;
    }

    /// <summary>The blocks of a rune on the board (99 = every block); withLevel takes its special blocks too.</summary>
    public List<Block> SC_RunesInBoard(int rune, bool withLevel = false)
    {
        var list = new List<Block>();
        if (_tiles == null)
            return list;
        string desc;
        List<BlockType> accept = rune == 99 ? null : SC_AcceptRunes(rune, out desc);
        foreach (Block b in _tiles)
        {
            if (b == null)
                continue;
            if (accept == null || accept.Contains((BlockType)b._type))
                list.Add(b);
            else if (withLevel && b._type >= 200 && b._type < 300 && accept.Contains((BlockType)(b._type % 10)))
                list.Add(b);
        }
        return list;
    }

    /// <summary>
    /// The player picks up to howMany of the blocks to turn into the type: the board enters the
    /// swap state with only those blocks selectable. False when there is nothing to pick.
    /// </summary>
    public bool SC_RuneSwap(Pet pet, List<Block> from, int howMany, BlockType to)
    {
        if (from == null || from.Count == 0 || howMany <= 0)
            return false;
        swapCount = howMany;
        swapToBlockType = to;
        isPurify = false;
        coopIsMySwap = true;
        foreach (Block b in _tiles)
            if (b != null)
                b.CanSelect = from.Contains(b);
        changeGameState(GameState.GAME_SWAP_BLOCK);
        return true;
    }

    /// <summary>Turns up to howMany of the blocks (drawn from the random table) into the type.</summary>
    public List<Block> SC_RuneSwapAuto(Pet pet, List<Block> from, int howMany, BlockType to, bool log = true)
    {
        var picked = new List<Block>();
        var pool = ShuffleList(new List<Block>(from), RandomTable.RT_KEY_AFFECT);
        foreach (Block b in pool)
        {
            if (picked.Count >= howMany)
                break;
            if (b == null || b._type == (int)to)
                continue;
            picked.Add(b);
            replaceWithNewBlockType(to, b, true, 0f, true);
        }
        return picked;
    }

    /// <summary>
    /// The player picks up to howMany of the negative runes (main or sub) to purify: the board
    /// enters the swap state in purify mode. False when there is none.
    /// </summary>
    public bool SC_RuneRemoveNegative(Pet pet, List<Block> runes, int howMany, int main, int sub)
    {
        if (runes == null || runes.Count == 0 || howMany <= 0)
            return false;
        isPurify = true;
        purifyTarget1 = main;
        purifyTarget2 = sub;
        swapCount = howMany;
        swapToBlockType = BlockType.NONE;
        coopIsMySwap = true;
        foreach (Block b in _tiles)
            if (b != null)
                b.CanSelect = runes.Contains(b);
        changeGameState(GameState.GAME_SWAP_BLOCK);
        return true;
    }

    /// <summary>Purifies up to howMany of the negative runes into fresh colours; how many changed.</summary>
    public int SC_RuneRemoveNegativeAuto(Pet pet, List<Block> runes, int howMany, int main, int sub)
    {
        int done = 0;
        foreach (Block b in new List<Block>(runes))
        {
            if (done >= howMany)
                break;
            if (b == null)
                continue;
            purifyBlock(b, true, 0, 0);
            done++;
        }
        return done;
    }

    #endregion

    #region Targets (SC_Find*)
    public bool SC_FindTypePet(Pet pet, int property)
    {
        return pet != null && Pet.IsTargetProperty(pet.GetProperty(true), property);
    }

    public bool SC_FindClanPet(Pet pet, int clan)
    {
        return pet != null && Pet.IsTargetClan(pet.GetClan() != null ? pet.GetClan().ID : 0, clan);
    }

    /// <summary>
    /// The pets a skill of pet reaches: faction (1 own side, 2 the other), characteristic
    /// (CharacteristicTarget), element and clan filters (0 any), alive ones only by default.
    /// exclude leaves those pets out.
    /// </summary>
    public List<Pet> SC_FindTargets(Pet pet, int faction, int characteristic, int property = 0, int clan = 0, bool aliveOnly = true, bool excludeSelf = false, bool withGod = false, bool withHidden = false, List<Pet> exclude = null)
    {
        bool own = faction != FactionTarget.Enemy;
        bool player = pet == null || pet.IsPlayer ? own : !own;
        var team = GetTeam(player, !player, withGod);
        var list = new List<Pet>();
        foreach (Pet p in team)
        {
            if (aliveOnly && !p.IsAlive())
                continue;
            if (!withHidden && p.IsHidden && p != pet)
                continue;
            if (excludeSelf && p == pet)
                continue;
            if (exclude != null && exclude.Contains(p))
                continue;
            if (!SC_FindTypePet(p, property) || !SC_FindClanPet(p, clan))
                continue;
            list.Add(p);
        }
        switch (characteristic)
        {
            case CharacteristicTarget.Self:
                if (own)
                    return list.Where(p => p == pet).ToList();
                return list.Take(1).ToList();
            case CharacteristicTarget.Random:
                return ShuffleList(list, RandomTable.RT_KEY_TARGET).Take(1).ToList();
            case CharacteristicTarget.LowestHP:
                return list.OrderBy(p => p.GetHP() / Mathf.Max(1f, p.GetMaxHP(true))).Take(1).ToList();
            case CharacteristicTarget.Others:
                return list.Where(p => p != pet).ToList();
        }
        return list;
    }

    /// <summary>Targets from a skill's slots: faction F0, characteristic M0, element P0, clan C0.</summary>
    public List<Pet> SC_FindTargets(Pet pet, EffectProperty_v2 pp, bool aliveOnly = true, bool excludeSelf = false, bool withGod = false)
    {
        return SC_FindTargets(pet, PP_WhereF(pp, 0, 2), PP_WhereM(pp, 0, 2), PP_WhereP(pp, 0, 0), PP_WhereC(pp, 0, 0), aliveOnly, excludeSelf, withGod);
    }

    /// <summary>Targets by attack area: the normal attack reaches one enemy, the others all of them.</summary>
    public List<Pet> SC_FindTargets(Pet pet, int faction, int characteristic, AttackAreaTiming timing)
    {
        return SC_FindTargets(pet, faction, characteristic);
    }

    public List<Pet> SC_FindEnemies(Pet pet, int faction, int characteristic)
    {
        var list = SC_FindTargets(pet, faction, characteristic);
        if (list.Count == 0)
            list = SC_FindTargets(pet, faction, CharacteristicTarget.All, 0, 0, false);
        return list;
    }

    /// <summary>A pet's ability by id: 1 attack, 2 HP, 3 recovery (withBuff counts its buffs).</summary>
    public float SC_PetAbility(Pet pet, int ability, bool withBuff = false)
    {
        if (pet == null)
            return 0f;
        switch (ability)
        {
            case 1: return pet.GetAttack(withBuff);
            case 2: return pet.GetMaxHP(withBuff);
            case 3: return pet.GetRHP(withBuff);
        }
        return 0f;
    }

    /// <summary>The list in an order drawn from the random table (seed offsets the draw).</summary>
    public List<T> ShuffleList<T>(List<T> list, string key, int seed = 0)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = (int)(((long)_arcR.Next(key, seed) + i) % (i + 1));
            T t = list[i];
            list[i] = list[j];
            list[j] = t;
        }
        return list;
    }

    public List<int> ShuffleIndex(int count, string key, int seed = 0)
    {
        var list = new List<int>();
        for (int i = 0; i < count; i++)
            list.Add(i);
        return ShuffleList(list, key, seed);
    }
    #endregion

    #region Skill slot readers (PP_Where*)
    public float PP_WhereV(EffectProperty_v2 pp, int index, float def = 0f)
    {
        return pp != null && index >= 0 && index < pp.AffectValues.Count ? (float)pp.AffectValues[index].Value : def;
    }

    public int PP_WhereU(EffectProperty_v2 pp, int index, int def = 0)
    {
        return pp != null && index >= 0 && index < pp.AffectUnits.Count ? pp.AffectUnits[index].ID : def;
    }

    public int PP_WhereR(EffectProperty_v2 pp, int index, int def = 0)
    {
        return pp != null && index >= 0 && index < pp.AffectRunes.Count ? pp.AffectRunes[index].ID : def;
    }

    public int PP_WhereS(EffectProperty_v2 pp, int index = 0, int def = 0)
    {
        return pp != null && index >= 0 && index < pp.AffectBuffs.Count ? pp.AffectBuffs[index].ID : def;
    }

    public int PP_WhereC(EffectProperty_v2 pp, int index, int def = 0)
    {
        return pp != null && index >= 0 && index < pp.AffectClans.Count ? pp.AffectClans[index].ID : def;
    }

    public int PP_WhereB(EffectProperty_v2 pp, int index, int def = 0)
    {
        return pp != null && index >= 0 && index < pp.AffectAbilityValues.Count ? pp.AffectAbilityValues[index].ID : def;
    }

    public int PP_WhereM(EffectProperty_v2 pp, int index, int def = 0)
    {
        return pp != null && index >= 0 && index < pp.AffectCharacteristics.Count ? pp.AffectCharacteristics[index].ID : def;
    }

    public int PP_WhereP(EffectProperty_v2 pp, int index, int def = 0)
    {
        return pp != null && index >= 0 && index < pp.AffectPropertys.Count ? pp.AffectPropertys[index].ID : def;
    }

    public int PP_WhereF(EffectProperty_v2 pp, int index, int def = 0)
    {
        return pp != null && index >= 0 && index < pp.AffectFactions.Count ? pp.AffectFactions[index].ID : def;
    }

    public int PP_WhereA(EffectProperty_v2 pp, int index, int def = 0)
    {
        return pp != null && index >= 0 && index < pp.AffectAttackType.Count ? pp.AffectAttackType[index].ID : def;
    }
    #endregion

    #region Skill conditions (SCC*)
    private int DestroyedOf(Dictionary<int, int> record, int property)
    {
        int n = 0;
        foreach (var kv in record)
        {
            int t = kv.Key >= 200 && kv.Key < 300 ? kv.Key % 10 : kv.Key;
            if (t >= 1 && t <= 5 && Pet.IsTargetProperty((BlockType)t, property))
                n += kv.Value;
        }
        return n;
    }

    private int KindsDestroyed(Dictionary<int, int> record)
    {
        return record.Where(kv => kv.Value > 0 && kv.Key >= 1 && kv.Key <= 5).Select(kv => kv.Key).Distinct().Count();
    }

    /// <summary>This action deleted at least V0 runes of element P0.</summary>
    protected bool SCC101(EffectProperty_v2 pp, SkillConditionUnit u)
    {
        return DestroyedOf(destroyedInLink, PP_WhereP(pp, 0, 0)) >= PP_WhereV(pp, 0, 1f);
    }

    /// <summary>The team holds at least V0 pets of element P0.</summary>
    protected bool SCC102(EffectProperty_v2 pp, SkillConditionUnit u)
    {
        int p = PP_WhereP(pp, 0, 0);
        return GetPlayerTeam().Count(x => SC_FindTypePet(x, p)) >= PP_WhereV(pp, 0, 1f);
    }

    /// <summary>The attacked pet is not of the excluded element/clan.</summary>
    protected bool SCC103(EffectProperty_v2 pp, Pet target)
    {
        return !(SC_FindTypePet(target, PP_WhereP(pp, 0, 0)) && SC_FindClanPet(target, PP_WhereC(pp, 0, 0)));
    }

    /// <summary>This round reached a combo of at least V0.</summary>
    protected bool SCC105(EffectProperty_v2 pp, SkillConditionUnit u)
    {
        return currentMode != null && (int)currentMode.combo >= PP_WhereV(pp, 0, 1f);
    }

    /// <summary>The attacked pet is of element P0 (and clan C0).</summary>
    protected bool SCC107(EffectProperty_v2 pp, Pet target)
    {
        return SC_FindTypePet(target, PP_WhereP(pp, 0, 0)) && SC_FindClanPet(target, PP_WhereC(pp, 0, 0));
    }

    /// <summary>One link deleted at least V0 blocks.</summary>
    protected bool SCC108(EffectProperty_v2 pp, SkillConditionUnit u)
    {
        return destroyedInLink.Values.Sum() >= PP_WhereV(pp, 0, 1f);
    }

    /// <summary>How many times V0 runes of element P0 were deleted this round.</summary>
    protected int SCC109(EffectProperty_v2 pp, SkillConditionUnit u)
    {
        int every = Mathf.Max(1, (int)PP_WhereV(pp, 0, 1f));
        return DestroyedOf(destroyedInRound, PP_WhereP(pp, 0, 0)) / every;
    }

    /// <summary>One link deleted at least V0 runes of element P0.</summary>
    protected bool SCC110(EffectProperty_v2 pp, SkillConditionUnit u)
    {
        return DestroyedOf(destroyedInLink, PP_WhereP(pp, 0, 0)) >= PP_WhereV(pp, 0, 1f);
    }

    /// <summary>This round deleted runes of at least two elements.</summary>
    protected bool SCC111(EffectProperty_v2 pp, SkillConditionUnit u)
    {
        return KindsDestroyed(destroyedInRound) >= 2;
    }

    /// <summary>This round deleted runes of at least four elements.</summary>
    protected bool SCC112(EffectProperty_v2 pp, SkillConditionUnit u)
    {
        return KindsDestroyed(destroyedInRound) >= 4;
    }
    #endregion

    #region Skill damage (SDC*)
    // Active attack skills by type id (calculateCurrentSkillDamage). Each reads its slots
    // through PP_Where*: targets from F0/M0/P0/C0, the power from V0 and how the power counts
    // from U0 (SDC_Damage), the rune of the hit from R (SDC_Rune).

    /// <summary>The rune a skill hits with: R slot index, else the sender's own element.</summary>
    public BlockType SDC_Rune(Pet sender, EffectProperty_v2 pp, int index)
    {
        int r = PP_WhereR(pp, index, 0);
        if (r <= 0)
            return sender.GetProperty(true);
        BlockType t = SC_RuneSR(r);
        return t == BlockType.ANY_COLOR ? sender.GetProperty(true) : t;
    }

    /// <summary>
    /// Damage of power counted by unit: 1 a fixed value, 5 a percent of the ability, anything
    /// else (2, the default) a multiple of the sender's ability (which).
    /// </summary>
    public float SDC_Damage(Pet sender, float power, int unit, BuffAbility.Which which)
    {
        float ability;
        switch (which)
        {
            case BuffAbility.Which.HP:
            case BuffAbility.Which.MaxHP:
                ability = sender.GetMaxHP(true);
                break;
            case BuffAbility.Which.Recovery:
                ability = sender.GetRHP(true);
                break;
            default:
                ability = sender.GetAttack(true);
                break;
        }
        if (unit == 1)
            return power;
        if (unit == (int)SkillConditionUnit.Point)
            return ability * power / 100f;
        return ability * power;
    }

    private List<Pet> SDC_Targets(Pet sender, EffectProperty_v2 pp, int slot = 0)
    {
        return SC_FindTargets(sender, PP_WhereF(pp, slot, 2), PP_WhereM(pp, slot, 1), PP_WhereP(pp, slot, 0), PP_WhereC(pp, slot, 0));
    }

    private float SDC_Basic(Pet sender, EffectProperty_v2 pp)
    {
        return SDC_Damage(sender, PP_WhereV(pp, 0, 1f), PP_WhereU(pp, 0, 2), (BuffAbility.Which)PP_WhereB(pp, 0, 1));
    }

    /// <summary>The sender's HP given up for a devote skill: V1 percent of its current HP.</summary>
    private int SDC_DevoteHP(Pet sender, EffectProperty_v2 pp)
    {
        int hp, max;
        GetHP(sender, out hp, out max);
        int devote = Mathf.FloorToInt(hp * PP_WhereV(pp, 1, 0f) / 100f);
        if (devote > 0 && devote < hp)
            damageOnPlayerSide(sender, devote);
        return Mathf.Max(0, devote);
    }

    private void damageOnPlayerSide(Pet pet, int damage)
    {
        if (pet.IsPlayer)
            damageOnPlayer(damage);
        else
            damageOnPet(null, pet, damage, false, true);
    }

    // 1: attack of V0 (by U0) on the targets.
    public List<Pet> SDC1_Target(Pet sender, EffectProperty_v2 pp) { return SDC_Targets(sender, pp); }
    public float SDC1(Pet sender, EffectProperty_v2 pp) { return SDC_Basic(sender, pp); }

    // 3: gives up V1% of the HP and hits with V0 times what was given.
    public List<Pet> SDC3_Target(Pet sender, EffectProperty_v2 pp) { return SDC_Targets(sender, pp); }
    public int SDC3_Devote(Pet sender, EffectProperty_v2 pp) { return SDC_DevoteHP(sender, pp); }
    public int SDC3_Damage(Pet sender, EffectProperty_v2 pp, int devote) { return Mathf.FloorToInt(devote * PP_WhereV(pp, 0, 1f)); }

    // 4: pure damage of V0% of each target's current HP (the caller caps it by V1).
    public List<Pet> SDC4_Target(Pet sender, EffectProperty_v2 pp) { return SDC_Targets(sender, pp); }
    public int SDC4_Damage(Pet sender, EffectProperty_v2 pp, Pet target)
    {
        int hp, max;
        GetHP(target, out hp, out max);
        return Mathf.FloorToInt(hp * PP_WhereV(pp, 0, 0f) / 100f);
    }

    // 5: attack of V0 (by U0) that grows by V1 per combo of this round.
    public List<Pet> SDC5_Target(Pet sender, EffectProperty_v2 pp) { return SDC_Targets(sender, pp); }
    public float SDC5_Damage(Pet sender, EffectProperty_v2 pp)
    {
        int combo = currentMode != null ? (int)currentMode.combo : 0;
        return SDC_Basic(sender, pp) * (1f + PP_WhereV(pp, 1, 0f) * combo);
    }

    // 15: pure damage of V0% of each target's max HP.
    public List<Pet> SDC15_Target(Pet sender, EffectProperty_v2 pp) { return SDC_Targets(sender, pp); }
    public int SDC15_Damage(Pet sender, EffectProperty_v2 pp, Pet target)
    {
        int hp, max;
        GetHP(target, out hp, out max);
        return Mathf.FloorToInt(max * PP_WhereV(pp, 0, 0f) / 100f);
    }

    // 150: V0 percent of the enemies' HP, and a heal of V1 percent of the max HP on its own side.
    public List<Pet> SDC150_Target(Pet sender, EffectProperty_v2 pp)
    {
        var list = SDC_Targets(sender, pp);
        list.AddUnqiue(SDC_Targets(sender, pp, 1));
        return list;
    }
    public float SDC150_Damage(Pet sender, EffectProperty_v2 pp, Pet target) { return PP_WhereV(pp, 0, 0f); }
    public void SDC150_Heal(Pet sender, EffectProperty_v2 pp, Pet target)
    {
        int hp, max;
        GetHP(target, out hp, out max);
        float heal = max * PP_WhereV(pp, 1, 0f) / 100f;
        if (target.IsPlayer)
            healOnPlayer(heal, target);
        else
            healOnPet(heal, target, true, true);
    }

    // 200, 203, 204: devote skills like 3 (the damage multiple from V0, a float total).
    public List<Pet> SDC200_Target(Pet sender, EffectProperty_v2 pp) { return SDC_Targets(sender, pp); }
    public int SDC200_Devote(Pet sender, EffectProperty_v2 pp) { return SDC_DevoteHP(sender, pp); }
    public float SDC200_Damage(Pet sender, EffectProperty_v2 pp, int devote) { return devote * PP_WhereV(pp, 0, 1f); }
    public List<Pet> SDC203_Target(Pet sender, EffectProperty_v2 pp) { return SDC_Targets(sender, pp); }
    public int SDC203_Devote(Pet sender, EffectProperty_v2 pp) { return SDC_DevoteHP(sender, pp); }
    /// <summary>Devote damage plus a normal attack of V2.</summary>
    public float SDC203_Damage(Pet sender, EffectProperty_v2 pp, int devote) { return devote * PP_WhereV(pp, 0, 1f) + sender.GetAttack(true) * PP_WhereV(pp, 2, 0f); }
    public List<Pet> SDC204_Target(Pet sender, EffectProperty_v2 pp) { return SDC_Targets(sender, pp); }
    public int SDC204_Devote(Pet sender, EffectProperty_v2 pp) { return SDC_DevoteHP(sender, pp); }
    /// <summary>Devote damage plus V2% of the sender's max HP.</summary>
    public float SDC204_Damage(Pet sender, EffectProperty_v2 pp, int devote) { return devote * PP_WhereV(pp, 0, 1f) + sender.GetMaxHP(true) * PP_WhereV(pp, 2, 0f) / 100f; }

    // 201: attack of V0 (by U0), V1 times more against a target of element P1.
    public List<Pet> SDC201_Target(Pet sender, EffectProperty_v2 pp) { return SDC_Targets(sender, pp); }
    public float SDC201(Pet sender, EffectProperty_v2 pp)
    {
        float dmg = SDC_Basic(sender, pp);
        int p = PP_WhereP(pp, 1, 0);
        if (p > 0 && SDC_Targets(sender, pp).Any(t => SC_FindTypePet(t, p)))
            dmg *= PP_WhereV(pp, 1, 1f);
        return dmg;
    }

    // 217: attack of V0 that grows by V1 per dead pet of its own side.
    public List<Pet> SDC217_Target(Pet sender, EffectProperty_v2 pp) { return SDC_Targets(sender, pp); }
    public float SDC217_Damage(Pet sender, EffectProperty_v2 pp)
    {
        int dead = GetTeam(sender.IsPlayer, sender.IsEnemy).Count(p => p.IsDead());
        return SDC_Basic(sender, pp) * (1f + PP_WhereV(pp, 1, 0f) * dead);
    }

    // 71, 123, 128: attack of V0 (by U0) with the rune from R1.
    public List<Pet> SDC71_Target(Pet sender, EffectProperty_v2 pp) { return SDC_Targets(sender, pp); }
    public float SDC71_Damage(Pet sender, EffectProperty_v2 pp) { return SDC_Basic(sender, pp); }
    public List<Pet> SDC123_Target(Pet sender, EffectProperty_v2 pp) { return SDC_Targets(sender, pp); }
    /// <summary>Grows by V1 per rune of R1 on the board.</summary>
    public float SDC123_Damage(Pet sender, EffectProperty_v2 pp)
    {
        int count = SC_RunesInBoard(PP_WhereR(pp, 1, 0)).Count;
        return SDC_Basic(sender, pp) * (1f + PP_WhereV(pp, 1, 0f) * count);
    }
    public float SDC128_Damage(Pet sender, EffectProperty_v2 pp) { return SDC_Basic(sender, pp); }

    // 124: attack of V0 plus an extra of V1 times the rune R2 destroyed in this link.
    public List<Pet> SDC124_Target(Pet sender, EffectProperty_v2 pp) { return SDC_Targets(sender, pp); }
    public float SDC124_Damage(Pet sender, EffectProperty_v2 pp) { return SDC_Basic(sender, pp); }
    public float SDC124_Damage(Pet sender, EffectProperty_v2 pp, Pet target)
    {
        int r = PP_WhereR(pp, 2, 0);
        return sender.GetAttack(true) * PP_WhereV(pp, 1, 0f) * DestroyedOf(destroyedInLink, r);
    }

    // 152, 164, 166: each target group (slots 0 and 1) is hit by its own power (V0, V1).
    public void SDC152_Damage(Pet sender, EffectProperty_v2 pp, out List<Pet> targets, out float damage)
    {
        targets = SDC_Targets(sender, pp);
        damage = SDC_Basic(sender, pp) * Mathf.Max(1, targets.Count);
    }
    public void SDC164_Damage(Pet sender, EffectProperty_v2 pp, out List<Pet> targets, out float damage)
    {
        targets = SDC_Targets(sender, pp);
        var second = SDC_Targets(sender, pp, 1);
        targets.AddUnqiue(second);
        damage = SDC_Basic(sender, pp) + (second.Count > 0 ? sender.GetAttack(true) * PP_WhereV(pp, 1, 0f) : 0f);
    }
    public void SDC166_Damage(Pet sender, EffectProperty_v2 pp, out List<Pet> targets, out float damage)
    {
        targets = SDC_Targets(sender, pp);
        int r = PP_WhereR(pp, 2, 0);
        damage = SDC_Basic(sender, pp) + sender.GetAttack(true) * PP_WhereV(pp, 1, 0f) * SC_RunesInBoard(r).Count;
    }

    /// <summary>169: an extra hit of V1 (by U1) on a target of element P0.</summary>
    public float SDC169_ExtraDamage(Pet sender, EffectProperty_v2 pp, Pet target)
    {
        int p = PP_WhereP(pp, 0, 0);
        if (!SC_FindTypePet(target, p))
            return 0f;
        return SDC_Damage(sender, PP_WhereV(pp, 1, 0f), PP_WhereU(pp, 1, 2), BuffAbility.Which.Attack);
    }

    // 433: attack of V0, and the sender's attack raised by V1 for V2 rounds.
    public List<Pet> SDC433_Target(Pet sender, EffectProperty_v2 pp) { return SDC_Targets(sender, pp); }
    public float SDC433_Damage(Pet sender, EffectProperty_v2 pp) { return SDC_Basic(sender, pp); }
    public Status_Buff SDC433_Effect(Pet sender, EffectProperty_v2 pp)
    {
        var buff = new BuffAbility();
        buff.whichAbility = BuffAbility.Which.Attack;
        buff.v = (SecretFloat)PP_WhereV(pp, 1, 0f);
        buff.u = (SecretInt)PP_WhereU(pp, 1, 1);
        buff.SetTiming((int)PP_WhereV(pp, 2, 1f), SkillConditionUnit.Round);
        return buff;
    }
    #endregion

    #region Damage and heal
    /// <summary>Shows a floating text over the pet (buff name, immune ...).</summary>
    public void displayBuffText(string text, Pet pet, float delay = 0f)
    {
        if (pet == null || string.IsNullOrEmpty(text))
            return;
        GameObject prefab = Resources.Load<GameObject>("Prefabs/Battle/BuffText");
        GameObject go = prefab != null ? Instantiate(prefab) : new GameObject("BuffText");
        go.transform.SetParent(_drawAfter != null ? _drawAfter.transform : pet.transform, false);
        go.transform.position = pet.transform.position;
        UILabel label = go.GetComponentInChildren<UILabel>();
        if (label != null)
            label.text = text;
        Destroy(go, 1.5f + delay);
    }

    /// <summary>Shows a damage number at a world position (offset, scale), parented to holder.</summary>
    public void displayDamagePoints(float damage, Vector3 position, Vector3 offset, Vector3 scale, GameObject holder)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/Battle/DamageText");
        GameObject go = prefab != null ? Instantiate(prefab) : new GameObject("DamageText");
        go.transform.SetParent(holder != null ? holder.transform : transform, false);
        go.transform.position = position;
        go.transform.localPosition += offset;
        go.transform.localScale = scale;
        UILabel label = go.GetComponentInChildren<UILabel>();
        if (label != null)
            label.text = Mathf.FloorToInt(damage).ToString();
        Destroy(go, 1.5f);
    }

    /// <summary>Shows a damage (or heal) number over the pet.</summary>
    public void displayDamage(Pet pet, int damage, bool isBuff, bool critical = false, bool blocked = false, bool heal = false)
    {
        if (pet == null)
            return;
        displayBuffText((heal ? "+" : "-") + Mathf.Abs(damage), pet, 0f);
    }

    /// <summary>Takes damage from the victim's side HP; returns the damage done.</summary>
    public virtual float damageOnPet(Pet attacker, Pet victim, float damage, bool couldSpread = true, bool log = true)
    {
        if (victim == null || damage <= 0f || _gameEnd)
            return 0f;
        float hp = victim.GetHP();
        float done = Mathf.Min(hp, damage);
        victim.setHP(hp - done);
        if (victim.IsPlayer)
            damageOnPlayer(done);
        if (log && attacker != null)
            attacker.attackList[victim.PetData != null ? victim.PetData.SerialId : victim.name] =
                (attacker.attackList.ContainsKey(victim.PetData != null ? victim.PetData.SerialId : victim.name) ? attacker.attackList[victim.PetData != null ? victim.PetData.SerialId : victim.name] : 0f) + done;
        if (victim.IsEnemy && IsGuildBoss)
            GuildRaidSendDamage(victim);
        hpStatusCheck();
        return done;
    }

    /// <summary>Damage from a source that is no pet (a board effect, named by source).</summary>
    public float damageOnPetFromOthers(int damage, Pet victim, string source)
    {
        float done = damageOnPet(null, victim, damage, false, true);
        displayDamage(victim, (int)done, false);
        return done;
    }

    /// <summary>Takes damage from the player team's HP (the mode keeps the pool).</summary>
    public void damageOnPlayer(float damage)
    {
        if (currentMode == null || damage <= 0f)
            return;
        float max = currentMode.GetPlayerHPMax(true);
        if (max <= 0f)
            return;
        float now = Mathf.Max(0f, currentMode.GetPlayerHP(true) - damage);
        currentMode.SetPlayerHP(now / max);
        if (ui != null && ui.playerHpBar != null)
            ui.playerHpBar.Set((int)now, (int)max);
        if (now <= 0f)
            CheckLose();
    }

    /// <summary>
    /// Takes damage from the enemy team's HP as one pool (PVP): every enemy is left with the same
    /// share of its max HP, e.g. 300 damage on a 1000/1000 team leaves each enemy at 70%.
    /// </summary>
    public void damageOnEnemyTeam(float damage)
    {
        if (currentMode == null || damage <= 0f)
            return;
        float max = currentMode.GetEnemyHPMax(true);
        if (max <= 0f)
            return;
        float now = Mathf.Max(0f, currentMode.GetEnemyHP() - damage);
        foreach (Pet p in GetEnemyTeam())
            if (p.IsAlive())
                p.setHP(Mathf.Floor(p.GetMaxHP(true) * now / max));
        if (ui != null && ui.enemyHpBar != null)
            ui.enemyHpBar.Set((int)now, (int)max);
        hpStatusCheck();
    }

    /// <summary>Heals the pet (withBuff applies heal buffs through its recovery).</summary>
    public virtual void healOnPet(float heal, Pet pet, bool withBuff = true, bool log = true)
    {
        if (pet == null || heal <= 0f || pet.IsDead())
            return;
        pet.setHP(Mathf.Min(pet.GetMaxHP(true), pet.GetHP() + heal));
        if (pet.IsEnemy && IsGuildBoss)
            GuildRaidEnemyHeal(pet, heal, log, true);
        if (log)
            displayDamage(pet, (int)heal, false, false, false, true);
    }

    /// <summary>Heals the player team's HP pool.</summary>
    public void healOnPlayer(float heal, Pet who = null)
    {
        if (currentMode == null || heal <= 0f)
            return;
        float max = currentMode.GetPlayerHPMax(true);
        if (max <= 0f)
            return;
        float now = Mathf.Min(max, currentMode.GetPlayerHP(true) + heal);
        currentMode.SetPlayerHP(now / max);
        if (ui != null && ui.playerHpBar != null)
            ui.playerHpBar.Set((int)now, (int)max);
    }

    protected virtual void ReflectDamage(Pet pet, int reflect, BattleHitWriter.Attack hit = null)
    {
        if (pet == null || reflect <= 0)
            return;
        damageOnPet(null, pet, reflect, false, true);
        displayDamage(pet, reflect, true);
    }

    /// <summary>Before each hit the guild boss raid scales the damage; plain battles leave it.</summary>
    protected virtual void GuildBuffDamageCalculate(ref List<float> buffedDamage, Pet sender, Pet target, float oriDamage, BlockType blockType)
    {
    }

    protected virtual void GuildBuffTurnCalculate(ref float buffedDamage, Pet pet)
    {
    }

    /// <summary>Adds the pet's own damage buffs (as factors on the original damage) to the list.</summary>
    protected void PetBuffDamageCalculate(ref List<float> buffedDamage, Pet sender, Pet target, float oriDamage, CurrentRoundAttack attack)
    {
        if (buffedDamage == null)
            buffedDamage = new List<float>();
        if (sender != null)
            buffedDamage.AddRange(sender.buffExtra.Select(f => oriDamage * f));
    }

    protected virtual void GuildRaidSendDamage(Pet sender)
    {
    }

    protected virtual void GuildRaidEnemyHeal(Pet target, float heal, bool log, bool isHeal = false)
    {
    }

    /// <summary>One hit on the raid boss as JSON for the boss socket.</summary>
    public JSONNode Boss_DamageJson(Pet pet, int damage, bool isHeal = false)
    {
        var node = new JSONClass();
        node["index"] = new JSONData(pet != null ? pet.listIndex : 0);
        node["damage"] = new JSONData(isHeal ? 0 : damage);
        node["heal"] = new JSONData(isHeal ? damage : 0);
        node["wave"] = new JSONData(currentMode != null ? (int)currentMode.wave : 0);
        return node;
    }

    public virtual void Boss_Damage(Pet pet)
    {
    }

    public void Boss_Damage(params JSONNode[] damages)
    {
        if (damages == null || damages.Length == 0 || !IsGuildBoss)
            return;
        var arr = new JSONArray();
        foreach (JSONNode n in damages)
            arr.Add(n);
        gameLog["boss_damage"] = arr;
    }

    /// <summary>The dark pet attack: the field darkens for the attack, then calls back.</summary>
    public void Effect_DarkAttack(bool isPlayer, Action done)
    {
        if (_top_field != null)
        {
            Field field = _top_field.GetComponent<Field>();
            if (field != null)
                field.darkPlay();
        }
        if (done != null)
            done();
    }

    /// <summary>The divine shield breaks with an effect over the pet.</summary>
    public void DivineShieldExploreEffect(Pet pet)
    {
        displayBuffText(Localization.Get("buff_divine_shield_break"), pet, 0f);
    }

    /// <summary>Pets whose turn ends on this round and whose side has no HP left are flagged dead.</summary>
    protected void WillDeadThisRound()
    {
        if (currentMode == null)
            return;
        if (currentMode.IsEnemyDead)
            allEnemyDead = true;
    }

    protected void Remove140(Pet pet)
    {
        if (pet == null)
            return;
        foreach (Status_Buff b in pet.buffActives.Where(b => b.GetType().Name == "Buff140").ToList())
            pet.RemoveBuff(b);
    }
    #endregion

    #region Skills
    /// <summary>Marks the skill-ready state of each player pet's icon (or one pet's).</summary>
    public void checkPlayerPetsSkillReady(Pet only = null)
    {
        _petCanCastSkill = false;
        foreach (Pet p in GetPlayerTeam())
        {
            bool ready = p.IsAlive() && p.runtimeSkill.HasSkill && p.runtimeSkill.IsSkillReady();
            _petCanCastSkill |= ready;
            if (only != null && p != only)
                continue;
            if (p.PetData != null && _petIconControllers.ContainsKey(p.PetData.SerialId))
            {
                PetIconController_v2 icon = _petIconControllers[p.PetData.SerialId];
                if (icon != null && icon._petSkillReadyMask != null)
                    icon._petSkillReadyMask.gameObject.SetActive(ready);
            }
        }
    }

    /// <summary>The pet casts its skill; false when it cannot now.</summary>
    protected virtual bool petSkillPlay(Pet sender)
    {
        if (sender == null || _gameEnd || !sender.IsAlive() || !sender.runtimeSkill.HasSkill || !sender.runtimeSkill.IsSkillReady())
            return false;
        if (IsNagativeSkillBlockSkill(sender))
            return false;
        PetSkillcast(sender);
        return true;
    }

    /// <summary>Silence or sleep blocks the pet's active skill.</summary>
    protected bool IsNagativeSkillBlockSkill(Pet pet)
    {
        return pet.negative.Silenced || pet.negative.Sleep || pet.negative.IceSeal;
    }

    protected void PetSkillcast(Pet pet)
    {
        playingSkill = true;
        if (currentMode != null)
            currentMode.SkillCast(pet);
        pet.SetSkillCD(pet.GetSkillMaxCD(true));
        if (currentMode != null)
            currentMode.SkillCastEnd(pet);
        playingSkill = false;
        checkPlayerPetsSkillReady();
    }

    protected void godPetSkillPlay(Pet god)
    {
        if (god == null || !canCastGodSkill)
            return;
        PetSkillcast(god);
    }

    public virtual void AttackStartUI()
    {
        if (_boardMask != null)
            _boardMask.gameObject.SetActive(true);
    }

    public virtual void AttackEndUI()
    {
        if (_boardMask != null)
            _boardMask.gameObject.SetActive(false);
    }

    public virtual void onPetIconClicked(PetIconController_v2 petIcon)
    {
    }

    public virtual void onPetIconLongpressed(PetIconController_v2 petIcon)
    {
    }

    public virtual void onPetLongpressed(Pet pet)
    {
    }

    protected void CloseDetailPopup()
    {
        if (_petBattleDetailPopup != null)
        {
            Destroy(_petBattleDetailPopup.gameObject);
            _petBattleDetailPopup = null;
        }
    }

    public void SelectedTargets(List<Pet> pets)
    {
        targetedPets = new List<Pet>(pets);
    }

    public void showTapFingerForSkillUserGuide()
    {
        foreach (Pet p in GetPlayerTeam())
            if (p.runtimeSkill.HasSkill && p.runtimeSkill.IsSkillReady() && p.battleIcon != null)
            {
                GameObject prefab = Resources.Load<GameObject>("Prefabs/Guide/FingerTap");
                GameObject go = prefab != null ? Instantiate(prefab) : new GameObject("FingerTap");
                go.transform.SetParent(_drawAfter != null ? _drawAfter.transform : transform, false);
                FingerController finger = go.GetComponent<FingerController>() ?? go.AddComponent<FingerController>();
                finger.PointAt(p.battleIcon.transform);
                break;
            }
    }
    #endregion

    #region Co-op
    public bool switchToSingle;
    public bool isKickedMe;
    public bool isHost = true;
    public bool coopIsMyTurn = true;
    public bool coopIsBotTurn;
    public bool coopIsMySwap;
    public bool coopWaitSkill;
    public bool coopBotIsThinking;
    public bool destroyWaiting;
    public bool isAutoBattleMode;
    public bool hasAutoBattleFlag;
    public bool isAutoCalculating;
    public Coroutine coopBotThink;
    public List<bool> coopIsBot = new List<bool>();
    public List<string> coopOwnedPet = new List<string>();

    public bool IsSocketDisconnected
    {
        get { return IsCoopBattle && (GlobalSocket.Socket == null || GlobalSocket.Instance == null || !GlobalSocket.Instance.isRegistered); }
    }

    protected void SwitchToCoopSingle()
    {
        switchToSingle = true;
        coopIsMyTurn = true;
        coopIsBotTurn = false;
        coopWaitSkill = false;
        destroyWaiting = false;
    }

    /// <summary>Co-op messages to the room: each turns the local action into a battle socket event.</summary>
    protected void Coop_Linking(List<Block> stack) { CoopEmit("linking", BlocksJson(stack)); }
    protected void Coop_DestroyBlocks(List<Block> stack) { CoopEmit("destroy", BlocksJson(stack)); }
    protected void Coop_DestroyFinish() { CoopEmit("destroy_finish", new JSONClass()); }
    protected void Coop_ResetTimer() { CoopEmit("reset_timer", new JSONClass()); }
    protected void Coop_SelectEnemy()
    {
        var node = new JSONArray();
        foreach (Pet p in targetedPets)
            node.Add(new JSONData(p.listIndex));
        CoopEmit("select_enemy", node);
    }
    protected void Coop_SkillNotice(int pet = 0, bool godSkill = false)
    {
        var node = new JSONClass();
        node["pet"] = new JSONData(pet);
        node["god"] = new JSONData(godSkill);
        CoopEmit("skill", node);
    }
    protected void Coop_SkillSwap(int count)
    {
        var node = new JSONClass();
        node["count"] = new JSONData(count);
        CoopEmit("skill_swap", node);
    }

    private JSONNode BlocksJson(List<Block> stack)
    {
        var arr = new JSONArray();
        if (stack != null)
            foreach (Block b in stack)
                if (b != null)
                    arr.Add(new JSONData(b.PosValue()));
        return arr;
    }

    private void CoopEmit(string action, JSONNode data)
    {
        if (!IsCoopBattle || switchToSingle)
            return;
        var node = new JSONClass();
        node["action"] = action;
        node["data"] = data;
        node["round"] = new JSONData(currentMode != null ? (int)currentMode.round : 0);
        gameLog["coop_last"] = node;
    }
    #endregion
}
