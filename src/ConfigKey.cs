/// <summary>
/// Gathers, as static readonly strings, the names under which asset versions, system config, client
/// account data, guide and local setting flags, and per-table config data and their versions are
/// identified. Each member is a bare string with no behavior, so callers read the field instead of
/// repeating the literal, and changing a value changes the name every reader sees. Because the
/// fields are static readonly rather than const, other assemblies read their values from this class
/// at run time instead of copying them in at compile time.
/// </summary>
public class ConfigKey
{
    #region assetVersion
    /// <summary>
    /// Version names come in pairs with a matching payload name, here the asset version and its
    /// patches entry.
    /// </summary>
    public static readonly string kAssetVersion = "23jasdijfepwji/=";
    public static readonly string kAssetVersionPatches = "sdfjwoefjspd==";
    #endregion
    /// <summary>
    /// Same pairing for system config: one name holds the version, the other the config itself.
    /// </summary>
    public static readonly string kSysConfigVersion = "987yetfadfsvgbhj/=";
    public static readonly string kSysConfig = "76trfwaghsjsk23e/=";

    #region [client Data]
    /// <summary>
    /// Values in this group are opaque strings, so nothing about a field's meaning can be inferred
    /// from its value; only the field name links a value to its role.
    /// </summary>
    public static readonly string kUsername = "4tpfuiewfu9o22==";
    public static readonly string kPassword = "xviuybviojrp22==";
    public static readonly string kLanguage = "TGFuZ3VhZ2U=";
    public static readonly string kAccountType = "554we8ftq8=2";
    public static readonly string kR2AccountSign = "asbhfabfb218r81";
    #endregion
    
    #region local config
    // 新手教學完成
    public static readonly string kEditedGuide = "232lwkenfs==";
    /// <summary>
    /// Together with kEditedGuide above, each guide field names a separate flag, so adding a guide
    /// means adding a field with a value no other field uses.
    /// </summary>
    public static readonly string kLevelUpedGuide =  "e23ow232de==";
    public static readonly string kMainGodPetTeamUpGuide = "w34uhsd831==";
    public static readonly string kGodPetSkillPlayGuide = "oweihioa32==";
    public static readonly string kSecondaryGodPetTeamUpGuide = "r6743a871azx==";
    public static readonly string kResonanceSkillPlayGuide = "787t823r8fas==";
    public static readonly string kPetGodSkillUpGuide = "8j5w4w5fsn==";
    public static readonly string kChangeChapterGuide = "76trd2f3erg==";
    public static readonly string kGuildIntroduceGuide = "08iuyuywet==";
    public static readonly string kNormalCoopGuide = "wyoihjvguy==";
    public static readonly string kCoopRewardGuide = "4tdxesoi203h==";
    public static readonly string kPVPGuide = "cfgyu8oijhutj==";
    public static readonly string kMaterialStagesGuide = "nbfhy45ydpc==";
    public static readonly string kBossRaidGuide = "vfvyr6rfnckv==";
    /// <summary>
    /// Each local setting name has its own distinct value, so the settings do not overwrite one
    /// another.
    /// </summary>
    public static readonly string kLocalSettingBGM = "ueygfasdhuhabfh==";
    public static readonly string kLocalSettingSFX = "54erftghuu98yyg==";
    public static readonly string kLocalSettingVoice = "ldHRpbmdWb2ljZQ==";
    public static readonly string kLocalSettingFPS = "zvcdsdtrufyguhj==";
    public static readonly string kLocalSettingAPNotify = "89uih34juioaower==";
    public static readonly string kLocalSettingBPNotify = "389ruhfgyahyhudi==";
    public static readonly string kLocalSettingFdRoomNotify = "78ytfghueihgahuidsu==";
    public static readonly string kLocalSettingGuildRoomNotify = "sdvftt43rgdafdget3==";
    public static readonly string kShowTipsLog = "o2i3u5wesf==";
    #endregion

    #region Config Version

    /// <summary>
    /// In most of the following pairs the value simply repeats the field name, which keeps them
    /// readable when searched for.
    /// </summary>
    public static readonly string kPetSettingVersion = "kPetSettingVersion";
    public static readonly string kPetSetting = "kPetSetting";

    /// <summary>
    /// The glyph pair breaks that pattern and uses opaque values, so searching for the field name
    /// will not find the value.
    /// </summary>
    public static readonly string kGlyphSetting = "a0dseXBoSW5mbw==";
    public static readonly string kGlyphSettingVersion = "a0dseXBoU2V0dGluZ1ZlcnNpb24=";


    public static readonly string kItemSettingVersion = "kItemSettingVersion";
    public static readonly string kItemSetting = "kItemSetting";

    public static readonly string kPetGodSettingVersion = "kPetGodSettingVersion";
    public static readonly string kPetGodSetting = "kPetGodSetting";

    public static readonly string kCompanionSettingVersion = "kCompanionSettingVersion";
    public static readonly string kCompanionSetting = "kCompanionSetting";

    /// <summary>
    /// Here the value omits "Pet" from the field name; anything looking this entry up by literal
    /// string must use the value, not the field name.
    /// </summary>
    public static readonly string kPetEventSettingVersion = "kEventSettingVersion";
    public static readonly string kPetEventSetting = "kEventSetting";

    public static readonly string kSubspaceSettingVersion = "kSubspaceSettingVersion";
    public static readonly string kSubspaceSetting = "kSubspaceSetting";

    public static readonly string kRewardSettingVersion = "kRewardSettingVersion";
    public static readonly string kRewardSetting = "kRewardSetting";

    public static readonly string kExchangeSettingVersion = "kExchangeSettingVersion";
    public static readonly string kExchangeSetting = "kExchangeSetting";

    public static readonly string kSkillSettingVersion = "kSkillSettingVersion";
    public static readonly string kSkillSetting = "kSkillSetting";

    public static readonly string kGachaSettingVersion = "kGachaSettingVersion";
    public static readonly string kGachaSetting = "kGachaSetting";

    //教學
    public static readonly string kTutorialStoryStage = "kTutorialStoryStage";

    // 推播
    public static readonly string kNotificationSetting = "kNotificationSetting";

    // 劇情訪客登入
    public static readonly string kEcchiGuestAccount = "kEcchiGuestAccount";

    #endregion
}
