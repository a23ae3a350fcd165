/*
 * Static helpers that turn raw game values into display values: hex strings into colors, second
 * counts and Unix timestamps into days and dates, scores into PvP ranks and rank caps, guild
 * building levels into a quadratic share of a total, and enums or reward IDs into localized names.
 * Most names come from Localization.Get with a fixed key. Pet, god, item and currency names are
 * looked up in ServerSettingManager's dictionaries by asset ID. Every method is static and keeps
 * no state, so no call order matters. Unknown inputs mostly fall back to an empty string, a
 * default enum member or a default color pair instead of throwing.
 */
using UnityEngine;
using System;

public class Converter : MonoBehaviour
{
    /// <summary>
    /// Reads the first three hex pairs as red, green and blue, and an optional fourth pair as
    /// alpha, which otherwise stays 255. The locals g, b and a carry red, green and blue, and r
    /// carries alpha, matching the Color32(r, g, b, a) parameter order. Example: "#FF8000" becomes
    /// "FF8000" and yields (255, 128, 0, 255). Fewer than six digits makes Substring throw, and any
    /// length other than 8 ignores digits past the sixth.
    /// </summary>
    public static Color hexToColor(string hex)
    {
        // Prefixes are stripped before slicing so the offsets below always count from the first
        // digit; Replace removes every occurrence, not only a leading one.
        hex = hex.Replace ("0x", "");//in case the string is formatted 0xFFFFFF
        hex = hex.Replace ("#", "");//in case the string is formatted #FFFFFF
        byte r = 255;
        byte g = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
        byte a = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
        if (hex.Length == 8)
        {
            //Get the last two characters
            r = byte.Parse(hex.Substring(6,2), System.Globalization.NumberStyles.HexNumber);
        }
        return new Color32(g,b,a,r);
    }

    public static string ColorString(string content, string color)
    {
        // Wraps content between a bracketed color tag and the [-] closer. The color text is
        // inserted exactly as given, and brackets already inside content are not escaped.
        return "[" + color + "]" + content + "[-]";
    }

    public static int SecondsToDay(int seconds)
    {
        double oneDayInSeconds = TimeSpan.FromDays(1).TotalSeconds;
        // Integer division truncates toward zero: 100000 seconds gives 1, 86399 gives 0 and -1
        // gives 0.
        int day = seconds / 86400;
        return day;
    }

