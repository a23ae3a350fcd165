/*
 * Holds the game's global settings as static state: tuning values copied from a ConfigData asset,
 * paths under Application.persistentDataPath, and per-user flags stored in JSON files. Data loads
 * the asset once, and most static fields are filled from it when the class is first initialized.
 * CurrentSetting and CurrentUserData each load their file on first access and cache the parsed
 * JSON. Property setters and reset routines change the cached nodes; changes reach disk only
 * through the save methods. The text helpers strip characters from names and chat messages, cap
 * them at a UTF-8 byte budget, then check them against a word list read from ban.txt.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SimpleJSON;
using GameEngine_Pet;

public class Config {
	public const string EcchiGameID = "33";

	public static bool UI_DEBUG_MODE = false;
	
	/// <summary>
	/// Cache for the Data getter. Static initializers run in textual order, so this must be
	/// declared above the fields that read Data. If it came after them, its null initializer would
	/// wipe the asset they had already loaded, and the next access would load it again.
	/// </summary>
	public static ConfigData configData = null;
	/// <summary>
	/// Every field initialized from Data copies the asset's value once, during static
	/// initialization; later changes to the ConfigData asset do not reach these fields.
	/// </summary>
	public static string AppVersion = Data.AppVersion;
	public static string BuildVersion = Data.BuildVersion;
	/// <summary>
	/// Evaluated during static initialization. On platforms where the Android bridge throws,
	/// GenerateDeviceUniqueIdentifier returns the literal text "null".
	/// </summary>
	public static string DeviceID = GenerateDeviceUniqueIdentifier();
	public static string CheckCode = "";
	public static string APPUrl = "";
    /// <summary>
    /// Queue of package IDs, consumed first-in first-out by whatever pops them.
    /// </summary>
    public static Queue<string> PopUpPackageID = new Queue<string>();

	public static Dictionary<string, string> Languages = new Dictionary<string, string>();
	/// <summary>
	/// Filled from the saved language key the first time CurrentSetting loads the config file.
	/// </summary>
	public static string Language = "";
	public static string LanguageLast = "";
	public static string LangDefault = Data.LangDefault;
	public static bool LangAbleChange = Data.LangAbleChange;
	public static bool LangEveryStart = Data.LangEveryStart;

    public static string TalkingDataAppID = Data.TalkingDataAppID;
    public static string TalkingDataChannel = Data.TalkingDataChannel;

    public static string OneSignalAppID = Data.OneSignalAppID;

    /// <summary>
    /// Logical screen size centred on the origin, so the bounds below work out to x in -320..320
    /// and y in -568..568.
    /// </summary>
    public static readonly float GAME_SIZE_WIDTH = 640.0f;
    public static readonly float GAME_SIZE_HEIGHT = 1136.0f;
    public static readonly float GAME_RIGHT_BOUND = Config.GAME_SIZE_WIDTH / 2;
    public static readonly float GAME_LEFT_BOUND = -1 * Config.GAME_SIZE_WIDTH / 2;
    public static readonly float GAME_BOTTOM_BOUND = -1 * Config.GAME_SIZE_HEIGHT / 2;
    public static readonly float GAME_TOP_BOUND = Config.GAME_SIZE_HEIGHT / 2;

	/**
	 * For IF
	 */
	public static bool IsKenTest = false;
	public static bool RuntimeDebug = false;

	/**
	 * For appsflyer
	 */
	public static string appsFlyerDevKey = Data.appsFlyerDevKey;
	public static string appsFlyerAndroidPackageName = Data.appsFlyerAndroidPackageName;
	public static string appsflyerIOSAppID = Data.appsflyerIOSAppID;

	/**
	 * For GameFlow
	 */

	public static int renameCost = Data.renameCost;

	public static int noticeDays = Data.noticeDays;

	public static bool godHPInTeam = Data.godHPInTeam;

	public static bool godATKInTeam = Data.godATKInTeam;

	public static bool godRecoverInTeam = Data.godRecoverInTeam;

	public static bool bossBattleOpened = Data.bossBattleOpened;

	public static int bossBattleShowRank = Data.bossBattleShowRank;

	public static bool bossBattleShowZeroScore = Data.bossBattleShowZeroScore;

	public static float towerHpMultiple = Data.towerHpMultiple;

    public static float pvpHpMultiple = Data.pvpHpMultiple;

    public static float pvpAtkMultiple = Data.pvpAtkMultiple;

    public static float pvpRhpMultiple = Data.pvpRhpMultiple;

    public static float pvpCritMultiplier = Data.pvpCritMultiplier;

    public static float pvpBlockDamageReduction = Data.pvpBlockDamageReduction;

    /**
	 * For Special Blocks
	 */
	public static bool autoEnable = Data.autoEnable;

	public static bool autoTagetBattleClear = Data.autoTagetBattleClear;

	public static bool passRoundEnable = Data.passRoundEnable;

	/**
	 * For battle debug
	 */
	public static bool damageShowTotal = Data.damageShowTotal;

	public static bool damageShowZeroInsteadMiss = Data.damageShowZeroInsteadMiss;

	public static bool damageShowOnPlayer = Data.damageShowOnPlayer;

	public static bool damageShowOnEnemy = Data.damageShowOnEnemy;

	public static bool showWarningIfWillDead = Data.showWarningIfWillDead;

	public static bool battleMultiTargeting = Data.battleMultiTargeting;

	/**
	 * For game mechanism
	 */

	public static float blockHeal1Multiple = Data.blockHeal1Multiple;

	public static float blockHeal2Multiple = Data.blockHeal2Multiple;

	public static float blockHeal3Multiple = Data.blockHeal3Multiple;

	public static float comboHealMultiple = Data.comboHealMultiple;

	/**
	 * For animation
	 */

	public static bool passRound = Data.passRound;

	public static float petDieFadeout = Data.petDieFadeout;

	/**
	 * For playing animation while team upping
	 */

	public static bool teamEditorEffect = Data.teamEditorEffect;

	public static bool teamEditorReEffect = Data.teamEditorReEffect;

	public static bool teamEditorStarJump = Data.teamEditorStarJump;

	public static float teamEditorStarScale = Data.teamEditorStarScale;

	public static float teamEditorStarDura = Data.teamEditorStarDura;

	public static float teamEditorStarIntv = Data.teamEditorStarIntv;

	public static bool teamEditorPvp = Data.teamEditorPvp;

	/**
	 * For battle animation
	 */

	public static bool battlePetMoveIn = Data.battlePetMoveIn;

	public static float battlePetMoveInTime = Data.battlePetMoveInTime;

	public static float battlePetMoveInIdle = Data.battlePetMoveInIdle;

	/**
	 * For debug and animation
	 */

	public static int specialPerBlocks = Data.specialPerBlocks;

	public static int specialPerCombo = Data.specialPerCombo;

	public static float DamageFactorInc = Data.DamageFactorInc;

	public static float DamageFactorDec = Data.DamageFactorDec;

	public static float PVPDamageFactorInc = Data.PVPDamageFactorInc;

	public static float PVPDamageFactorDec = Data.PVPDamageFactorDec;

	/**
	 * For particle
	 */

	public static bool ChainBlockDestroy = Data.ChainBlockDestroy;

	public static float FlyParticleOffset = Data.FlyParticleOffset;

	public static int FlyParticleSize = Data.FlyParticleSize;

	public static float FlyParticleChain = Data.FlyParticleChain;

	public static float FlyParticleFadeIn = Data.FlyParticleFadeIn;

	public static float FlyParticleDelay = Data.FlyParticleDelay;

	public static float FlyParticleTime = Data.FlyParticleTime;
	
	public static float FlyParticleTail = Data.FlyParticleTail;

	/**
	 * V1 old stuff
	 */

	public static bool poolBlocks = Data.poolBlocks;

	public static bool balanceBlocks = Data.balanceBlocks;

	public static int bonusBlocks = Data.bonusBlocks;

	public static int bonusBlocksIfNoMoreMove = Data.bonusBlocksIfNoMoreMove;

	public static bool reloadBlocksIfNoMoreMove = Data.reloadBlocksIfNoMoreMove;

	public static float blockDamageOver3 = Data.blockDamageOver3;

	public static float comboDamageMultiple = Data.comboDamageMultiple;

	public static int moveDefault = Data.moveDefault;

	public static bool healBlockContinueLinks = Data.healBlockContinueLinks;

	public static bool attackShareDamage = Data.attackShareDamage;

	public static float thornsDamage = Data.thornsDamage;

	public static float trapBombDamage = Data.trapBombDamage;

    /// <summary>
    /// Fixed literal, not read from Data like the fields around it.
    /// </summary>
    public static bool coopEnable = false;

	public static bool coopRoomConfirmWhenLeave = Data.coopRoomConfirmWhenLeave;

	public static bool coopRoomAutoReady = Data.coopRoomAutoReady;

	public static int coopRoomAutoWait = Data.coopRoomAutoWait;

	public static int coopStartWait = Data.coopStartWait;

	public static bool coopFailJoinAndCreate = Data.coopFailJoinAndCreate;

	public static int coopRoomRankNear = Data.coopRoomRankNear;

	public static bool coopTimeCouting = Data.coopTimeCouting;

	public static int coopTimeLimit = Data.coopTimeLimit;

	public static int coopOverWait = Data.coopOverWait;

	public static bool coopHasBot = Data.coopHasBot;

	public static bool coopShowLinking = Data.coopShowLinking;

	public static bool botWouldSkill = Data.botWouldSkill;

	public static bool coopHasEaster = Data.coopHasEaster;

	public static bool coopAskAllReborn = Data.coopAskAllReborn;

	public static float coopAskRebornTime = Data.coopAskRebornTime;

	public static int coopWaitHost = Data.coopWaitHost;

	public static int coopWaitMember = Data.coopWaitMember;

	public static bool coopTakeOverHost = Data.coopTakeOverHost;

	public static bool singlePlayIfDisconnected = Data.singlePlayIfDisconnected;

	public static bool ChangeHostIfDisconnected = Data.ChangeHostIfDisconnected;

	public static int kickSelfAfterNoAction = Data.kickSelfAfterNoAction;

	public static bool kickSelfIfContinue = Data.kickSelfIfContinue;

	public static bool hasEaster = Data.hasEaster;

	public static bool UseSimpleEncrypt = Data.UseSimpleEncrypt;

	/*
	 * For God Picker
	 */

	public static float navUpDownDuration = Data.navUpDownDuration;

	public static float navLeftRightDuration = Data.navLeftRightDuration;

	public static bool showHasCoopRoom = Data.showHasCoopRoom;

	public static int mailBoxHowMany = Data.mailBoxHowMany;

	public static int chatRoomMaxMessage = Data.chatRoomMaxMessage;

	/*
	 * For Redirect
	 */

	public static bool redirectShowSummonIfNoWay = Data.redirectShowSummonIfNoWay;

	public static bool redirectHideSummonIfHasWay = Data.redirectHideSummonIfHasWay;

	public static bool worldShowLastIfNotReach = Data.worldShowLastIfNotReach;

	public static int kizunaOpenRank = Data.kizunaOpenRank;

	/*
	 * For Dynamic Loading
	 */

	public static bool dlDisable = false;

	public static bool dlAllInLanding = Data.dlAllInLanding;

	public static bool dlInSceneLoading = Data.dlInSceneLoading;

	public static bool dlKeepSession = Data.dlKeepSession;

	public static int dlMulti = Data.dlMulti;

	public static bool dlOneBarOneFile = Data.dlOneBarOneFile;
	
	public static bool dlTwoBar = Data.dlTwoBar;

	public static bool dlWarning = Data.dlWarning;

	public static bool dlPreviewSize = Data.dlPreviewSize;

	public static bool dlWithCover = true;

	public static bool dlAllUnzip = Data.dlAllUnzip;

    public static int dlZipGroup = Data.dlZipGroup;

    public static bool dlSelfClose = Data.dlSelfClose;

    public static bool dlInPercent = Data.dlInPercent;

    /// <summary>
    /// Relative path, returned unchanged by ResourceAssetsDirectory. Not created on disk, unlike
    /// the persistent assets directory.
    /// </summary>
    private static string _resourceAssetsDirectory = "Native/Assets";
    private static JSONNode _currentUserData;
    private static string _PersistentAssetsDirectory = null;

    /**
	 * For Tutorial
	 */

    //if editor preview, set to 0
    public static int RankUpgradeGuideOnBattleCount = 10;

    public static int LevelUpGuideOnBattleCount = 2;

    public static int SummonGuideOnBattleCount = 3;

    public static int PetGodGuideOnBattleCount = 4;

    public static int ResonanceSkillGuideOnBattleCount = 5;

    public static int PetGodSkillUpGuideOnBattleCount = 6;

    /***
	 * For Porting Process Flow
	 */
    public static bool targetFPS60 = true;

    /// <summary>
    /// Shared word list built by BanRule(JSONNode) and loaded from ban.txt the first time
    /// BanRule(string) finds it empty. Entries are only ever appended.
    /// </summary>
    protected static List<string> banRule = new List<string>();

    private static JSONNode _currentSetting;
    private static JSONNode _rnTrackRecord;

    /// <summary>
    /// Generated lazily by PVPBattleNumber and then kept for the life of the process.
    /// </summary>
    private static string _pvpBattleNumber;
    public const string PVPTowerBattleNumber = "9998";
    /// <summary>
    /// UTF-8 byte budget shared by NameRule and isOverSize.
    /// </summary>
    private const int NameLimited = 24;

    /// <summary>
    /// Loads the ConfigData asset from Resources on first use. If the asset is missing, a new
    /// default instance is created so callers never get null. The result is cached in configData
    /// either way.
    /// </summary>
    public static ConfigData Data
    {
        get
        {
            if (Config.configData == null)
            {
                Config.configData = Resources.Load<ConfigData>("ConfigData");
            }
            if (Config.configData == null)
            {
                Config.configData = ScriptableObject.CreateInstance<ConfigData>();
            }
            return Config.configData;
        }
    }

    /// <summary>
    /// Generates a device unique identifier from the Android ID.
    /// Falls back to the wlan0 mac address if the Android ID is empty.
    /// </summary>
    /// <returns>The device unique identifier.</returns>
    public static string GenerateDeviceUniqueIdentifier()
    {
        // The outer try turns any failure of the Android calls, including running off Android,
        // into a logged exception and the text "null".
        try
        {
            string deviceId = "";
            AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject Secure = new AndroidJavaClass("android.provider.Settings$Secure");
            // The ANDROID_ID static holds the settings key name; the actual ID comes from
            // Settings.Secure.getString with the activity's content resolver.
            string android_id = Secure.GetStatic<string>("ANDROID_ID");
            AndroidJavaObject ContentResolver = activity.Call<AndroidJavaObject>("getContentResolver");
            deviceId = Secure.CallStatic<string>("getString", ContentResolver, android_id);


            // A null result is normalized to empty so the single empty check below covers both
            // cases.
            if (deviceId == null)
            {
                deviceId = "";
            }

            //get mac, if id is empty
            if (deviceId == "")
            {
                string macAdress = string.Empty;

                // Fixed default kept if the wlan0 address file can't be read. The inner catch logs
                // that failure without leaving the method.
                macAdress = "00000000000000000000000000000000";
                try
                {
                    StreamReader sr = new StreamReader("/sys/class/net/wlan0/address");
                    macAdress = sr.ReadLine();
                    sr.Close();

                }
                catch (Exception error)
                {
                    Debug.LogException(error);
                }

                // Colons are stripped so an address in the usual colon-separated form becomes a
                // plain hex string.
                deviceId = macAdress.Replace(":", "");


            }


            return deviceId;

        }
        catch (Exception error)
        {

            Debug.LogException(error);
            return "null";

        }

    }

    /// <summary>
    /// Walks GodAbilityMapping in enumeration order and keeps the value of the last key that is at
    /// or below level. It stops at the first key above level. For example, with keys 1, 10 and 20,
    /// level 15 returns the value at 10, and level 0 returns 0. The result is only correct if the
    /// keys enumerate in ascending order.
    /// </summary>
    public static float godInTeamPercent(int level)
    {
        float rs = 0.0f;
        foreach (KeyValuePair<int, float> r in ServerSetingDefaultValue.GodAbilityMapping)
        {
            if (level < r.Key)
            {
                break;
            }
            else
            {
                rs = r.Value;
            }
        }
        return rs;
    }

    public static string AssetsBundleExtetion
    {
        get
        {
            return "unity3d";
        }
    }

    /// <summary>
    /// The Google Play services availability check returns 0 (ConnectionResult.SUCCESS) when
    /// services are usable; any other code yields false.
    /// </summary>
    public static bool IsPlayServicesAvailable()
    {
        AndroidJavaObject googleAPI = new AndroidJavaClass("com.google.android.gms.common.GoogleApiAvailability").CallStatic<AndroidJavaObject>("getInstance");
        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        int res = googleAPI.Call<int>("isGooglePlayServicesAvailable", activity);
        return res == 0;
    }

    /// <summary>
    /// Creates user.data holding an empty JSON object if it is missing, so every caller gets a path
    /// that exists.
    /// </summary>
    public static string PersistentUserDataPath
    {
        get
        {
            string filePath = Application.persistentDataPath + "/user.data";
            if (!File.Exists(filePath))
            {
                JSON.Parse("{}").SaveToFile(filePath);
            }
            return filePath;
        }
    }

    public static JSONNode loadLoginData()
    {
        // The path getter has already created the file, so this check passes. A freshly created
        // file has no user_id, so null is returned.
        if (File.Exists(PersistentUserDataPath))
        {
            var o = JSONNode.LoadFromFile(PersistentUserDataPath);
            // With SimpleJSON, a missing key yields a node that compares equal to null, which is
            // what this test relies on.
            if (o["user_id"] != null)
            {
                Utility.Log("loaded user = " + o["user_id"]);
                return o;
            }
            else
            {
                return null;
            }
                
        }
        return null;
    }

    /// <summary>
    /// Mutates the caller's node: the token is removed and the current DeviceID is stamped in
    /// before the whole node overwrites user.data. The cached CurrentUserData is not refreshed.
    /// </summary>
    public static void SaveLoginData(JSONNode loginData)
    {
        loginData.Remove("token");
        loginData["device_id"] = DeviceID;
        loginData.SaveToFile(PersistentUserDataPath);
        Utility.Log("Saved file: " + PersistentUserDataPath);
    }

    /// <summary>
    /// Loaded once and cached. After ResetAccount clears the cache, the next read recreates an
    /// empty user.data through PersistentUserDataPath.
    /// </summary>
    public static JSONNode CurrentUserData
    {
        get
        {
            if (_currentUserData == null && File.Exists(PersistentUserDataPath))
            {
                _currentUserData = JSONNode.LoadFromFile(PersistentUserDataPath);
            }
			return _currentUserData;
		}
	}

	/// <summary>
	/// Writes the cached node back to disk. It needs CurrentUserData to have been read first,
	/// otherwise the cache is null; the flag setters below satisfy this by reading CurrentUserData
	/// before calling it.
	/// </summary>
	public static void UpdateCurrentUserData()
	{
		_currentUserData.SaveToFile(PersistentUserDataPath);
	}

    /// <summary>
    /// Creates config.data on first use, seeded with the asset-version key set to 0.
    /// </summary>
    public static string PersistentConfigPath
    {
        get
        {
            string filePath = Application.persistentDataPath + "/config.data";
            if (!File.Exists(filePath))
            {
                JSON.Parse("{\"" + ConfigKey.kAssetVersion + "\" : 0}").SaveToFile(filePath);
            }
            return filePath;
        }
    }

	/// <summary>
	/// Separate track-record file, seeded the same way as config.data.
	/// </summary>
	public static string PersistentRNTrackRecordPath
	{
		get
		{
			string filePath = Application.persistentDataPath + "/r2cnTrackRecord.data";
			if (!File.Exists(filePath))
			{
				JSON.Parse("{\"" + ConfigKey.kAssetVersion + "\" : 0}").SaveToFile(filePath);
			}
			return filePath;
		}
	}

    public static string ResourceAssetsDirectory
    {
        get
        {
            return Config._resourceAssetsDirectory;
        }
    }

    /// <summary>
    /// Builds the path once, creates the directory if it is absent, and then returns the cached
    /// string.
    /// </summary>
    public static string PersistentAssetsDirectory
    {
        get
        {
            if (string.IsNullOrEmpty(Config._PersistentAssetsDirectory))
            {
                Config._PersistentAssetsDirectory = Application.persistentDataPath + "/Assets";
                if (!Directory.Exists(Config._PersistentAssetsDirectory))
                {
                    Directory.CreateDirectory(Config._PersistentAssetsDirectory);
                }
            }
            return Config._PersistentAssetsDirectory;
        }
    }

	/// <summary>
	/// On first load, any missing volume key is filled from the ConfigData defaults and FPS
	/// defaults to 1. A saved language is copied into Language. None of this runs again once the
	/// setting is cached, and the added defaults stay in memory until saveCurrentSetting writes
	/// them.
	/// </summary>
	public static JSONNode CurrentSetting
    {
        get
        {
            if (Config._currentSetting == null)
            {
                Config._currentSetting = JSONNode.LoadFromFile(Config.PersistentConfigPath);

                if (Config._currentSetting[ConfigKey.kLocalSettingBGM] == null)
                {
                    Config._currentSetting.Add(ConfigKey.kLocalSettingBGM, new JSONData(Config.Data.VolumeBgm));
                }
                if (Config._currentSetting[ConfigKey.kLocalSettingSFX] == null)
                {
                    Config._currentSetting.Add(ConfigKey.kLocalSettingSFX, new JSONData(Config.Data.VolumeSfx));
                }
                if (Config._currentSetting[ConfigKey.kLocalSettingVoice] == null)
                {
                    Config._currentSetting.Add(ConfigKey.kLocalSettingVoice, new JSONData(Config.Data.VolumeVoice));
                }
                if (Config._currentSetting[ConfigKey.kLocalSettingFPS] == null)
                {
                    Config._currentSetting.Add(ConfigKey.kLocalSettingFPS, new JSONData(1));
                }

                if (Config._currentSetting[ConfigKey.kLanguage] != null  )
                {
                    Language = Config._currentSetting[ConfigKey.kLanguage].Value; 
                }
            }
            return Config._currentSetting;
        }
    }

	/// <summary>
	/// Lazy cache for the track-record file. SaveRNTrackRecord writes it back.
	/// </summary>
	public static JSONNode RnTrackRecord
	{
		get
		{
			if (Config._rnTrackRecord == null)
			{
				Config._rnTrackRecord = JSONNode.LoadFromFile(Config.PersistentRNTrackRecordPath);
			}
			return Config._rnTrackRecord;
		}
	}

    /// <summary>
    /// Overwrites the three volume entries in the cached setting with the ConfigData defaults. It
    /// does not save; the caller must call saveCurrentSetting.
    /// </summary>
    public static JSONNode ResetVolumn()
    {
        var vol = Config.Data;
        var setting = Config.CurrentSetting;
        setting[ConfigKey.kLocalSettingBGM] = new JSONData(vol.VolumeBgm);
        setting[ConfigKey.kLocalSettingSFX] = new JSONData(vol.VolumeSfx);
        setting[ConfigKey.kLocalSettingVoice] = new JSONData(vol.VolumeVoice);
        return setting;
    }

    /// <summary>
    /// Clears the local account in order: user file and cache, account and guide keys in the
    /// config, volumes, a fixed set of toggles, then the saved config, companion and gacha records,
    /// and PlayerPrefs. The running game and managers are reset last, so they start from the
    /// cleared state.
    /// </summary>
    public static void ResetAccount(bool showAlert)
    {
        var userFilePath = Application.persistentDataPath + "/user.data";
		if (File.Exists(userFilePath))
        {
            File.Delete (userFilePath);
        }
		_currentUserData = null;
        // The setting is loaded first when needed, so the removals reach the saved file; the
        // lambda skips absent keys.
        Action<string> removeSetting = key =>
        {
			if (Config.CurrentSetting[key] != null)
            {
                Config.CurrentSetting.Remove(key);
            }
        };

        removeSetting(ConfigKey.kUsername);
        removeSetting(ConfigKey.kPassword);
        removeSetting(ConfigKey.kAccountType);
        removeSetting(ConfigKey.kEditedGuide);
        removeSetting(ConfigKey.kLevelUpedGuide);
        removeSetting(ConfigKey.kMainGodPetTeamUpGuide);
        removeSetting(ConfigKey.kGodPetSkillPlayGuide);
        removeSetting(ConfigKey.kSecondaryGodPetTeamUpGuide);
        removeSetting(ConfigKey.kResonanceSkillPlayGuide);
        removeSetting(ConfigKey.kPetGodSkillUpGuide);
        removeSetting(ConfigKey.kChangeChapterGuide);
        removeSetting(ConfigKey.kGuildIntroduceGuide);
        removeSetting(ConfigKey.kNormalCoopGuide);
        removeSetting(ConfigKey.kCoopRewardGuide);
        removeSetting(ConfigKey.kPVPGuide);
        removeSetting(ConfigKey.kMaterialStagesGuide);
        removeSetting(ConfigKey.kBossRaidGuide);
        removeSetting(ConfigKey.kShowTipsLog);
        removeSetting(ConfigKey.kTutorialStoryStage);
		
        ResetVolumn();

        // These setters only change the cached setting; the saveCurrentSetting call below writes
        // them to disk together with the removals above.
        Notification_PLAY_STORY = true;
        Notification_SKILL_CONFIRM = true;
        Notification_SHOW_PET_SKILL_ANI = true;
        Notification_SHOW_GOD_SKILL_ANI = true;
        Notification_AUTO_NORMAL_SPEED = true;

        Config.saveCurrentSetting();

        CompanionManager.Instance.UserCompanions = new Dictionary<string, UserCompanionRecord>();

        GachaManager.Instance.resetRecord();

        // The NotLoginGoogleGame preference is read before DeleteAll and written back afterwards,
        // so it is the only key that survives the wipe when it was true.
        bool GoogleForReal = false;
        if (PlayerPrefs.HasKey("NotLoginGoogleGame"))
        {
            // bool.Parse throws if the stored text is neither "true" nor "false".
            GoogleForReal = bool.Parse(PlayerPrefs.GetString("NotLoginGoogleGame", "false"));
        }
        PlayerPrefs.DeleteAll();

        if (GoogleForReal)
        {
            PlayerPrefs.SetString("NotLoginGoogleGame", "true");
        }

        PlayerPrefs.Save();


        MainGameController.ResetRunningGame();
        PVPTowerManager.Reset();
		EventManager.Reset();

		if (showAlert) 
		{
			Utility.ShowAlertMessageBox(Localization.Get("logout_acc"), Localization.Get("logout_acc_success"));
		}
    }

    public static void saveCurrentSetting()
    {
        Config.CurrentSetting.SaveToFile(Config.PersistentConfigPath);
    }

	public static void SaveRNTrackRecord()
	{
		Config.RnTrackRecord.SaveToFile(Config.PersistentRNTrackRecordPath);
	}

    /// <summary>
    /// Produced once per process from RandomString(20) and then reused for every later read.
    /// </summary>
    public static string PVPBattleNumber
    {
        get
        {
            if (_pvpBattleNumber == null)
            {
                _pvpBattleNumber = RandomString(20);
            }
            return _pvpBattleNumber;
        }
    }
        
    private static string RandomString(int Size)
    {
        // The seed is the server countdown time reduced modulo int.MaxValue so it fits the int
        // constructor; values already below int.MaxValue are used unchanged.
        var rd = new System.Random((int)(GameTime.Instance.ServerUnixForCountDown % int.MaxValue));
        const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
        var builder = new System.Text.StringBuilder();
        for (var i = 0; i < Size; i++)
        {
            // Each character is drawn uniformly from the 36 lowercase letters and digits, because
            // Next's upper bound is exclusive.
            var c = chars[rd.Next(0, chars.Length)];
            builder.Append(c);
        }
        return builder.ToString();
    }

	/// <summary>
	/// Each of these gates asks the running game's player data whether one fixed stage ID is
	/// completed. They need MainGameController.RunningGame and its playerInfo to be set.
	/// </summary>
	public static bool RequiredFinishStageIdForGuild
	{
		get 
		{ 
			return MainGameController.RunningGame.playerInfo.IsCompleteBattle("67");
		}
	}

	public static bool RequiredFinishStageIdForNormalCoop
	{
		get 
		{ 
			return MainGameController.RunningGame.playerInfo.IsCompleteBattle("23");
		}
	}

    public static bool RequiredFinishStageIdForPVP
    {
        get
        {
            return MainGameController.RunningGame.playerInfo.IsCompleteBattle("68");
        }
    }

	/// <summary>
	/// Needs the same stage as normal co-op, and also the stored normal co-op introduction flag.
	/// </summary>
	public static bool RequiredFinishStageIdForMaterialStage
	{
		get 
		{ 
			return MainGameController.RunningGame.playerInfo.IsCompleteBattle("23") && NormalCoopIntroduced;
		}
	}

    public static bool RequiredFinishStageIdForBossRaid
    {
        get
        {
            return MainGameController.RunningGame.playerInfo.IsCompleteBattle("11175");
            
        }
    }

	public static bool isGuideMode
	{
		get{ return false;}
	}

    /// <summary>
    /// Counts how many of eleven fixed stage IDs are completed, giving a value from 0 to 11. It
    /// returns 0 while the player's MetaNode is null.
    /// </summary>
    public static int FinishedBattleCount
    {
        get
        {
            PlayerData info = MainGameController.RunningGame.playerInfo;

            if (info.MetaNode != null)
            {
                int finished = 0;
                if (info.IsCompleteBattle("8"))
                {
                    finished += 1;
                }
                if (info.IsCompleteBattle("19"))
                {
                    finished += 1;
                }
                if (info.IsCompleteBattle("20"))
                {
                    finished += 1;
                }
                if (info.IsCompleteBattle("21"))
                {
                    finished += 1;
                }
                if (info.IsCompleteBattle("22"))
                {
                    finished += 1;
                }
                if (info.IsCompleteBattle("10"))
                {
                    finished += 1;
                }

                if (info.IsCompleteBattle("23"))
                {
                    finished += 1;
                }
                if (info.IsCompleteBattle("24"))
                {
                    finished += 1;
                }
                if (info.IsCompleteBattle("25"))
                {
                    finished += 1;
                }
                if (info.IsCompleteBattle("27"))
                {
                    finished += 1;
                }
                if (info.IsCompleteBattle("28"))
                {
                    finished += 1;
                }
                return finished;
            }
            return 0;
        }
    }

    /// <summary>
    /// Each introduction flag reads true only when its key exists in the user data and parses as
    /// true. Each setter writes the key and rewrites the whole user.data file at once, unlike the
    /// notification toggles, which wait for saveCurrentSetting.
    /// </summary>
    public static bool PVPIntroduced
    {
        get
        {
            if (CurrentUserData[ConfigKey.kPVPGuide] == null || !CurrentUserData[ConfigKey.kPVPGuide].AsBool)
            {
                return false;
            }
            return true;
        }
        set
        {
            CurrentUserData[ConfigKey.kPVPGuide] = new JSONData(value);
            UpdateCurrentUserData();
        }
    }

    public static bool GuildIntroduced
    {
        get
        {
            if (CurrentUserData[ConfigKey.kGuildIntroduceGuide] == null || !CurrentUserData[ConfigKey.kGuildIntroduceGuide].AsBool)
            {
                return false;
            }
            return true;
        }
        set
        {
            CurrentUserData[ConfigKey.kGuildIntroduceGuide] = new JSONData(value);
            UpdateCurrentUserData();
        }
    }

	public static bool MaterialStageIntroduced
	{
		get
		{
			if (CurrentUserData[ConfigKey.kMaterialStagesGuide] == null || !CurrentUserData[ConfigKey.kMaterialStagesGuide].AsBool)
			{
				return false;
			}
			return true;
		}
		set
		{
			CurrentUserData[ConfigKey.kMaterialStagesGuide] = new JSONData(value);
			UpdateCurrentUserData();
		}
	}

	public static bool ChangeChapterIntroduced
	{
		get
		{
			if (CurrentUserData[ConfigKey.kChangeChapterGuide] == null || !CurrentUserData[ConfigKey.kChangeChapterGuide].AsBool)
			{
				return false;
			}
			return true;
		}
		set
		{
			CurrentUserData[ConfigKey.kChangeChapterGuide] = new JSONData(value);
			UpdateCurrentUserData();
		}
	}

	public static bool CoopRewardIntroduced
	{
		get
		{
			if (CurrentUserData[ConfigKey.kCoopRewardGuide] == null || !CurrentUserData[ConfigKey.kCoopRewardGuide].AsBool)
			{
				return false;
			}
			return true;
		}
		set
		{
			CurrentUserData[ConfigKey.kCoopRewardGuide] = new JSONData(value);
			UpdateCurrentUserData();
		}
	}

	public static bool NormalCoopIntroduced
	{
		get
		{
			if (CurrentUserData[ConfigKey.kNormalCoopGuide] == null || !CurrentUserData[ConfigKey.kNormalCoopGuide].AsBool)
			{
				return false;
			}
			return true;
		}
		set
		{
			CurrentUserData[ConfigKey.kNormalCoopGuide] = new JSONData(value);
			UpdateCurrentUserData();
		}
	}

	public static bool MainGodPetTeamUped
	{
		get
		{
			if (CurrentUserData[ConfigKey.kMainGodPetTeamUpGuide] == null || !CurrentUserData[ConfigKey.kMainGodPetTeamUpGuide].AsBool)
			{
				return false;
			}
			return true;
		}
		set
		{
			CurrentUserData[ConfigKey.kMainGodPetTeamUpGuide] = new JSONData(value);
			UpdateCurrentUserData();
		}
	}

	public static bool GodPetSkillPlayed
	{
		get
		{
			if (CurrentUserData[ConfigKey.kGodPetSkillPlayGuide] == null || !CurrentUserData[ConfigKey.kGodPetSkillPlayGuide].AsBool)
			{
				return false;
			}
			return true;
		}
		set
		{
			CurrentUserData[ConfigKey.kGodPetSkillPlayGuide] = new JSONData(value);
			UpdateCurrentUserData();
		}
	}

	public static bool SecondaryGodPetTeamUped
	{
		get
		{
			if (CurrentUserData[ConfigKey.kSecondaryGodPetTeamUpGuide] == null || !CurrentUserData[ConfigKey.kSecondaryGodPetTeamUpGuide].AsBool)
			{
				return false;
			}
			return true;
		}
		set
		{
			CurrentUserData[ConfigKey.kSecondaryGodPetTeamUpGuide] = new JSONData(value);
			UpdateCurrentUserData();
		}
	}

	public static bool ResonanceSkillPlayed
	{
		get
		{
			if (CurrentUserData[ConfigKey.kResonanceSkillPlayGuide] == null || !CurrentUserData[ConfigKey.kResonanceSkillPlayGuide].AsBool)
			{
				return false;
			}
			return true;
		}
		set
		{
			CurrentUserData[ConfigKey.kResonanceSkillPlayGuide] = new JSONData(value);
			UpdateCurrentUserData();
		}
	}

    public static bool PetTeamEdited
    {
        get
        {
            if (CurrentUserData[ConfigKey.kEditedGuide] == null || !CurrentUserData[ConfigKey.kEditedGuide].AsBool)
            {
                return false;
            }
            return true;
        }
        set
        {
			CurrentUserData[ConfigKey.kEditedGuide] = new JSONData(value);
			UpdateCurrentUserData();
        }
    }

    public static bool PetGodSkillUpped
    {
        get
        {
            if (CurrentUserData[ConfigKey.kPetGodSkillUpGuide] == null || !CurrentUserData[ConfigKey.kPetGodSkillUpGuide].AsBool)
            {
                return false;
            }
            return true;
        }
        set
        {
			CurrentUserData[ConfigKey.kPetGodSkillUpGuide] = new JSONData(value);
			UpdateCurrentUserData();
        }
    }

    public static bool PetLevelUped
    {
        get
        {
            if (CurrentUserData[ConfigKey.kLevelUpedGuide] == null || !CurrentUserData[ConfigKey.kLevelUpedGuide].AsBool)
            {
                return false;
            }
            return true;
        }

        set
        {
			CurrentUserData[ConfigKey.kLevelUpedGuide] = new JSONData(value);
			UpdateCurrentUserData();
        }
    }

    /// <summary>
    /// Derived from the pet list rather than a stored flag. It is true as soon as any owned pet has
    /// one of three specific IDs.
    /// </summary>
    public static bool PetRankUpped
    {
        get
        {
            foreach (KeyValuePair<string, PetSerializedData_v2> item in MainGameController.RunningGame.playerInfo.PetList)
            {
                if (item.Value.pet_id == "1501" || item.Value.pet_id == "1504" || item.Value.pet_id == "1507")
                {
                    return true;
                }
            }
            return false;
        }
    }
    // Notification Setting
    public static JSONNode GetNotificationSetting(string Key, string defaultValue = "false")
    {

        if (Config.CurrentSetting[ConfigKey.kNotificationSetting][Key] == null)
        {
            Config.CurrentSetting[ConfigKey.kNotificationSetting][Key] = new JSONData(defaultValue);
        }

        return Config.CurrentSetting[ConfigKey.kNotificationSetting][Key];
    }
    #region Notification
    public static bool Notification_FULL_AP
    {
        get
        {
            return GetNotificationSetting(ENotification.FULL_AP).AsBool;
        }
        set
        {
            GetNotificationSetting(ENotification.FULL_AP).AsBool = (bool)value;
        }
    }

    public static bool Notification_DAILY_LOGIN
    {
        get
        {
            return GetNotificationSetting(ENotification.DAILY_LOGIN).AsBool;
        }

        set
        {

			GetNotificationSetting(ENotification.DAILY_LOGIN).AsBool = (bool)value;

        }
    }

    public static bool Notification_GUILD_BOSS
    {
        get
        {
            return GetNotificationSetting(ENotification.GUILD_BOSS).AsBool;
        }

        set
        {

            GetNotificationSetting(ENotification.GUILD_BOSS).AsBool = (bool)value;

        }
    }

    public static bool Notification_FREE_GACHA
    {
        get
        {
            return GetNotificationSetting(ENotification.FREE_GACHA).AsBool;
        }

        set
        {

            GetNotificationSetting(ENotification.FREE_GACHA).AsBool = (bool)value;
        }
    }

    public static bool Notification_COOP_FD
    {
        get
        {
            return GetNotificationSetting(ENotification.COOP_FD).AsBool;
        }

        set
        {

            GetNotificationSetting(ENotification.COOP_FD).AsBool = (bool)value;

        }
    }

    public static bool Notification_COOP_GUILD
    {
        get
        {
            return GetNotificationSetting(ENotification.COOP_GUILD).AsBool;
        }

        set
        {

            GetNotificationSetting(ENotification.COOP_GUILD).AsBool = (bool)value;

        }
    }

    public static bool Notification_PLAY_STORY
    {
        get
        {
            return GetNotificationSetting(ENotification.PLAY_STORY).AsBool;
        }

        set
        {

            GetNotificationSetting(ENotification.PLAY_STORY).AsBool = (bool)value;
        }
    }

    public static bool Notification_SKILL_CONFIRM
    {
        get
        {
            return GetNotificationSetting(ENotification.SKILL_CONFIRM).AsBool;
        }

        set
        {

            GetNotificationSetting(ENotification.SKILL_CONFIRM).AsBool = (bool)value;

        }
    }

    /// <summary>
    /// Uses the SKIP_PET_SKILL_ANI key as its storage slot, as the next property does with
    /// SKIP_GOD_SKILL_ANI.
    /// </summary>
    public static bool Notification_SHOW_PET_SKILL_ANI
    {
        get
        {
            return GetNotificationSetting(ENotification.SKIP_PET_SKILL_ANI).AsBool;
        }

        set
        {

            GetNotificationSetting(ENotification.SKIP_PET_SKILL_ANI).AsBool = (bool)value;
        }
    }

    public static bool Notification_SHOW_GOD_SKILL_ANI
    {
        get
        {
            return GetNotificationSetting(ENotification.SKIP_GOD_SKILL_ANI).AsBool;
        }

        set
        {

            GetNotificationSetting(ENotification.SKIP_GOD_SKILL_ANI).AsBool = (bool)value;

        }
    }

    public static bool Notification_AUTO_NORMAL_SPEED
    {
        get
        {
            return GetNotificationSetting(ENotification.SPEED_UP_AUTO_CONNECT).AsBool;
        }

        set
        {

            GetNotificationSetting(ENotification.SPEED_UP_AUTO_CONNECT).AsBool = (bool)value;
        }
    }

    public static bool Notification_END_EXPEDITION
    {
        get
        {
            return GetNotificationSetting(ENotification.END_EXPEDITON).AsBool;
        }

        set
        {

            GetNotificationSetting(ENotification.END_EXPEDITON).AsBool = (bool)value;

        }
    }

    public static bool Notification_END_EXPLORE
    {
        get
        {
            return GetNotificationSetting(ENotification.END_EXPLORE).AsBool;
        }

        set
        {

            GetNotificationSetting(ENotification.END_EXPLORE).AsBool = (bool)value;

        }
    }
    #endregion
    
	/// <summary>
	/// Keeps whitespace only after at least one character has been accepted, and keeps '*'. Any
	/// other control, symbol, punctuation, separator or surrogate character is dropped. Accepted
	/// characters are added until their UTF-8 bytes would exceed 24. The character that overflows
	/// and everything after it are cut. For example, 8 CJK characters at 3 bytes each fill 24
	/// exactly, while a ninth would reach 27 and stop the loop. The result then goes through
	/// BanRule.
	/// </summary>
	public static string NameRule(string input)
	{
		//according to design, enter once is ok.
        input = input.ReplaceNewLine();

		string resultString = String.Empty;
		int total = 0;
		int limited = NameLimited;
        foreach (Char c in input)
        {
            // The explicit '*' test is needed because '*' is punctuation and would fail the last
            // clause. Leading whitespace fails all three clauses, since spaces also count as
            // separators.
            if (((Char.IsWhiteSpace(c) && total > 0) || c.Equals('*') || (!Char.IsControl(c) && !Char.IsSymbol(c) && !Char.IsPunctuation(c) && !Char.IsSeparator(c) && !Char.IsSurrogate(c))))
            {
                int sz = Config.HowManyBytes(c);
                if (sz > 0)
                {
                    total += sz;
                    if (total > limited)
                    {
                        break;
                    }
                    resultString += c.ToString();
                }
            }
        }

		resultString = BanRule (resultString);

		return resultString;
	}

	/// <summary>
	/// Null or empty input returns an empty string. The exact text "Welcome to join" is returned
	/// untouched, bypassing every filter. Otherwise surrogates are removed, leading whitespace and
	/// Unicode symbols are skipped, the text is cut once the UTF-8 byte total would pass limit (150
	/// by default), and the result goes through BanRule.
	/// </summary>
	public static string MessageRule(string input, int limit = 150)
	{
		string resultString = String.Empty;
		if (!string.IsNullOrEmpty(input))
		{
			if (input.Equals("Welcome to join"))
			{
				return input;
			}
			
            input = RemoveEmoji(input);
			int total = 0;
			int limited = limit;
			foreach (Char c in input)
			{
				if (Char.IsWhiteSpace(c) && total == 0)
				{
					continue;
				}
				if (Char.IsSymbol(c))
				{
					continue;
				}
				
				int sz = Config.HowManyBytes(c);
				if (sz > 0)
				{
					total += sz;
					if (total > limited)
					{
						break;
					}
					resultString += c.ToString();
				}
			}

			resultString = BanRule (resultString);

		}
		return resultString;
	}

    public static string RemoveEmoji(String message)
    {
        // \p{Cs} matches every UTF-16 surrogate code unit. Any character outside the Basic
        // Multilingual Plane is therefore removed, not only emoji.
        return Regex.Replace(message, @"\p{Cs}", string.Empty);
    }

    /// <summary>
    /// Appends entries to the shared list. For a JSON object its values are added as written, while
    /// array items are lowercased first. Null or any other node type adds nothing, and duplicates
    /// are kept.
    /// </summary>
    public static void BanRule(JSONNode json)
    {
        if (json == null)
        {
            return;
        }
        if (json is JSONClass)
        {
            foreach (string value in json.Keys)
            {
                banRule.Add(json[value].Value);
            }

        }
        else if (json is JSONArray)
        {
            foreach (JSONNode j in json.AsArray)
            {
                string value = j.Value.ToLower();
                banRule.Add(value);
            }
        }
    }

	public static string BanRule(string input)
	{
        // The word list loads only while it is empty. If ban.txt is absent the list stays empty
        // and the load is retried on the next call. The filter dictionary is initialized from the
        // list after each load.
        if (banRule == null || banRule.Count <= 0)
        {
            var filePath = Config.PersistentAssetsDirectory + "/ban.txt";
            if (File.Exists(filePath))
            {
                var json = JSON.Parse(File.ReadAllText(filePath));
                BanRule(json);
                FilterHelper.Instance.InitDictionary(banRule.ToArray());
            }
        }

		// Matching runs on a lowercased copy, but clean input is returned with its original
		// casing.
		string outString = input.ToLower();
		string resultString = input;

		if (banRule != null)
		{
			try{
				// A hit replaces the whole string with the localized default ban message rather
				// than masking the matched word. Any exception from the filter is swallowed, and
				// the input then comes back unchanged.
				if (FilterHelper.Instance.CheckBadWord(outString, 0))
				{
					resultString = Localization.Get("chat_banword_default");
				}
			}catch{
				//for user name
			}
		}

		return resultString;
	}

    /// <summary>
    /// UTF-8 length of one UTF-16 code unit: 1 byte up to U+007F, 2 up to U+07FF, and 3 for the
    /// rest of the BMP. A lone surrogate is encoded by the default fallback as the 3-byte
    /// replacement character.
    /// </summary>
    public static int HowManyBytes(char c)
    {
        byte[] b = Encoding.UTF8.GetBytes(new char[] { c });
        if (b == null)
        {
            return 0;
        }
        return b.Length;
    }

    /// <summary>
    /// Sums the per-character counts, so each half of a surrogate pair is measured on its own.
    /// </summary>
    public static int HowManyBytes(string s)
    {
        var total = 0;
        foreach (char c in s)
        {
            total += HowManyBytes(c);
        }
        return total;
    }

	/// <summary>
	/// Applies the same 24-byte budget as NameRule without trimming. For example, 8 CJK characters
	/// total 24 and return false, while 25 ASCII letters return true.
	/// </summary>
	public static bool isOverSize(string inputString)
	{
		var total = 0;
		var limited = NameLimited;
		foreach (var c in inputString)
		{
            total += Config.HowManyBytes(c);
		}
		return total > limited;
	}
}
