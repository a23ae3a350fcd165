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
        /// <summary>The cells' spacing: a hex board of columns cellWidth apart, each cellHeight tall.</summary>
        public float cellWidth = 77f;
        public float cellHeight = 89f;

        private int[,] grouped;

        public BoardBlocks(CoreGameSystem core)
        {
            this.core = core;
            appendage = new BlockAppendage(core);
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

        /// <summary>
        /// Local position of cell (x, y), the board centred on 0, row 0 at the top and the odd
        /// columns half a cell higher (as BlockVertex links the cells); rows below 0 lie above the board.
        /// </summary>
        public Vector3 GetPosition(int x, int y)
        {
            return new Vector3((x - (BOARD_WIDTH - 1) / 2f) * cellWidth, ((BOARD_HEIGHT - 1) / 2f - y + (x % 2) / 2f) * cellHeight, 0f);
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
    /// <summary>The hits of an attack, counted up as they land.</summary>
    public HitCombo _hitCombo;
    public StrategyBall godball;
    public BlockBalancer blockBalancer;
    [NonSerialized] public MessagerControllerPanel chatMessager;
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
    // The mode and the state below are set while the battle runs, never by the scene.
    [NonSerialized] public BattleMode currentMode;
    [NonSerialized] public BattleMode_LinkGame modeLinkGame;
    [NonSerialized] public BattleMode_Normal modeNormal;
    [NonSerialized] public BattleMode_GuildBoss modeGuildBoss;
    [NonSerialized] public BattleMode_Guide modeTutorialGuide;

    public BattleMode Mode { get { return currentMode; } }

    public BattleObject _currentBattle;
    public PlayerBattleTeam _myTeam;
    public List<BattleWave> _waves = new List<BattleWave>();

    public bool isGuide;
    public bool isJoined;
    public bool m_IsQuickPVPMode;
    public bool m_PlaySndPVPMode;
    public bool IsDeathMatch { get { return _currentBattle != null && _currentBattle.DeathMatch != null; } }
    public bool IsSubspaceBoss { get { return _currentBattle != null && _currentBattle.IsSubspaceBoss; } }

    public bool IsPVPBattle { get { return _currentBattle != null && _currentBattle.IsPVPBattle; } }
    public bool IsPVP { get { return IsPVPBattle || IsDeathMatch || (_currentBattle != null && _currentBattle.IsPVPTower); } }
    public bool IsCoopBattle { get { return this is Coop_LinkMatch; } }
    public bool IsGuildBoss { get { return currentMode != null && currentMode is BattleMode_GuildBoss; } }

    /// <summary>
    /// Creates what a battle scene (DestinyBattle, Game_GuildRaid) held, from its scene prefab: its
    /// UI root (with its camera) and the battle screen and prefabs, the core of the battle's kind (the guild raid's, else the
    /// link-match board) with its mode (guild boss, the first guide battle, else a stage battle),
    /// the board's touch area over its cells and the raid's boost panel hidden.
    /// </summary>
    public static CoreGameSystem CreateBattleScene(string sceneName)
    {
        bool raid = sceneName == "Game_GuildRaid";
        GameObject root = Instantiate(Resources.Load<GameObject>("Scenes/" + sceneName));
        root.name = "UI Root";
        root.AddComponent<UIRoot>();
        new GameObject("Camera", typeof(Camera)).transform.SetParent(root.transform, false);
        root.AddComponent<BattleUI>();
        root.AddComponent<BattlePrefabs>();
        CoreGameSystem core = (CoreGameSystem)root.AddComponent(raid ? typeof(GuildRaidGameCore) : typeof(GameSystem_LinkMatch));
        Type mode = raid ? typeof(BattleMode_GuildBoss) : BattleManager.GetCurrentBattle().BattleId == "990" ? typeof(BattleMode_Guide990) : typeof(BattleMode_Normal);
        BattleMode battleMode = (BattleMode)root.AddComponent(mode);
        battleMode.battle = BattleManager.GetCurrentBattle();
        core.modeGuildBoss = battleMode as BattleMode_GuildBoss;
        if (raid)
            core.modeGuildBoss.raidUi.uiBoost.gameObject.SetActive(false);
        core.blocks = new BoardBlocks(core);
        core._board.GetComponent<BoxCollider>().size = new Vector3((BOARD_WIDTH + 1) * core.blocks.cellWidth, (BOARD_HEIGHT + 1) * core.blocks.cellHeight, 1f);
        return core;
    }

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
    [NonSerialized] public Pet _godPet;
    [NonSerialized] public Pet _enemyGodPet;
    public Dictionary<string, PetIconController_v2> _petIconControllers = new Dictionary<string, PetIconController_v2>();
    /// <summary>The enemies' stand positions taken (the modes lay out eight; a boss takes the sixth).</summary>
    public bool[] petStand = new bool[8];
    public bool _isBossWave;
    public Dictionary<string, GuildBuildingItem> playerGuild;
    public Dictionary<string, GuildBuildingItem> enemyGuild;
    public Dictionary<string, int> limitedSkillRecord = new Dictionary<string, int>();
    public List<Pet> targetedPets = new List<Pet>();
    public bool canCastGodSkill = true;
    public bool reviving;
    public Dictionary<int, int> enemyMaxHP = new Dictionary<int, int>();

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

    /// <summary>
    /// A PvP battle multiplies a pet's stats and its god share by the PvP multiples, after every
    /// bonus, so that it starts full.
    /// </summary>
    void ScalePVP(Pet pet)
    {
        if (!IsPVPBattle)
            return;
        pet.Ability.hp = (pet.Ability.hpMax *= Config.pvpHpMultiple);
        pet.Ability.atk *= Config.pvpAtkMultiple;
        pet.Ability.rhp *= Config.pvpRhpMultiple;
        pet.GodAbility.hp = (pet.GodAbility.hpMax *= Config.pvpHpMultiple);
        pet.GodAbility.atk *= Config.pvpAtkMultiple;
        pet.GodAbility.rhp *= Config.pvpRhpMultiple;
    }

    protected void clearEnemyPets()
    {
        foreach (Pet p in GetEnemyTeam(true))
            Destroy(p.transform.parent.gameObject);
        _enemyPets = new List<Pet>();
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

    /// <summary>Builds a pet's battle panel (under the battle) from the PetPanel prefab, its Pet set from the data, and hands it over.</summary>
    protected void createPetPanelObject(PetSerializedData_v2 petData, bool isGod, Action<PetPanel> onCreated)
    {
        PetPanel panel = NewPanel("Prefabs/Battle/PetPanel", "Pet_" + petData.SerialId);
        panel.petId = petData.pet_id;
        panel.PetObj.PetData = petData;
        onCreated(panel);
    }

    /// <summary>The same for a god: its Pet takes the god's stats and active skill.</summary>
    protected void createGodPanelObject(GodSerializedData godData, bool isEnemy, Action<PetPanel> onCreated)
    {
        PetPanel panel = NewPanel("Prefabs/Battle/GodPanel", isEnemy ? "EnemyGod" : "God");
        Pet god = panel.PetObj;
        god.GodData = godData;
        god.setIsEnemy(isEnemy);
        god.Ability.hp = god.Ability.hpMax = (int)godData.FullHP;
        god.Ability.atk = (int)godData.Attack;
        god.Ability.rhp = (int)godData.RecoveryHP;
        if (godData.ActiveSkills.Count > 0)
            god.runtimeSkill.skill = godData.ActiveSkills[0];
        onCreated(panel);
    }

    PetPanel NewPanel(string path, string name)
    {
        GameObject go = Instantiate(Resources.Load<GameObject>(path), transform);
        go.name = name;
        PetPanel panel = go.GetComponent<PetPanel>();
        panel.PetObj.core = this;
        return panel;
    }

    /// <summary>
    /// The player's side: the team's pets and the chosen helper's leader on their stand positions,
    /// each with a battle icon in the pets grid that casts its skill, and the team's god (the
    /// god ball), whose share of stats each pet gets. A team pet fights with its card's stats
    /// (TeamPetIconController.OwnStats, god share, PvP multiples in a PvP battle).
    /// </summary>
    protected virtual IEnumerator createPlayerPets()
    {
        _playerPets = new List<Pet>();
        var list = new List<PetSerializedData_v2>(_myTeam != null ? _myTeam.PetList : new List<PetSerializedData_v2>());
        TeamateData helper = MainGameController.RunningGame.playerInfo.selectedTeamateData;
        if (helper != null && helper.LeaderPetData != null && !isGuide && !IsPVP)
            list.Add(helper.LeaderPetData);
        if (_myTeam != null && _myTeam.GodList.Count > 0)
            createGodPanelObject(_myTeam.GodList[0], false, panel => _godPet = panel.PetObj);
        GameObject iconPrefab = Resources.Load<GameObject>("Prefabs/Common/PetIconPrefab");
        for (int i = 0; i < list.Count; i++)
        {
            createPetPanelObject(list[i], false, panel =>
            {
                Pet pet = panel.PetObj;
                pet.listIndex = pet._tag = _playerPets.Count;
                pet.petEntryRound = 1;
                panel.setStandByPostion(currentMode.GetPlayerPosition(pet.listIndex));
                panel.setIsPlayer(true);
                if (_myTeam != null && _myTeam.PetList.Contains(pet.PetData))
                {
                    BattleAbility own = TeamPetIconController.OwnStats(pet.PetData);
                    pet.Ability.hp = pet.Ability.hpMax = own.hpMax;
                    pet.Ability.atk = own.atk;
                    pet.Ability.rhp = own.rhp;
                }
                if (_godPet != null && currentMode.HasGodAbiliy)
                {
                    float share = Config.godInTeamPercent((int)_godPet.GodData.currentLv);
                    pet.GodAbility.hp = pet.GodAbility.hpMax = Config.godHPInTeam ? _godPet.Ability.hpMax * share : 0f;
                    pet.GodAbility.atk = Config.godATKInTeam ? _godPet.Ability.atk * share : 0f;
                    pet.GodAbility.rhp = Config.godRecoverInTeam ? _godPet.Ability.rhp * share : 0f;
                }
                ScalePVP(pet);
                PetIconController_v2 icon = NGUITools.AddChild(_playerPetsGrid.gameObject, iconPrefab).GetComponent<PetIconController_v2>();
                icon.name = "Icon_" + pet.PetData.SerialId;
                icon.Tag = pet.listIndex;
                SetPetIconMode(icon, pet.PetData);
                icon._skillCDLabel.text = pet.GetSkillCD().ToString();
                icon._iconClicked = onPetIconClicked;
                icon.longPressed = onPetIconLongpressed;
                pet.battleIcon = icon;
                _petIconControllers[pet.PetData.SerialId] = icon;
                _playerPets.Add(pet);
            });
        }
        _playerPetsGrid.Reposition();
        if (godball != null)
            godball.SetPrimarySkillActive(_godPet != null && _godPet.runtimeSkill.HasSkill);
        if (ui != null && ui.playerHpBar != null)
            ui.playerHpBar.Set(currentMode.GetPlayerHP(true), currentMode.GetPlayerHPMax(true), false);
        yield return null;
    }

    /// <summary>
    /// A stage battle tells the server it starts (battle/ID/start, with the helper): the answer
    /// gives the battle's log id, which seeds the battle's draws, and the player's AP. A subspace
    /// boss starts on its own route (sub_space/battle_start, with the battle id), whose answer also
    /// gives the boss's record. A refusal ends the battle back in the main scene.
    /// </summary>
    protected virtual IEnumerator BattleStartRequest()
    {
        if (_currentBattle.IsNormalBattle && !isGuide && !_currentBattle.Meta.DryPlay)
        {
            bool wait = true;
            Hashtable form = new Hashtable();
            TeamateData helper = MainGameController.RunningGame.playerInfo.selectedTeamateData;
            form["teammate_id"] = helper != null ? helper.UserID : "";
            if (IsSubspaceBoss)
                form["battle_id"] = _currentBattle.BattleId;
            APIRequest.APICall(IsSubspaceBoss ? APIPath.SubspaceBossBattleStart : APIPath.BattleStart.Replace("%BATTLE_ID%", _currentBattle.BattleId), NetworkHandler.HTTP_METHOD_POST, form, json =>
            {
                if (json["battle_log_id"] != null)
                    _currentBattle.Meta.BattleLogId = json["battle_log_id"].Value;
                if (IsSubspaceBoss)
                    TakeSubspaceBossRecord(json["record"]);
                wait = false;
            }, () => _gameEnd = !(wait = false));
            while (wait)
                yield return null;
        }
        if (_gameEnd)
            initMainSceneAndUnloadCaches();
    }

    /// <summary>
    /// A subspace boss's record as the server answers it: kept by the subspace manager, and the
    /// boss of the battle's waves fights from its remaining HP (the wave spawn sets it).
    /// </summary>
    void TakeSubspaceBossRecord(JSONNode record)
    {
        SubspaceManager.Instance.UpdateUserBossRecord(record);
        foreach (BattleWave wave in _currentBattle.Meta.Waves)
            foreach (PetSerializedData_v2 pet in wave.Enemies.Where(p => p.IsBoss))
                pet.RemainHP.Value = record["current_hp"].AsInt;
    }

    /// <summary>
    /// A guild raid joins its room once the mode listens to it: the answer brings the boss's waves
    /// (no room, no battle). The board and the team's seats stay the player's own (played single);
    /// the room shares the boss.
    /// </summary>
    IEnumerator JoinRaid()
    {
        yield return StartCoroutine(CoopBossSocket.JoinGuildRaid());
        isJoined = switchToSingle = CoopBossSocket.Instance.isJoined;
        coopIsBot = _playerPets.Select(p => false).ToList();
        coopOwnedPet = _playerPets.Select(p => p.PetData.SerialId).ToList();
        if (_gameEnd = !isJoined)
            initMainSceneAndUnloadCaches();
    }

    /// <summary>
    /// A co-op room's battle joins the room's battle on the co-op server: the answer brings the
    /// waves of the room's boss (no join, no battle).
    /// </summary>
    IEnumerator JoinRoomBattle()
    {
        yield return StartCoroutine(CoopBossSocket.JoinBattle());
        if (_gameEnd = !CoopBossSocket.Instance.isJoined)
            initMainSceneAndUnloadCaches();
        else
            _currentBattle.Waves = CoopBossSocket.Instance.waves;
    }

    /// <summary>Shows a pet's attack charge (kept damage added to it, say) on its battle icon.</summary>
    public void SetPlayerAttackCharge(string serialId, int charge)
    {
        if (_petIconControllers.ContainsKey(serialId))
            _petIconControllers[serialId].SetAttackChargeValue(charge, true);
    }

    /// <summary>Charges every player pet's attack as a link of three of its runes would (the guide shows a full attack).</summary>
    public void chargePlayerPetsAttack()
    {
        foreach (Pet p in GetPlayerTeam())
            ChargeAttack(p, 3);
    }

    /// <summary>Adds n runes of the pet's element to its attack charge, by the damage formula at this round's combo.</summary>
    protected void ChargeAttack(Pet p, int n)
    {
        p.DestroyedRune.Value = n;
        if (n <= 0)
            return;
        p.CurrentNormalAttack = calculateCurrentTurnNormalDamage(p);
        if (p.battleIcon != null)
            p.battleIcon.SetAttackChargeValue((int)p.CurrentNormalAttack.x, false);
    }

    /// <summary>The runes of the pet's element in the counts (a dark pet, having no rune of its own, takes every colour).</summary>
    protected static int RunesOf(Pet p, BlockCounter.CountSet counts)
    {
        BlockType e = p.GetProperty(true);
        return counts.counts.Where(kv => kv.Key == e || (e == BlockType.COLOR_DARK && kv.Key >= BlockType.COLOR_RED && kv.Key <= BlockType.COLOR_YELLOW)).Sum(kv => kv.Value);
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
    [NonSerialized] public UIAlert showMsgBox;
    [NonSerialized] public SkillAlert _skillAlert;
    [NonSerialized] public PetBattleDetailPopup _petBattleDetailPopup;
    /// <summary>The player's pets may act (link, cast): from the start of the player's round until the attack.</summary>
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

    /// <summary>
    /// Builds the battle: the board pool, the mode's system (team, waves), the start request (its
    /// log id seeds the draws), the first board, both teams with their passive skills and the first
    /// wave; then the first round begins.
    /// </summary>
    protected virtual IEnumerator Start()
    {
        SetGameMode();
        if (currentMode.ui != null && ui == null)
            ui = currentMode.ui;
        if (blocks == null)
            blocks = new BoardBlocks(this);
        RoundWriter.Reset();
        isInitBattle = true;
        yield return StartCoroutine(InitPool());
        yield return StartCoroutine(currentMode.StartSystem());
        _currentBattle = currentMode.battle;
        yield return StartCoroutine(BattleStartRequest());
        if (_gameEnd)
            yield break;
        BattleMeta meta = _currentBattle.Meta;
        _arcR = new RandomTable(!string.IsNullOrEmpty(meta.pvpSeed) ? meta.pvpSeed : meta.BattleLogId);
        blockBalancer.core = this;
        blockBalancer.rand = _arcR;
        yield return StartCoroutine(currentMode.LoadBattle());
        FillBlocks(true);
        yield return StartCoroutine(createPlayerPets());
        yield return StartCoroutine(currentMode.StartBattle());
        if (IsGuildBoss)
            yield return StartCoroutine(JoinRaid());
        else if (_currentBattle.IsCoopBattle && !_currentBattle.coopSinglePlay)
            yield return StartCoroutine(JoinRoomBattle());
        if (_gameEnd)
            yield break;
        SetWaveFromData();
        currentMode.waveTotal = _waves.Count;
        CheckPassiveSkills(true);
        yield return StartCoroutine(NextWave());
        isInitBattle = false;
        UserActivityStream.Instance.BattleStart(_currentBattle);
        StartCoroutine(IsPVP ? PlayPVP() : WaveEntry());
    }

    /// <summary>
    /// A wave's enemies move in (when the config says so) and its story plays (the battle's
    /// pre-story before the first wave, the boss wave's before a boss wave); then its first round begins.
    /// </summary>
    protected IEnumerator WaveEntry()
    {
        yield return null;
        if (Config.battlePetMoveIn)
        {
            TweenPosition.Begin(_PetHoldEnemys, Config.battlePetMoveInTime, Vector3.zero);
            yield return new WaitForSeconds(Config.battlePetMoveInTime + Config.battlePetMoveInIdle);
        }
        yield return StartCoroutine(PlayStory((int)currentMode.wave == 1 ? preStoryNode : _isBossWave ? preBossStory : null));
        currentMode.justNextWave = false;
        currentMode.StepRound();
    }

    /// <summary>Plays a story on the battle's story player to its end (none: goes on at once).</summary>
    protected IEnumerator PlayStory(JSONNode story)
    {
        if (story == null || ui == null || ui.Story == null)
            yield break;
        bool playing = true;
        ui.Story.Show(story, true, () => playing = false);
        while (playing)
            yield return null;
    }

    public virtual void Update()
    {
    }

    protected virtual IEnumerator InitPool()
    {
        yield break;
    }

    /// <summary>First round of the battle: moves reset, passive skills and the board come alive.</summary>
    protected internal virtual void StepFirstRound()
    {
        MoveSetRemain(moveLimit + ExtraMoves(), false);
        BuffsMoveStart();
        changeGameState(GameState.GAME_PLAYING);
        _canPlay = _petCanCastSkill = true;
        checkPlayerPetsSkillReady();
        displayAvailableBlocks();
    }

    /// <summary>
    /// A new round (the mode's StepRound after the first): the ending round's buffs tick, the
    /// player pets' skills and the god ball charge a step, the moves refill, then the mode counts
    /// the new round and starts its first move (a guide may lock play again for its dialog) before
    /// that move's buffs start.
    /// </summary>
    public virtual void nextRound()
    {
        roundEnd((int)currentMode.round);
        foreach (Pet p in GetPlayerTeam())
            if (p.runtimeSkill.HasSkill && p.battleIcon != null)
                p.battleIcon.SetSkillCDValue(p.IncSkillCD(-1), p.GetSkillMaxCD(true));
        if (_godPet != null && godball != null)
            godball.primaryBranch.AddCharge(1);
        destroyedInRound.Clear();
        MoveSetRemain(moveLimit + ExtraMoves(), false);
        updateTurnUI();
        changeGameState(GameState.GAME_PLAYING);
        _canPlay = _petCanCastSkill = true;
        currentMode.NextRound(false);
        BuffsMoveStart();
        checkPlayerPetsSkillReady();
        displayAvailableBlocks();
        if (ui != null && ui.roundLimit != null)
            ui.roundLimit.SetRound(currentMode.roundTotal);
    }

    /// <summary>The moves the player team's move buffs add (or take).</summary>
    protected int ExtraMoves()
    {
        return GetAllBuffs<Status_Move>(true, false).Where(b => b.isEffect && !b.isEnd).Sum(b => b.GetExtraMove());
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

    /// <summary>The team's death loses the battle; the enemies' count is taken again (the attack flow takes a cleared wave).</summary>
    protected virtual void hpStatusCheck()
    {
        checkAllEnemyDead = false;
        if (currentMode != null && !_gameEnd && currentMode.IsPlayerDead)
            CheckLose();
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

    /// <summary>The next wave's enemies come (play waits for their entry, and for the battle's start).</summary>
    protected virtual IEnumerator NextWave()
    {
        changeGameState(GameState.GAME_WORKING);
        currentMode.NextWave();
        if (ui != null && ui.enemyHpBar != null)
            ui.enemyHpBar.StopAllCoroutines();
        yield return StartCoroutine(createEnemyPets());
        checkAllEnemyDead = false;
        if (!isInitBattle)
            changeGameState(GameState.GAME_PLAYING);
        coNextWave = null;
    }

    /// <summary>All waves cleared: the battle's post-story plays, then the mode's clear flow, then the win is sent and its result shown (a guide's flow ends there; a dry play, a replay, tells its finish; a death match's goes on to its next team battle or its result).</summary>
    internal virtual IEnumerator GameClear(bool force = false)
    {
        if (_gameEnd && !force)
            yield break;
        _gameEnd = true;
        _canPlay = false;
        changeGameState(GameState.GAME_RESULT);
        battleClearCloseAutoBattle();
        yield return StartCoroutine(PlayStory(postStoryNode));
        yield return StartCoroutine(currentMode.GameClear());
        if (IsDeathMatch)
            StartCoroutine(DeathMatchBattleEnd(true));
        else if (!isGuide && !_currentBattle.Meta.DryPlay)
            battleEnd(response =>
            {
                afterBattleWin(response);
                showResultPage(response, gameObject, true);
            });
        else if (_currentBattle.Meta.DryPlayFinish != null)
            _currentBattle.Meta.DryPlayFinish();
    }

    /// <summary>
    /// The player lost (reason, or the cause given: "Over Round Limit"): the loss is sent and its
    /// result shown (a death match goes on as on a win), or a forced quit goes straight back to the main scene.
    /// </summary>
    protected IEnumerator GameOver(SocketReason reason, bool withEaster, bool forceQuit, string cause = null)
    {
        if (_gameEnd)
            yield break;
        _gameEnd = true;
        _canPlay = false;
        changeGameState(GameState.GAME_END);
        battleClearCloseAutoBattle();
        gameLog["lose"] = cause ?? reason.ToString();
        if (forceQuit)
            initMainSceneAndUnloadCaches();
        else if (IsDeathMatch)
            StartCoroutine(DeathMatchBattleEnd(false));
        else if (!isGuide && !_currentBattle.Meta.DryPlay)
            battleEnd(response => showResultPage(response, gameObject, false), gameLog["lose"].Value);
        else if (_currentBattle.Meta.DryPlayFinish != null)
            _currentBattle.Meta.DryPlayFinish();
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

    /// <summary>
    /// Sends the battle's end to the route setBattleEndApi gives (with the log id and the cause) and
    /// hands the answer to callback: null when the request failed. A subspace boss's answer carries
    /// its record, kept before the result shows.
    /// </summary>
    protected virtual void battleEnd(Action<JSONNode> callback, string cause = "")
    {
        JSONNode postNode = new JSONClass();
        postNode["battle_log_id"] = _currentBattle.Meta.BattleLogId;
        postNode["cause"] = cause;
        string path = setBattleEndApi(postNode);
        Hashtable form = new Hashtable();
        foreach (string key in new List<string>(postNode.Keys))
            form[key] = postNode[key].Value;
        APIRequest.APICall(path, NetworkHandler.HTTP_METHOD_POST, form, response =>
        {
            if (IsSubspaceBoss)
                SubspaceManager.Instance.UpdateUserBossRecord(response["record"]);
            callback(response);
        }, () => callback(null));
    }

    /// <summary>A stage battle's end: won or lost, its rounds and highest combo, the missions reached and the helper (a subspace boss's also its id and HP left).</summary>
    protected virtual string setBattleEndApi(JSONNode postNode)
    {
        bool win = _gameState != GameState.GAME_END;
        TeamateData helper = MainGameController.RunningGame.playerInfo.selectedTeamateData;
        postNode["win"] = win ? "1" : "0";
        postNode["round"] = currentMode.roundTotal.ToString();
        postNode["combo"] = currentMode.comboHighest.ToString();
        postNode["missions"] = string.Join(",", MissionInfos(win).Select((m, i) => m.done ? _currentBattle.Meta.Missions[i].SerialId : null).Where(id => id != null).ToArray());
        postNode["teammate_id"] = helper != null ? helper.UserID : "";
        // A subspace boss's end goes to its own route, with the boss's HP left.
        if (IsSubspaceBoss)
        {
            postNode["battle_id"] = _currentBattle.BattleId;
            postNode["current_hp"] = ((int)_enemyPets.Where(p => p.PetData.IsBoss).Sum(p => p.GetHP())).ToString();
            return APIPath.SubspaceBossBattleEnd;
        }
        if (_currentBattle.IsPVPTower)
            return APIPath.PVPTower_BattleEnd + _currentBattle.BattleId;
        return APIPath.BattleEnd.Replace("%BATTLE_ID%", _currentBattle.BattleId);
    }

    /// <summary>The battle's (first three) missions: reached now (a stage battle's marks, on a win) and done before.</summary>
    protected List<Selvotro.MissionInfo> MissionInfos(bool win)
    {
        PlayerData me = MainGameController.RunningGame.playerInfo;
        string key = _currentBattle.ChapterId == "997" || _currentBattle.ChapterId == "998" ? "event_battle_mission" : "battle_mission";
        var before = me.MetaNode[key]?[_currentBattle.ChapterId]?[_currentBattle.BattleId] as Newtonsoft.Json.Linq.JArray;
        var list = new List<Selvotro.MissionInfo>();
        foreach (BattleMission m in _currentBattle.Meta.Missions.Take(3))
            list.Add(new Selvotro.MissionInfo
            {
                rewardData = m.RewardData,
                num = m.RewardData.Value,
                alreadyDone = before != null && before.Any(x => x.ToString() == m.SerialId),
                done = win && modeNormal != null && modeNormal.missionMarker.IsDone(m.MissionId)
            });
        return list;
    }

    /// <summary>
    /// The result: the outcome goes to the activity stream; a win's answer shows the result page
    /// (the missions with their rewards, the account's experience, the drops, the helper to
    /// befriend), whose ending button returns to the main scene; a PvP-tower battle's answer carries
    /// the run on, and its win shows the reward cards, whose leave button returns there; a loss, a
    /// failed request or a battle without missions (a guild raid) shows a notice that returns there.
    /// </summary>
    protected virtual void showResultPage(JSONNode responseObject, GameObject fromObj, bool isWin)
    {
        changeGameState(GameState.GAME_RESULT_SCORE_SUMMARY);
        PlayerData me = MainGameController.RunningGame.playerInfo;
        List<Selvotro.MissionInfo> missions = MissionInfos(isWin);
        var rewards = new List<RewardData>();
        if (responseObject != null)
            foreach (JSONNode node in responseObject["rewards"].Childs)
                rewards.Add(new RewardData(node));
        BattleObject b = _currentBattle;
        UserActivityStream.Instance.BattleResult(new StageBattleResult(b.ChapterId, b.StageId, b.BattleName, b.difficulty.ToString(), b.ssType,
            GetPlayerTeam().Select(p => p.PetData.pet_id).ToList(), 0, 0, b.Meta.ApCost, isWin, isWin ? 0 : 1,
            missions.Count(m => m.done || m.alreadyDone), rewards, rewards.Where(r => r.RewardType == RewardType.Gold).Sum(r => r.Value)));
        if (isWin)
            UserActivityStream.Instance.CompleteBattle(b);
        else
            UserActivityStream.Instance.LoseBattle(b, gameLog["lose"].Value);
        if (b.IsPVPTower && responseObject != null)
            PVPTowerManager.instance.ImportTowerData(responseObject);
        if (b.IsPVPTower && isWin && responseObject != null)
        {
            GameObject cards = Instantiate(Resources.Load<GameObject>("Prefabs/PVPTower/PVPTowerCardController"), ui.drawAfter != null ? ui.drawAfter : transform);
            cards.name = "PVPTowerCardController";
            cards.GetComponent<PVPTowerCardController>().Setup(rewards, BackToMenu);
            return;
        }
        if (!isWin || responseObject == null || missions.Count == 0)
        {
            Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get(!isWin ? "battle_lose" : responseObject == null ? "battle_result_error" : "battle_win"), "", BackToMenu);
            return;
        }
        GameObject page = Instantiate(Resources.Load<GameObject>("Prefabs/Battle/BattleEndResult"), ui.drawAfter != null ? ui.drawAfter : transform);
        page.name = "BattleEndResult";
        Selvotro.BattleEndResult result = page.GetComponent<Selvotro.BattleEndResult>();
        result.MissionStatus(missions);
        result.InitialMissionReward(missions);
        JSONNode level = responseObject["level"];
        if (level["base"].Count == 0)
            level = JSON.Parse(string.Format("{{\"old\":{{\"lv\":{0},\"exp\":{1}}},\"new\":{{\"lv\":{0},\"exp\":{1}}},\"base\":[[{2},{3}]]}}",
                me.Level, me.ExpAmount, me.CurrentLevelBaseExp, Mathf.Max(1, me.NextLevelBaseExp - me.CurrentLevelBaseExp)));
        result.AccountLevelInfo(level, me);
        result.RewardData(rewards);
        result.RewardEnergy = responseObject["energy"].AsInt;
        TeamateData helper = me.selectedTeamateData;
        if (helper != null && helper.FdStatus == TeamateData.FriendRequestStatus.NONE)
            result.InviteNewFriend(helper);
        for (int i = 0; i < missions.Count; i++)
        {
            MissionResultCell cell = NGUITools.AddChild(page, Resources.Load<GameObject>("Prefabs/Battle/MissionResultCell")).GetComponent<MissionResultCell>();
            cell.ImportMission(b.Meta.Missions[i]);
            cell.Status = missions[i].alreadyDone ? MissionResultCell.MissionStatus.Got : missions[i].done ? MissionResultCell.MissionStatus.Just_Get : MissionResultCell.MissionStatus.Not_Get;
        }
        result.endingButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(BackToMenu);
        result.IsEnd = true;
    }

    /// <summary>Ends the battle and returns to the main scene (to the page the battle came from, when it says).</summary>
    public void BackToMenu()
    {
        SetupRestorePageID();
        BattleManager.EndCurrentBattle();
        MainGameController.initMainGameScene(true);
        initMainSceneAndUnloadCaches();
    }

    /// <summary>Leaves the battle for the main scene and drops the battle caches.</summary>
    protected void initMainSceneAndUnloadCaches()
    {
        Time.timeScale = 1f;
        Resources.UnloadUnusedAssets();
        MainGameController.NextMenuScene();
    }

    protected void pauseAllChildrenOnGameObject(GameObject go, bool pause)
    {
        if (go == null)
            return;
        foreach (Animator a in go.GetComponentsInChildren<Animator>(true))
            a.speed = pause ? 0f : 1f;
    }

    /// <summary>
    /// Names the page the battle came from, for the main scene to open on return: a stage's (its
    /// restore info holds "stage"; subspace ones keep theirs), a god level-up's, explore, the PvP
    /// tower or the death match. Other battles return to the main page.
    /// </summary>
    protected virtual void SetupRestorePageID()
    {
        RestorePageAction restore = MainGameController.RunningGame.RestorePageAction;
        if (restore.Info != null && restore.Info.Contains("stage") && !_currentBattle.IsSubspaceStage && !IsSubspaceBoss)
            restore.PageId = RestorePageId.Story;
        else if (restore.Info != null && restore.Info.Contains("god_level_up"))
            restore.PageId = RestorePageId.GodLevelUp;
        else if (_currentBattle.IsExplore)
            restore.PageId = RestorePageId.Explore;
        else if (_currentBattle.IsPVPTower)
            restore.PageId = RestorePageId.PVP_Tower;
        else if (IsDeathMatch)
            restore.PageId = RestorePageId.DeathMatch;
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
    /// Spends n moves (never below 0) and counts them, also in the mode's moveRound. The player
    /// pets charge their attack with the move's runes first; a spent move ends (WhenMoveEnd) and the
    /// delayed skills count it. The next move starts once the move has settled
    /// (showMoveCountDownAnimation, after the mode's AfterBlocksDestroy); the round's first move
    /// starts in the mode's StepRound/NextRound.
    /// </summary>
    public void MoveUsed(int n)
    {
        n = Mathf.Min(n, moveRemain);
        if (n <= 0)
            return;
        if (modeLinkGame != null)
            foreach (Pet p in GetPlayerTeam())
                ChargeAttack(p, RunesOf(p, modeLinkGame.blocksThisMove.current));
        moveRemain -= n;
        moveCount += n;
        currentMode.moveRound = currentMode.moveRound + n;
        foreach (Status_Buff b in TickingBuffs())
            if (!b.isEnd)
                b.WhenMoveEnd();
        RemoveEndedTickingBuffs();
        CheckDelayedSkills(GetTeam(true, true, true));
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
    public Block[,] _tiles = new Block[BOARD_WIDTH, BOARD_HEIGHT];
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
    [NonSerialized] public Block _lastDropDownBlock;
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
        return null;
    }

    /// <summary>A new special block object of the type (its family's group), or null for a colour.</summary>
    protected GameObject pushNewSpecialBlockObjectForType(BlockType type)
    {
        if ((int)type < (int)BlockType.MATCHED_1LINE)
            return null;
        int family = (int)type < 300 ? (int)type / 10 % 10 + 1 : 0;
        return specialBlockObject(type, (BlockItemGroup)family);
    }

    /// <summary>The colour block prefab of a colour type (red 0, blue 1, green 2, yellow 3).</summary>
    protected static int ColorIndex(BlockType type)
    {
        return Mathf.Clamp((int)type - 1, 0, 3);
    }

    /// <summary>Takes a colour block of prefab index r from its pool (or makes one), reset for the board.</summary>
    protected Block pushNewColorBlock(int r, bool checkEmpty = true)
    {
        GameObject obj = null;
        if (poolBlocks.ContainsKey(r) && poolBlocks[r].Count > 0)
            obj = poolBlocks[r].Dequeue();
        else
            obj = Instantiate(_blocksPrefab[Mathf.Clamp(r, 0, _blocksPrefab.Length - 1)]);
        obj.SetActive(true);
        Block b = obj.GetComponent<Block>();
        b.pool = r;
        b.StackReset();
        return b;
    }

    /// <summary>A new colour block of prefab index r, put at the top of column x.</summary>
    protected virtual Block pushNewItem(int r, int x, bool checkEmpty = true)
    {
        Block b = pushNewColorBlock(r, checkEmpty);
        PushIntoGroup(b, x);
        return b;
    }

    /// <summary>Puts newBlock in old's cell and recycles old.</summary>
    protected void replaceWithBlock(Block newBlock, Block old, bool animate, float delay, bool triggerred)
    {
        if (newBlock == null || old == null)
            return;
        int x = old.x, y = old.y;
        RecycleBlock(old);
        newBlock.transform.SetParent(groupBlocks.transform, false);
        SetCell(newBlock, x, y);
        newBlock.transform.localPosition = blocks.GetPosition(x, y);
        newBlock.dropFin = true;
        newBlock.isTriggerred = triggerred;
        _tiles[x, y] = newBlock;
    }

    protected void replaceWithSpecialBlockType(BlockType type, Block old, bool animate, float delay = 0f)
    {
        GameObject obj = pushNewSpecialBlockObjectForType(type);
        replaceWithBlock(obj != null ? obj.GetComponent<Block>() : pushNewColorBlock(ColorIndex(type), false), old, animate, delay, false);
    }

    protected void replaceWithNewBlockType(BlockType type, Block old, bool animate, float delay, bool log)
    {
        if ((int)type >= (int)BlockType.MATCHED_1LINE)
            replaceWithSpecialBlockType(type, old, animate, delay);
        else
            replaceWithBlock(pushNewColorBlock(ColorIndex(type), false), old, animate, delay, false);
    }

    /// <summary>Takes a block off the board into its pool (inactive, under the pool group).</summary>
    protected void RecycleBlock(Block b)
    {
        if (b == null)
            return;
        if (b.x >= 0 && b.y >= 0 && b.x < BoardW && b.y < BoardH && _tiles[b.x, b.y] == b)
            _tiles[b.x, b.y] = null;
        b.isSeleced = false;
        b.isStacked = false;
        b.isTriggerred = false;
        if (!poolBlocks.ContainsKey(b.pool))
            poolBlocks[b.pool] = new Queue<GameObject>();
        b.gameObject.SetActive(false);
        b.transform.SetParent(transBlocks, false);
        poolBlocks[b.pool].Enqueue(b.gameObject);
    }

    /// <summary>Counts the rune (for the move's charge, the skill conditions and the missions) and takes the block off the board.</summary>
    protected virtual void destroyBlock(Block b)
    {
        if (b == null)
            return;
        int t = b._type;
        destroyedInLink[t] = (destroyedInLink.ContainsKey(t) ? destroyedInLink[t] : 0) + 1;
        destroyedInRound[t] = (destroyedInRound.ContainsKey(t) ? destroyedInRound[t] : 0) + 1;
        if (modeLinkGame != null)
        {
            modeLinkGame.blocksThisMove.current.Add((BlockType)t);
            modeLinkGame.destroyRecord.Add((BlockType)t);
        }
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

    /// <summary>
    /// Drops the blocks down each column and fills the empty cells from above, a row of new blocks
    /// at a time, left to right, each falling onto its column (so a column's first new block takes
    /// its lowest empty cell): the guide's scripted drops, else a heal block when the balancer says so, else
    /// a drawn colour (or a special queued in _pushingNewSpeialBlocks). instant places them at once;
    /// else they fall, and the end of the fall calls onBlockDropDownFinished.
    /// </summary>
    protected void FillBlocks(bool instant)
    {
        refillingBlocks = true;
        for (int x = 0; x < BoardW; x++)
            for (int y = BoardH - 1, to = BoardH - 1; y >= 0; y--)
            {
                Block b = _tiles[x, y];
                if (b == null)
                    continue;
                _tiles[x, y] = null;
                _tiles[x, to] = b;
                SetCell(b, x, to--);
            }
        for (int row = 0; row < BoardH; row++)
            for (int x = 0; x < BoardW; x++)
                if (_tiles[x, 0] == null)
                    pushNewItem(NextDrop(), x, true);
        foreach (Block b in _tiles)
        {
            Vector3 to = blocks.GetPosition(b.x, b.y);
            if (instant || (Vector2)b.transform.localPosition == (Vector2)to)
            {
                b.transform.localPosition = to;
                b.dropFin = true;
            }
            else
                b.moveTo(to, 1f);
        }
        refillTime = Time.time;
        if (coRefillBlocks != null)
            StopCoroutine(coRefillBlocks);
        coRefillBlocks = instant ? null : StartCoroutine(WaitBlocksDropDown());
        refillingBlocks = !instant;
    }

    IEnumerator WaitBlocksDropDown()
    {
        do
            yield return null;
        while (isBlocksMoveToAnim());
        refillingBlocks = false;
        coRefillBlocks = null;
        onBlockDropDownFinished();
    }

    /// <summary>The type of the next dropped block: a colour's prefab index, or a special block type.</summary>
    protected int NextDrop()
    {
        BlockType scripted = modeTutorialGuide != null ? modeTutorialGuide.NextDrop() : BlockType.NONE;
        if (scripted != BlockType.NONE)
            return (int)scripted > 200 ? (int)scripted : ColorIndex(scripted);
        if (modeTutorialGuide == null && !isInitBattle && blockBalancer.ShouldHeal())
        {
            blockBalancer.dropHeal++;
            return (int)BlockType.MATCHED_HEAL1;
        }
        return blockBalancer.NextBase(GetAllBuffs<BuffDropBlocks>());
    }

    protected IEnumerator FillBlocksCoroutine()
    {
        FillBlocks(true);
        yield return null;
    }

    /// <summary>Moves every block's object to its cell's position.</summary>
    protected void ReassignTiles()
    {
        for (int x = 0; x < BoardW; x++)
            for (int y = 0; y < BoardH; y++)
                if (_tiles[x, y] != null)
                {
                    SetCell(_tiles[x, y], x, y);
                    _tiles[x, y].transform.localPosition = blocks.GetPosition(x, y);
                }
    }

    /// <summary>
    /// Puts a new block on the board: into the board's group and the lowest empty cell of column x,
    /// a board's height above it, to fall in; a block taken from its pool (hidden there) shows again.
    /// </summary>
    protected void PushIntoGroup(Block b, int x)
    {
        b.gameObject.SetActive(true);
        b.transform.SetParent(groupBlocks.transform, false);
        int y = BoardH - 1;
        while (y > 0 && _tiles[x, y] != null)
            y--;
        _tiles[x, y] = b;
        SetCell(b, x, y);
        b.transform.localPosition = blocks.GetPosition(x, y - BoardH);
    }

    /// <summary>The block's cell, which also names it ("Block" column row).</summary>
    protected static void SetCell(Block b, int x, int y)
    {
        b.SetPosition(x, y);
        b.name = "Block" + x + y;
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

    /// <summary>Clears the board for a fresh one (GameSystem_LinkMatch refills it).</summary>
    public virtual void ReloadBlocks()
    {
        foreach (Block b in _tiles)
            RecycleBlock(b);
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

    /// <summary>
    /// A move has settled: done runs, then the pets attack once the round's moves are spent, else
    /// the board is played on: the mode starts the next move (NextMove, where a guide shows its
    /// step) and its buffs start (WhenMoveStart).
    /// </summary>
    public void showMoveCountDownAnimation(EventDelegate.Callback done)
    {
        if (done != null)
            done();
        if (MoveGetRemain() <= 0)
            GoAttack();
        else if (!_gameEnd)
        {
            currentMode.NextMove();
            BuffsMoveStart();
            if (_gameState == GameState.GAME_DESTROYING_BLOCK)
                changeGameState(GameState.GAME_PLAYING);
        }
        displayAvailableBlocks();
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

    /// <summary>The charged pets attack now, unless an attack runs, the battle ended or a chain is still falling.</summary>
    protected void GoAttack()
    {
        if (_gameEnd || coAttack != null || !_onFinishedBlocksDropDown)
            return;
        _petCanCastSkill = false;
        changeGameState(GameState.GAME_ATTACKING);
        coAttack = StartCoroutine(AttackFlow());
    }

    /// <summary>
    /// The player's attack: each charged pet that may act hits its target, every buff hearing the
    /// flow's start and end; then the battle goes on (AfterAction), the enemies answering once the
    /// round's moves are spent.
    /// </summary>
    protected virtual IEnumerator AttackFlow()
    {
        yield return null;
        AttackStartUI();
        TickingBuffs().ForEach(b => b.BeforeAttackFlow());
        foreach (Pet p in GetPlayerTeam())
        {
            CurrentRoundAttack attack = p.CurrentNormalAttack;
            p.CurrentNormalAttack = null;
            p.KeepingDamage.Value = 0;
            if (p.battleIcon != null)
                p.battleIcon.SetAttackChargeValue(0, false);
            Pet target = AttackTarget(p);
            if (attack == null || target == null || !p.InBattle() || p.negative.Sleep || p.negative.Paralysis)
                continue;
            PetHit(p, target, attack);
            yield return new WaitForSeconds(0.2f);
        }
        TickingBuffs().ForEach(b => b.AfterAttackFlow());
        AttackEndUI();
        yield return StartCoroutine(AfterAction(MoveGetRemain() <= 0));
        coAttack = null;
    }

    /// <summary>
    /// After the player's attack or skill: a cleared wave brings the next one (a new round) or wins
    /// the battle; a spent round lets the enemies answer, then the next round starts, unless the
    /// team died or the round limit is passed (a loss); else the board is played on.
    /// </summary>
    protected IEnumerator AfterAction(bool roundOver)
    {
        if (_gameEnd)
            yield break;
        if (isAllEnemyDead(true))
        {
            if ((int)currentMode.wave >= _waves.Count)
                yield return StartCoroutine(GameClear());
            else
            {
                yield return StartCoroutine(NextWave());
                yield return StartCoroutine(WaveEntry());
            }
            yield break;
        }
        if (!roundOver)
        {
            changeGameState(GameState.GAME_PLAYING);
            displayAvailableBlocks();
            yield break;
        }
        yield return StartCoroutine(EnemyTurn());
        if (_gameEnd)
            yield break;
        currentMode.StepRound();
        if (currentMode.IsOverRoundLimit() && currentMode.LostIfOverRoundLimit())
            yield return StartCoroutine(GameOver(SocketReason.LoseDeath, false, false, "Over Round Limit"));
    }

    /// <summary>
    /// The enemies' turn at the round's end: their attack and skill turns count down; each whose
    /// turn has come and who may act casts its skill when charged, else hits a player pet (harder
    /// as the stage's rounds go on), and its turn starts again.
    /// </summary>
    protected virtual IEnumerator EnemyTurn()
    {
        decreaseTurn();
        descreaseEnemyPetsSkillTurn();
        foreach (Pet e in GetEnemyTeam())
        {
            if (_gameEnd || currentMode.IsPlayerDead)
                break;
            if (!e.InBattle() || e.AttackCD > 0)
                continue;
            e.AttackCD.Value = Mathf.Max(1, (int)e.PetData.AttackMaxCd);
            if (e.negative.Sleep || e.negative.Paralysis)
                continue;
            if (e.runtimeSkill.IsSkillReady() && !IsNagativeSkillBlockSkill(e))
                PetSkillcast(e);
            else
            {
                CurrentRoundAttack attack = calculateCurrentTurnNormalDamage(e);
                attack.x.Value *= 1f + _currentBattle.Meta.GetEnemyExtrAattackPercent(this);
                Pet target = AttackTarget(e);
                if (target != null)
                    PetHit(e, target, attack);
            }
            yield return new WaitForSeconds(0.3f);
        }
        updateTurnUI();
    }

    /// <summary>The one a pet hits: for a player pet the enemy the player picked, else the first standing; for an enemy a random player pet.</summary>
    protected Pet AttackTarget(Pet p)
    {
        Pet picked = p.IsPlayer ? targetedPets.FirstOrDefault(t => t != null && t.InBattle()) : null;
        return picked ?? SC_FindTargets(p, FactionTarget.Enemy, p.IsPlayer ? CharacteristicTarget.All : CharacteristicTarget.Random).FirstOrDefault(t => t.InBattle());
    }

    /// <summary>
    /// One hit of sender on target: the final damage (crit, block, element factor, damage buffs),
    /// changed by every buff's BeforeAttack, taken from the target's side; then every buff's
    /// AfterAttack, whose sum the sender takes back (reflection). Returns the damage done.
    /// </summary>
    protected int PetHit(Pet sender, Pet target, CurrentRoundAttack attack)
    {
        sender.AttackOnTarget.Clear();
        DamageContainer hit = calculateFinalDamage(attack, target, sender);
        List<Status_Buff> buffs = TickingBuffs();
        int damage = hit.damage;
        foreach (Status_Buff b in buffs)
            damage += b.BeforeAttack(sender, target, damage, attack.isSkillAttack);
        sender.AttackOnTarget[target] = hit;
        int done = Mathf.FloorToInt(damageOnPet(sender, target, Mathf.Max(0, damage)));
        displayDamage(target, done, false, hit.isCritical, hit.isBlocked);
        target.AttackedPlay(sender, (BlockType)(int)attack.z, hit.isCritical);
        if (_hitCombo != null)
            _hitCombo.addCombos(1);
        int reflect = 0;
        foreach (Status_Buff b in buffs)
            reflect += b.AfterAttack(sender, target, done, attack.isSkillAttack);
        sender.GetAllBuffs<Status_Buff>().ForEach(b => b.AfterAttack(sender, attack.isSkillAttack));
        if (reflect > 0 && sender.IsAlive())
            ReflectDamage(sender, reflect);
        return done;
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

    /// <summary>
    /// Takes damage from the victim: a player pet's from the team's shared HP, an enemy's from its
    /// own (the enemies' HP bar shows it; a fallen enemy leaves the field and every buff hears it;
    /// the guild raid sends the attacker's hits). Returns the damage done.
    /// </summary>
    public virtual float damageOnPet(Pet attacker, Pet victim, float damage, bool couldSpread = true, bool log = true)
    {
        if (victim == null || damage <= 0f || _gameEnd)
            return 0f;
        if (victim.IsPlayer)
        {
            float had = currentMode.GetPlayerHP(true);
            damageOnPlayer(damage);
            return Mathf.Min(had, damage);
        }
        float done = Mathf.Min(victim.GetHP(), damage);
        victim.setHP(victim.GetHP() - done);
        if (ui != null && ui.enemyHpBar != null)
            ui.enemyHpBar.Set(currentMode.GetEnemyHP(), currentMode.GetEnemyHPMax(true));
        if (victim.IsDead())
        {
            TickingBuffs().ForEach(b => b.SomeoneDead(victim));
            victim.gameObject.SetActive(false);
        }
        if (attacker != null && IsGuildBoss)
            GuildRaidSendDamage(attacker);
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

    /// <summary>
    /// Adds the damage buffs' changes of a hit to the list: the sender's damage dealt (up or down)
    /// against this target, and the target's damage taken (up or down) from the hit's rune.
    /// </summary>
    protected void PetBuffDamageCalculate(ref List<float> buffedDamage, Pet sender, Pet target, float oriDamage, CurrentRoundAttack attack)
    {
        if (buffedDamage == null)
            buffedDamage = new List<float>();
        foreach (BuffAttackDamage b in sender.GetAllBuffs<BuffAttackDamage>().Where(b => b.isEffect && !b.isEnd))
            buffedDamage.Add((b is BuffAttackDamage.Down ? -1f : 1f) * b.GetAttack(target, oriDamage, attack.isSkillAttack));
        foreach (BuffSelfDamage b in target.GetAllBuffs<BuffSelfDamage>().Where(b => b.isEffect && !b.isEnd))
            buffedDamage.Add((b is BuffSelfDamage.Down ? -1f : 1f) * b.GetAttack(oriDamage, (BlockType)(int)attack.z, attack.isSkillAttack));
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

    /// <summary>The raid boss's damage and heals, logged and broadcast to the room.</summary>
    public void Boss_Damage(params JSONNode[] damages)
    {
        if (damages == null || damages.Length == 0 || !IsGuildBoss)
            return;
        var arr = new JSONArray();
        foreach (JSONNode n in damages)
            arr.Add(n);
        gameLog["boss_damage"] = arr;
        JSONNode node = new JSONClass();
        node["battle_coop_id"] = _currentBattle.Meta.BattleCoopId;
        node["damage"] = arr;
        if (GlobalSocket.Instance.isRegistered)
            GlobalSocket.Instance.Emit("on_broadcast_damage", node);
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
        foreach (Pet p in GetPlayerTeam())
        {
            bool ready = p.IsAlive() && p.runtimeSkill.HasSkill && p.runtimeSkill.IsSkillReady();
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

    /// <summary>
    /// The pet casts its active skill: each property whose conditions hold applies its effects by id
    /// (the effect dispatcher: buffs, heals, statuses), the skill's damage hits its targets on the
    /// other side through the damage formula, the cooldown starts again and the pet's buffs hear
    /// it. A player's cast that clears the wave goes on as an attack does.
    /// </summary>
    protected void PetSkillcast(Pet pet)
    {
        playingSkill = true;
        currentMode.SkillCast(pet);
        SkillInfo_v2 skill = pet.runtimeSkill.skill;
        foreach (SkillProperty_v2 property in skill.Properties)
            if (property.Conditions.Count == 0 || checkConditionProperties(pet, property.Conditions, (int)SkillConditionUnit.Passive))
                checkAffectProperties(pet, property.Affects);
        List<Pet> targets;
        CurrentRoundAttack attack = calculateCurrentSkillDamage(pet, skill, out targets);
        foreach (Pet target in targets)
            if (target.IsPlayer != pet.IsPlayer && target.InBattle())
                PetHit(pet, target, attack);
        pet.SetSkillCD(pet.GetSkillMaxCD(true));
        if (pet.IsPlayer && pet.battleIcon != null)
            pet.battleIcon.SetSkillCDValue(pet.GetSkillCD(), pet.GetSkillMaxCD(true));
        pet.GetAllBuffs<Status_Buff>().ForEach(b => b.AfterSkill());
        currentMode.SkillCastEnd(pet);
        playingSkill = false;
        checkPlayerPetsSkillReady();
        if (pet.IsPlayer && coAttack == null && !_gameEnd && !_currentBattle.Meta.DryPlay)
            coAttack = StartCoroutine(SkillEnd());
    }

    /// <summary>A player's cast has played: play goes on (the auto battle thinks again), the wave it cleared moves on, or a round whose moves are spent ends.</summary>
    IEnumerator SkillEnd()
    {
        yield return new WaitForSeconds(0.5f);
        isAutoCalculating = false;
        yield return StartCoroutine(AfterAction(MoveGetRemain() <= 0));
        coAttack = null;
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
        if (_hitCombo != null)
            _hitCombo.resetCombo();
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

    #region PvP dry play
    /// <summary>
    /// Plays a PvP team battle at once, with no board or screen (the battle verifier re-plays a
    /// record so): both teams come in with the PvP multipliers and their passive skills, the draws
    /// seeded by the record; each round every standing pet acts in turn, the player's side first,
    /// casting its skill when charged, else hitting the other side with a full attack (three
    /// runes). It ends when a side falls or the round limit (0: none) passes, a loss.
    /// </summary>
    public static PVPMatchResult DryPlayPVP(PlayerBattleTeam mine, PlayerBattleTeam theirs, string seed, int roundLimit)
    {
        GameObject go = new GameObject("PVPDryPlay");
        CoreGameSystem core = go.AddComponent<CoreGameSystem>();
        BattleMode mode = go.AddComponent<BattleMode_Normal>();
        core.enabled = mode.enabled = false;
        core.currentMode = mode;
        mode.core = core;
        core.m_IsQuickPVPMode = true;
        core._currentBattle = mode.battle = new BattleObject { IsPVPBattle = true };
        core._currentBattle.Meta.DryPlay = true;
        core._arcR = new RandomTable(seed);
        core._playerPets = core.DryTeam(mine, false);
        core._enemyPets = core.DryTeam(theirs, true);
        core.CheckPassiveSkills();
        var result = new PVPMatchResult();
        while (core.PVPGoesOn(result, roundLimit))
            core.PVPRound(result);
        result.isWin = mode.IsEnemyDead && !mode.IsPlayerDead;
        Destroy(go);
        return result;
    }

    /// <summary>Whether a PvP battle goes on: no side has fallen and the round limit (0: none) is not reached.</summary>
    bool PVPGoesOn(PVPMatchResult result, int roundLimit)
    {
        return !_gameEnd && !currentMode.IsPlayerDead && !currentMode.IsEnemyDead && (roundLimit <= 0 || result.RoundPass < roundLimit);
    }

    /// <summary>One PvP round: every standing pet acts in turn, the player's side first (its skill when charged, else a full attack, which the round's combo counts).</summary>
    void PVPRound(PVPMatchResult result)
    {
        BattleMode mode = currentMode;
        result.RoundPass++;
        int combo = 0;
        foreach (Pet p in GetTeam(true, true))
        {
            if (!p.IsAlive() || _gameEnd || mode.IsPlayerDead || mode.IsEnemyDead || p.negative.Sleep || p.negative.Paralysis)
                continue;
            float before = GetTeam(true, true).Sum(x => x.GetHP());
            if (p.runtimeSkill.IsSkillReady() && !IsNagativeSkillBlockSkill(p))
                PetSkillcast(p);
            else if (AttackTarget(p) != null)
            {
                p.DestroyedRune.Value = 3;
                PetHit(p, AttackTarget(p), calculateCurrentTurnNormalDamage(p));
                if (p.IsPlayer)
                    combo++;
            }
            long dealt = (long)Math.Max(0f, before - GetTeam(true, true).Sum(x => x.GetHP()));
            if (p.IsPlayer)
                result.PlayerDamageDeal += dealt;
            else
                result.EnemyDamageDeal += dealt;
        }
        result.ComboHighest = Math.Max(result.ComboHighest, combo);
        roundEnd(result.RoundPass);
        foreach (Pet p in GetTeam(true, true))
            p.IncSkillCD(-1);
    }

    /// <summary>A PvP battle on screen (a match, a tower room, a replay) plays itself as the dry play does, a round a second, to its win, loss or round limit (a loss); the mode keeps its rounds and highest combo for the end.</summary>
    protected IEnumerator PlayPVP()
    {
        var result = new PVPMatchResult();
        int roundLimit = _currentBattle.Meta.roundLimit;
        while (PVPGoesOn(result, roundLimit))
        {
            yield return new WaitForSeconds(1f);
            PVPRound(result);
            currentMode.roundTotal = result.RoundPass;
            currentMode.comboHighest = result.ComboHighest;
        }
        if (currentMode.IsEnemyDead && !currentMode.IsPlayerDead)
            yield return StartCoroutine(GameClear());
        else
            yield return StartCoroutine(GameOver(SocketReason.LoseDeath, false, false, currentMode.IsPlayerDead ? null : "Over Round Limit"));
    }

    /// <summary>
    /// A death match's team battle ended (its outcome is the seeded play's; the chat server has the
    /// match, so no end is sent): while the match goes on, the team battle's result shows for a
    /// while and the next team battle loads; at its end the result page shows the match's win or
    /// loss with the score and currency it brings and each team battle's result, and its confirm
    /// returns to the death-match page (BackToMenu's restore).
    /// </summary>
    IEnumerator DeathMatchBattleEnd(bool win)
    {
        DeathMatchGameInfo match = _currentBattle.DeathMatch;
        match.AddResult(win);
        GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/Battle/DeathMatchResultPage"), ui != null && ui.drawAfter != null ? ui.drawAfter : transform);
        go.name = "DeathMatchResultPage";
        DeathMatchResultPage page = go.GetComponent<DeathMatchResultPage>();
        if (match.HasNextBattle)
        {
            bool shown = false;
            UniRx.Observable.Subscribe(page.Show(win), _ => { }, () => shown = true);
            while (!shown)
                yield return null;
            match.PrepareNextBattle(ref _currentBattle);
            BattleManager.PrepareBattle(_currentBattle);
            MainGameController.RunningGame.SwitchToLevelAsyncly(GameSceneLevel.Game_PVP);
            yield break;
        }
        page.setBattleResults(match.results.ToArray());
        UniRx.Observable.Subscribe(page.Show(match.IsWin, true, match.IsWin ? match.winScore : 0, match.IsWin ? match.winCurrency : match.loseCurrency), _ => { }, BackToMenu);
    }

    /// <summary>A dry play's side: the team's pets with the PvP multipliers.</summary>
    List<Pet> DryTeam(PlayerBattleTeam team, bool enemy)
    {
        var pets = new List<Pet>();
        foreach (PetSerializedData_v2 data in team.PetList)
            createPetPanelObject(data, false, panel =>
            {
                Pet p = panel.PetObj;
                p.setIsEnemy(enemy);
                p.listIndex = p._tag = pets.Count;
                p.Ability.hp = p.Ability.hpMax *= Config.pvpHpMultiple;
                p.Ability.atk *= Config.pvpAtkMultiple;
                p.Ability.rhp *= Config.pvpRhpMultiple;
                pets.Add(p);
            });
        return pets;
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
    /// <summary>A move settled: the room hears it; played single, the next move is this player's at once.</summary>
    protected void Coop_DestroyFinish()
    {
        CoopEmit("destroy_finish", new JSONClass());
        if (switchToSingle && MoveGetRemain() > 0)
            showMoveCountDownAnimation(null);
    }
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
