//ConfigData.cs - 2018.06.21
using UnityEngine;

/// <summary>
/// Tuning values stored as a Unity asset. The initializers are only what a newly created asset
/// starts with; once the asset is saved, its serialized values win. Editing a default here
/// therefore leaves existing assets unchanged, and renaming a field drops the value stored under
/// the old name.
/// </summary>
public class ConfigData : ScriptableObject
{
	/// Start Base
	public string AppVersion = "1.0";
	public string BuildVersion = "1.0.0.0";
	public string TalkingDataChannel = "Symenia";
	public string TalkingDataAppID = "";
	/// End
	
	
	// OneSignal AppID
	public string OneSignalAppID = "";
	// Appsflyer
	public string appsFlyerDevKey = "";
    public string appsFlyerAndroidPackageName = "";
    public string appsflyerIOSAppID = "";
    /// **************************** Localization()
	public string LangDefault = "en";
	public bool LangEveryStart = false;
	public bool LangAbleChange = true;
	///////////////////////////////////////////

	/// **************************** SoundManager()
	public float VolumeBgm = 1;
	public float VolumeSfx = 0.7f;
	public float VolumeVoice = 0.8f;
	///////////////////////////////////////////








	public int noticeDays = 3;
	/// <summary>
	/// From here on, the flags switch behaviour on or off, while the ints and floats hold counts,
	/// multipliers and durations whose units the names don't give. Check the reading code before
	/// changing magnitudes.
	/// </summary>
	public bool godHPInTeam = true;
	public bool godATKInTeam = true;
	public bool godRecoverInTeam = true;
	public bool bossBattleOpened = true;
	public bool bossBattleShowZeroScore = false;
	public int bossBattleShowRank = 5;
	public float towerHpMultiple = 1.5f;
	public float pvpHpMultiple = 1.5f;
	public float pvpAtkMultiple = 1f;
	public float pvpRhpMultiple = 1f;
	/// <summary>
	/// pvpBlockDamageReduction is a small fraction, unlike the multipliers around it that sit at or
	/// above 1, so don't assume it scales the same way.
	/// </summary>
	public float pvpCritMultiplier = 1.1f;
	public float pvpBlockDamageReduction = 0.1f;
	public bool autoEnable = true;
	public bool autoTagetBattleClear = true;
	public int autoEarlyBreakIf = 3000;
	public bool passRoundEnable = true;
	public bool autoPlaySkill = false;
	public bool autoGodSkill = false;
	public bool damageShowTotal = true;
	public bool damageShowOnPlayer = true;
	public bool damageShowOnEnemy = true;
	public bool damageShowZeroInsteadMiss = false;
	public bool showWarningIfWillDead = false;
	public bool battleMultiTargeting = true;
	public float dropInterval = 0.12f;
	public float blockHeal1Multiple = 1f;
	public float blockHeal2Multiple = 2f;
	public float blockHeal3Multiple = 3f;
	public float comboHealMultiple = 0.25f;
	public float comboPeriod = 0.5f;
	public float comboSpeedLv1 = 1f;
	public float comboSpeedLv2 = 1.1f;
	public float comboSpeedLv3 = 1.2f;
	public float comboHideDelay = 3.4f;
	public float thunderEffectDuration = 0.5f;
	public float petMoveTime = 0.15f;
	public float petRiseTime = 0.15f;
	public float petFallTime = 0.15f;
	/// <summary>
	/// passRound is a separate serialized field from passRoundEnable above; setting one leaves the
	/// other as it was.
	/// </summary>
	public bool passRound = true;
	public float petDieFadeout = 1.4f;
	public bool teamEditorEffect = false;
	public bool teamEditorReEffect = true;
	public bool teamEditorStarJump = false;
	public float teamEditorStarScale = 2f;
	public float teamEditorStarDura = 0.5f;
	public float teamEditorStarIntv = 0.1f;
	public bool teamEditorPvp = true;
	public bool battlePetMoveIn = true;
	public float battlePetMoveInTime = 0.85f;
	public float battlePetMoveInIdle = 0.3f;