    public static DateTime UnixtimeToDate(int unixTimeStamp,bool isUtc = true)
    {
        // With isUtc false the epoch is taken as local midnight and no offset is applied, so the
        // clock time matches the UTC case and only the Kind differs. Example: 86400 gives 2
        // January 1970 00:00.
        System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, isUtc ? DateTimeKind.Utc : DateTimeKind.Local);
        dtDateTime = dtDateTime.AddSeconds( Convert.ToDouble(unixTimeStamp) );
        return dtDateTime;
    }

    public static string UnixtimeToDateString(int unixTimeStamp, string format = "dd/MM/yyyy")
    {
        // Always uses the UTC epoch. In .NET custom formats "/" prints the current culture's date
        // separator.
        DateTime date = UnixtimeToDate(unixTimeStamp);
        return date.ToString(format);
    }



    #region PvP

    public static PvPData.ERank EloScoreToRank(double Score)
    {
        // Checks run from the S threshold downward and the first one reached wins, so a score
        // exactly on a threshold gets that rank; anything under RANK_SCORE_D is NONE.
        if(Score >= PvPData.RANK_SCORE_S)
        {
            return PvPData.ERank.S;
        }else if(Score >= PvPData.RANK_SCORE_A)
        {
            return PvPData.ERank.A;
        }else if(Score >= PvPData.RANK_SCORE_B){
            return PvPData.ERank.B;
        }else if(Score >= PvPData.RANK_SCORE_C){
            return PvPData.ERank.C;
        }else if (Score >= PvPData.RANK_SCORE_D){
            return PvPData.ERank.D;
        }else{
            return PvPData.ERank.NONE;
        }
    }

    public static int GetRankMaxPoint(PvPData.ERank Rank)
    {
        // Returns the threshold of the next rank up, which is the score where this rank ends. S
        // has no higher rank and reuses its own threshold; NONE or any other value keeps the
        // starting 1.
        int MaxPoint = 1;
        switch (Rank)
        {
            case PvPData.ERank.D:
                MaxPoint = PvPData.RANK_SCORE_C;
                break;
            case PvPData.ERank.C:
                MaxPoint = PvPData.RANK_SCORE_B;
                break;
            case PvPData.ERank.B:
                MaxPoint = PvPData.RANK_SCORE_A;
                break;
            case PvPData.ERank.A:
                MaxPoint = PvPData.RANK_SCORE_S;
                break;
            case PvPData.ERank.S:
                MaxPoint = PvPData.RANK_SCORE_S;
                break;
            default:
                break;
        }
        return MaxPoint;
    }
    #endregion
    #region Guild

    /// <summary>
    /// Scales TotalExp by the square of level / MaxLvl, so progress grows quadratically. Level 5 of
    /// 10 with 1000 total gives 0.25 × 1000 = 250, and level 10 gives the full 1000. Math.Round
    /// rounds halves to even, so 2.5 becomes 2.
    /// </summary>
    public static long GetGuildBuildingBaseExp(long TotalExp, double level, double MaxLvl)
    {
        double result = 0;
        // A level of zero or below skips the formula and yields 0.
        if(level > 0)
        {
            result = Math.Pow(level / MaxLvl, 2) * TotalExp;
            result = Math.Round(result);
        }
        
        return (long)result;
    }

    /// <summary>
    /// Same quadratic curve as GetGuildBuildingBaseExp on an int total: level 3 of 10 with 200
    /// tickets gives 0.09 × 200 = 18.
    /// </summary>
    public static int GetGuildBuildingBaseTickect(int TotalTickect, double level, double MaxLvl)
    {
        double result = 0;
        if (level > 0)
        {
            result = Math.Pow(level / MaxLvl, 2) * TotalTickect;
            result = Math.Round(result);
        }

        return (int)result;
    }

    #endregion Guild

    #region ClockTower

    public static string ClockTowerKeyTypeToKeyID(ClockTowerKeyType keyType)
    {
        // Only the two listed key types have IDs; any other value returns an empty string. Keep
        // these ID strings in step with ClockTowerKeyIDToKeyType below.
        string result = "";
        switch (keyType)
        {
            case ClockTowerKeyType.CHAPTER_MATERIALS:
                result = "9022004";
            break;
            case ClockTowerKeyType.CHAPTER_ENERGY:
                result = "9021004";
            break;
        }
        return result;
    }

    public static ClockTowerKeyType ClockTowerKeyIDToKeyType(string KeyID)
    {
        // An unrecognized ID falls back to CHAPTER_MATERIALS, so this method cannot report an
        // unknown key. The two methods round-trip only for the listed pairs.
        ClockTowerKeyType result = ClockTowerKeyType.CHAPTER_MATERIALS;
        switch (KeyID)
        {
            case "9022004":
                result = ClockTowerKeyType.CHAPTER_MATERIALS;
            break;
            case "9021004":
                result = ClockTowerKeyType.CHAPTER_ENERGY;
            break;
        }
        return result;
    }

    #endregion ClockTower

    #region Guild

    public static string GetGuildRankName(GuildMemberData.GuildPos position){
        // Positions without a case return an empty name.
        string name = "";
        switch (position)
        {
            case GuildMemberData.GuildPos.Leader:
                name = Localization.Get("president");
            break;
            case GuildMemberData.GuildPos.CoLeader:
                name = Localization.Get("coLeader");
            break;
            case GuildMemberData.GuildPos.Member:
                name = Localization.Get("member");
            break;
        }
        return name;
    }

    #endregion

    public static string GetSkillTypeName(GameEngine_Pet.Skill.SkillType type)
    {
        string result = "";
        switch (type)
        {
            case GameEngine_Pet.Skill.SkillType.Active:
                result = Localization.Get("activeSkill");
            break;
            case GameEngine_Pet.Skill.SkillType.Passive:
                result = Localization.Get("passiveSkill");
            break;
            case GameEngine_Pet.Skill.SkillType.Resonance:
                result = Localization.Get("resonanceSkill");
            break;
        }
        return result;
    }


    public static string GetGameSystemNameString(GameSystem systemID){
        string result = "";
        switch (systemID)
        {
            case GameSystem.BATTLE:
            result = Localization.Get("battle");
            break;
            case GameSystem.GM:
            result = Localization.Get("gm");
            break;
            case GameSystem.GUILD:
            result = Localization.Get("guild");
            break;
            case GameSystem.MAIL:
            result = Localization.Get("mail");
            break;
            case GameSystem.PvP:
            result = Localization.Get("battleStage");
            break;
            case GameSystem.ClockTower:
            result = Localization.Get("clockTower");
            break;
            // Any system without its own case, including enum members added later, shows the
            // generic "system" text.
            default:
            result = Localization.Get("system");
            break;
        }
        return result;
    }

    public static Color[] getQualityStringColor(int quality)
    {
        // Always returns two colors built from 0–255 channel values divided by 255, with alpha 1.
        // Qualities 1–2, 3–5 and 6–9 each share a pair; anything else, such as 0 or 10, gets the
        // default pair.
        Color[] color = new Color[2];
        switch (quality)
        {
            case 1:
            case 2:
                {
                    color[0] = new Color(253f / 255f, 235f / 255f, 165f / 255f);
                    color[1] = new Color(216f / 255f, 170f / 255f, 103f / 255f);
                    break;
                }

            case 3:
            case 4:
            case 5:
                {
                    color[0] = new Color(1f, 235f / 255f, 1f);
                    color[1] = new Color(146f / 255f, 146f / 255f, 146f / 255f);
                    break;
                }
            case 6:
            case 7:
            case 8:
            case 9:
                {
                    color[0] = new Color(1f, 146f / 255f, 169f / 255f);
                    color[1] = new Color(244f / 255f, 209f / 255f, 65f / 255f);
                    break;
                }
            default:
                {
                    color[0] = new Color(227f / 255f, 219f / 255f, 198f / 255f);
                    color[1] = new Color(161f / 255f, 151f / 255f, 131f / 255f);
                    break;
                }
        }
        return color;
    }

    public static string GetAssetName(RewardType assetType, string assetID = ""){
        string assetName = "";
        // Reward types without a case return an empty string.
        switch(assetType){
            case RewardType.Coin:
            assetName = Localization.Get("coin");
            break;
            case RewardType.Gem:
            assetName = Localization.Get("gem");
            break;
            case RewardType.Gold:
            assetName = Localization.Get("gold"); 
            break;
            case RewardType.PetFragment:
            case RewardType.Pet:
            // Pets and pet fragments share one lookup, and gods and items below follow the same
            // pattern. The stored name is passed through Localization.Get, and an ID missing from
            // the dictionary leaves the name empty.
            if( ServerSettingManager.Instance.dict_AllPetBaseInfo.ContainsKey(assetID)){
                assetName = Localization.Get(ServerSettingManager.Instance.dict_AllPetBaseInfo[assetID].Name);
            }
            break;
            case RewardType.GodPet:
            case RewardType.GodFragment:
            if( ServerSettingManager.Instance.dict_AllGodBaseInfo.ContainsKey(assetID)){
                assetName = Localization.Get(ServerSettingManager.Instance.dict_AllGodBaseInfo[assetID].Name);
            }
            break;
            case RewardType.Item:
            if( ServerSettingManager.Instance.dict_AllItemBaseInfo.ContainsKey(assetID)){
                assetName = Localization.Get(ServerSettingManager.Instance.dict_AllItemBaseInfo[assetID].ItemName);
            }
            break;
            case RewardType.Honor:
            assetName = Localization.Get("honor");
            break;
            case RewardType.AccExp:
            assetName = Localization.Get("AccExp_title");
            break;
            case RewardType.AP:
            assetName = Localization.Get("AP");
            break;
            case RewardType.SpiritPoint:
            assetName = Localization.Get("SpiritExchange");
            break;
            case RewardType.GodSpiritPoint:
            assetName = Localization.Get("GodSpiritExchange");
            break; 
            case RewardType.PVPTowerPoint:
            assetName = Localization.Get("PVPTowerPoint_title");
            break;
            case RewardType.Glyph:
            // Reads the glyph name directly through InfoManagerOf, with no localization step.
            assetName = InfoManagerOf<GlyphInfo>.instance.Get(assetID).name;
            break;
            case RewardType.DeathMatchPoint:
            assetName = Localization.Get("DeathMatchPoint_title");
            break;
            case RewardType.GameCurrency:
            GameCurrencySetting config = null;
            // Currency names are shown as stored, without Localization.Get; a missing ID leaves
            // the name empty.
            if(ServerSettingManager.Instance.dict_GameCurrencySetting.ContainsKey(assetID)){
                config = ServerSettingManager.Instance.dict_GameCurrencySetting[assetID];
            }
            if(config != null){
                assetName = config.name;
            }
            break;
            case RewardType.Wheel_Chip:
            assetName = Localization.Get("wheel_chip_title");
            break;
            case RewardType.Wheel_Coin:
            assetName = Localization.Get("wheel_coin_title");
            break;
        }
        return assetName;
    }

    public static string GetConfirmPurchaseString(RewardType assetType = RewardType.NONE, string assetID = "", string purchaseString = "")
    {
        // An empty purchaseString selects the localized "purchase" word. The result joins the
        // confirm text, the purchase word and "?" with no added spaces.
        string purchase = (purchaseString == "") ? Localization.Get("purchase"):purchaseString;
        return Localization.Get("confirm") + purchase +  "?";
    }

    public static string GetBuffDescription(BuffType bType)
    {
        string description = "";
        switch(bType)
        {
            case BuffType.BD_AttackBuff:
                {
                    description = Localization.Get("dmgbuff");
                    break;
                }

            case BuffType.BD_ReduceDmg:
                {
                    description = Localization.Get("dmgreduce");
                    break;
                }

            case BuffType.BD_Burnt:
                {
                    description = Localization.Get("burnt");
                    break;
                }
            case BuffType.BD_Recover:
                {
                    description = Localization.Get("recover");
                    break;
                }
            case BuffType.BD_Poisoned:
                {
                    description = Localization.Get("poisoned");
                    break;
                }
        }
        return description;
    }

    public static BuffType GetBuffTypeByDescription(string Desc)
    {
        // Inverse of GetBuffDescription. It compares against text in the current language, so a
        // description saved under another language matches nothing and yields BD_NONE. If two keys
        // translate to the same text, the earlier check wins.
        BuffType bType = BuffType.BD_NONE;
        if (Desc == Localization.Get("dmgbuff"))
        {
            bType = BuffType.BD_AttackBuff;
        }
        else if (Desc == Localization.Get("dmgreduce"))
        {
            bType = BuffType.BD_ReduceDmg;
        }
        else if (Desc == Localization.Get("burnt"))
        {
            bType = BuffType.BD_Burnt;
        }
        else if (Desc == Localization.Get("recover"))
        {
            bType = BuffType.BD_Recover;
        }
        else if (Desc == Localization.Get("poisoned"))
        {
            bType = BuffType.BD_Poisoned;
        }
        return bType;
    }

    public static string GetRarityName(int Star)
    {
        string rarity = "";

        // 1, 2 and 3 stars map to NR, SR and SSR; every other value, including 0 and 4 or more, is
        // N.
        switch (Star)
        {
            case 1:
                rarity = "NR";
                break;
            case 2:
                rarity = "SR";
                break;
            case 3:
                rarity = "SSR";
                break;
            default:
                rarity = "N";
                break;

        }
        return rarity;
    }

    public static string GetCurrency(){
        return "";   
    }

    public static int TransCurrency(string _origin){
        int realint = 0;
        // A failed parse leaves realint at 0, so non-numbers and decimals such as "12.5" give 0,
        // while "12" gives 1200.
        int.TryParse(_origin , out realint);
        return realint * 100;
    }

    public static Sprite GetEventPointIcon(string stageID)
    {
        // The same sprite path is loaded whatever stageID is passed.
        Sprite icon = AssetsManager.CreateSpriteFromDocumentPath("/items/EventCoin.png", true);
        return icon;
    }
}