    /// <summary>
    /// 战斗方块 消除一次获得 几次特殊技能充能
    /// </summary>
    public int specialPerBlocks = 4;
    /// <summary>
    /// 连击每连击几次 获得 几次特殊技能充能
    /// </summary>
    public int specialPerCombo = 2;
    /// <summary>
    /// Each Inc and Dec pair sits at 1.25 and 0.75 by default. The PvP copies are separate fields,
    /// so PvP can be tuned without touching the other pair.
    /// </summary>
    public float DamageFactorInc = 1.25f;
	public float DamageFactorDec = 0.75f;
	public float PVPDamageFactorInc = 1.25f;
	public float PVPDamageFactorDec = 0.75f;

	public float FlyParticleOffset = 50f;
	public int FlyParticleSize = 50;
	public float FlyParticleFadeIn = 0.1f;
	public float FlyParticleDelay = 0.05f;
	public float FlyParticleTime = 0.4f;
	public float FlyParticleTail = 0.12f;

	
	
	/// <summary>
	/// FlyParticleChain, poolBlocks and attackShareDamage have no initializer, so a new asset
	/// starts them at 0 and false.
	/// </summary>
	public float FlyParticleChain;
	public bool ChainBlockDestroy = false;
	public bool poolBlocks;
	public bool attackShareDamage;
	
    

	public bool balanceBlocks = true;
	public int bonusBlocks = 2;
	public int bonusBlocksIfNoMoreMove = 2;
	public bool reloadBlocksIfNoMoreMove = true;
	public float blockDamageOver3 = .15f;
	public float comboDamageMultiple = .25f;
	public int moveDefault = 3;
	public bool healBlockContinueLinks = true;
	public float thornsDamage = .2f;
	public float trapBombDamage = .1f;
	public bool coopRoomConfirmWhenLeave = true;
	public bool coopRoomAutoReady = true;
	public int coopRoomAutoWait = 15;
	public bool coopFailJoinAndCreate = false;
	public int coopStartWait = 30;
	public int coopRoomRankNear = 15;
	public bool coopTimeCouting = true;
	public int coopTimeLimit = 20;
	public int coopOverWait = 5;
	public bool coopHasBot = true;
	public bool coopShowLinking = true;
	public bool coopAskAllReborn = false;
	public bool botWouldSkill = true;
	public bool coopHasEaster = true;
	/// <summary>
	/// coopAskRebornTime is a float, while the neighbouring co-op waits are whole-number ints.
	/// </summary>
	public float coopAskRebornTime = 15;
	public int coopWaitHost = 30;
	public int coopWaitMember = 30;
	public bool singlePlayIfDisconnected = true;
	public bool ChangeHostIfDisconnected = true;
	public bool coopTakeOverHost = false;
	public int kickSelfAfterNoAction = 2;
	public bool kickSelfIfContinue = true;
	public bool kickSelfSwitchSingle = true;
	public bool coopInfinteWhenSingle = true;
	/// <summary>
	/// coopReJoin also has no initializer and starts at 0.
	/// </summary>
	public int coopReJoin;
	public int coopLostToSingle = 10;
	public bool hasEaster = true;
	public bool redirectShowSummonIfNoWay = false;
	public bool redirectHideSummonIfHasWay = false;
	public bool UseSimpleEncrypt = true;
	//Nav
	public float navUpDownDuration = .2f;
	public float navLeftRightDuration = .12f;
	//World
	public bool showHasCoopRoom = true;
	public int mailBoxHowMany = 30;
	public bool worldShowLastIfNotReach = true;
	public int chatRoomMaxMessage = 100;
	public int kizunaOpenRank = 30;
	public int renameCost = 100;
	//Asset Load
	public bool dlAllInLanding = true;
	public bool dlInSceneLoading = false;
	
	public bool dlOneBarOneFile = false;
	
	public bool dlKeepSession = true;
	public int dlMulti = 8;
	public bool dlTwoBar = true;
	public bool dlWarning = true;
	public bool dlPreviewSize = true;
	public bool dlWithCover = true;
	public bool dlAllUnzip = true;
	public int dlZipGroup = 10;
	/// <summary>
	/// Stored as a fraction (.9), not a whole-number percentage.
	/// </summary>
	public float dlZipPercent = .9f;
	public bool dlSelfClose = true;
	public bool dlInPercent = true;
	//Network
	public bool apiPostShouldRetry = false;
	/// <summary>
	/// Retrying defaults to on for GET and off for POST, and each flag has its own count of 30.
	/// </summary>
	public int apiPostRetry = 30;
	public bool apiGetShouldRetry = true;
	public int apiGetRetry = 30;
}
