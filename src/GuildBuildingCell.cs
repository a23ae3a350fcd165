/*
 * Shows one guild building in a list cell: its icon, level, exp bar, description and whether the
 * lobby's level has unlocked it. ImportData picks the icon from the building id and fills the exp
 * bar through updateEXPUI. For buildings other than the lobby it compares the lobby's level with
 * the numeric id. AddExpPreview simulates adding exp, redraws the cell at the level that exp would
 * reach and reports whether it fits under the lobby and max level caps, while ResetCurrentEXP
 * restores the stored values; clicks pass a shared debounce flag and reach OnClicked after a short
 * delay.
 */
using UnityEngine;
using System;
using CielaSpike;

public class GuildBuildingCell : MonoBehaviour
{
    public delegate void OnClickedDelegate(GuildBuildingCell sender);

    public UILabel NameLabel;
    public UILabel DescriptionLabel;
    public UILabel LevelLabel;
    public UILabel ExpLabel;
    public UILabel LimiteLabel;

    public UISprite IconSprite;
    public UISprite EXPGuage;
    public UISprite ExpBarGroup;
    public UISprite board;

    public UIWidget DetailContainer;

    /// <summary>
    /// Set by ImportData: true for the lobby and for buildings the lobby level has unlocked.
    /// </summary>
    public bool IsEnabled;

    /// <summary>
    /// Exp span of the displayed level, recomputed on every updateEXPUI call.
    /// </summary>
    private long _nextLevelBaseExp;

    private GuildBuildingItem _guildBuildingItem;

    public OnClickedDelegate OnClicked;

    public GuildBuildingItem GuildBuildingData
    {
        get
        {
            return _guildBuildingItem;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ImportData(GuildBuildingItem data)
    {
        _guildBuildingItem = data;

        //setup text
        NameLabel.text = Localization.Get(data.Name);

        // Ids outside 1 to 11 leave the sprite from the prefab or from a previous import
        // unchanged.
        if (data.ID == "1")
        {
            IconSprite.spriteName = "Guild_Building_Mall";
        }else if (data.ID == "2")
        {
            IconSprite.spriteName = "Guild_Building_Trade";
        }else if (data.ID == "3")
        {
            IconSprite.spriteName = "Guild_Building_Gym";
        }else if (data.ID == "4")
        {
            IconSprite.spriteName = "Guild_Building_Hospital";
        }else if (data.ID == "5")
        {
            IconSprite.spriteName = "Guild_Building_CombatTrainning";
        }else if (data.ID == "6")
        {
            IconSprite.spriteName = "Guild_Building_Lucky";
        }else if (data.ID == "7")
        {
            IconSprite.spriteName = "Guild_Building_Fire";
        } else if (data.ID == "8")
        {
            IconSprite.spriteName = "Guild_Building_Water";
        }
        else if (data.ID == "9")
        {
            IconSprite.spriteName = "Guild_Building_Wood";
        }
        else if (data.ID == "10")
        {
            IconSprite.spriteName = "Guild_Building_electric";
        }
        else if (data.ID == "11")
        {
            IconSprite.spriteName = "Guild_Building_Dark";
        }

        // updateEXPUI reads _guildBuildingItem, so that field must be assigned before this call.
        updateEXPUI(data.EXP, data.Level);

        if (data.ID != "1")
        {
            GuildBuildingItem lobby = ServerSettingManager.Instance.dict_GuildBuildingsInfo["1"];

            int thisBuildingBaseLv;
            // The numeric id doubles as the lobby level that unlocks the building: building 5
            // opens at lobby level 5. A non-numeric id parses to 0 and is always unlocked.
            int.TryParse(data.ID, out thisBuildingBaseLv);

            DetailContainer.gameObject.SetActive(true);

            if (lobby.Level >= thisBuildingBaseLv)
            {
                LimiteLabel.gameObject.SetActive(false);
                if (ExpBarGroup != null)
                {
                    ExpBarGroup.gameObject.SetActive(true);
                }
                board.color = IconSprite.color = Color.white;
                IsEnabled = true;
            }
            else
            {
                LimiteLabel.gameObject.SetActive(true);
                if (ExpBarGroup != null)
                {
                    ExpBarGroup.gameObject.SetActive(false);
                }
                UILocalize.Set(LimiteLabel, "guild_build_openby", lobby.Name, data.ID);
                board.color = IconSprite.color = new Color(0.5f, 0.5f, 0.5f);
                IsEnabled = false;
            }
        }
        else
        {
            IsEnabled = true;
        }

    }

    /// <summary>
    /// Draws the cell as if it had the given exp total at the given level.
    /// GetGuildBuildingBaseExp(max, n, maxLevel) serves as the total exp that ends level n, so a
    /// level's span is base(level) minus base(level - 1): with base(2) = 100 and base(3) = 250,
    /// level 3 with 180 exp shows "80 / 150" and a 0.53 gauge.
    /// </summary>
    private void updateEXPUI(long exp, int level)
    {
        long minLevelExp = Converter.GetGuildBuildingBaseExp(_guildBuildingItem.MaxEXP, level - 1, _guildBuildingItem.MaxLevel);

        _nextLevelBaseExp = Converter.GetGuildBuildingBaseExp(_guildBuildingItem.MaxEXP, level, _guildBuildingItem.MaxLevel) -
            minLevelExp;

        GuildBuildingItem lobby = ServerSettingManager.Instance.dict_GuildBuildingsInfo[GuildBuildingItem.GUILD_BUILDING_LOBBY_ID];

        // At max level, or for a non-lobby building at the lobby's level, the level cannot rise
        // here, so the bar shows empty. The lobby test compares references with the dictionary
        // entry.
        if (level == _guildBuildingItem.MaxLevel 
            || (_guildBuildingItem != lobby && level == lobby.Level))
        {
            ExpLabel.text = "0 / " + _nextLevelBaseExp;
        }
        else
        {
            // Green text marks previewed exp above the stored value; the level label below does
            // the same for a higher level.
            if (exp > _guildBuildingItem.EXP)
            {
                ExpLabel.text = "[AEFF00FF]" + (exp - minLevelExp) + "[-] / " + _nextLevelBaseExp;
            }
            else
            {
                ExpLabel.text = (exp - minLevelExp) + " / " + _nextLevelBaseExp;
            }
        }

        if (level > _guildBuildingItem.Level)
        {
            LevelLabel.text = "Lv. [AEFF00FF]" + level + "[-]";
        }
        else
        {
            LevelLabel.text = "Lv. " + level;
        }

        if (level == _guildBuildingItem.MaxLevel
            || (_guildBuildingItem != lobby && level == lobby.Level))
        {
            EXPGuage.fillAmount = 0;
        }
        else
        {
            EXPGuage.fillAmount = (((float)(exp - minLevelExp)) / ((float)(_nextLevelBaseExp)));
        }
        
        DescriptionLabel.text = _guildBuildingItem.Description(level);
    }

    public void ResetCurrentEXP()
    {
        updateEXPUI(_guildBuildingItem.EXP, _guildBuildingItem.Level);
    }

    /// <summary>
    /// Returns the cumulative threshold for the stored level, not the per-level span that
    /// updateEXPUI shows.
    /// </summary>
    public long NextLevelBaseExp()
    {
        return Converter.GetGuildBuildingBaseExp(_guildBuildingItem.MaxEXP, _guildBuildingItem.Level, _guildBuildingItem.MaxLevel);
    }

    /// <summary>
    /// Returns true when the preview fits within the caps, and also for zero or negative addedEXP,
    /// which just redraws the stored values. Returns false with a red popup when the exp would
    /// reach the lobby level or the max level.
    /// </summary>
    public bool AddExpPreview(long addedEXP)
    {
        if (addedEXP > 0)
        {
            int level = _guildBuildingItem.Level;
            long levelupEXP = Converter.GetGuildBuildingBaseExp
                (_guildBuildingItem.MaxEXP, level, _guildBuildingItem.MaxLevel);

            long exp = _guildBuildingItem.EXP + addedEXP;

            // Climbs while the total reaches each threshold: stored level 2 with 150 exp plus 400
            // gives 550, so with base(2) = 250, base(3) = 500 and base(4) above 550 it stops at
            // level 4.
            while (exp >= levelupEXP && level < _guildBuildingItem.MaxLevel)
            {
                level++;
                levelupEXP = Converter.GetGuildBuildingBaseExp
                    (_guildBuildingItem.MaxEXP, level, _guildBuildingItem.MaxLevel);
            }

            level = Math.Min(level, _guildBuildingItem.MaxLevel);
            
            if (level < _guildBuildingItem.MaxLevel) //沒有等于最大值
            {
                // The lobby is limited only by max level; other buildings may be previewed while
                // they stay below the lobby's level.
                if (_guildBuildingItem.ID == "1" || level < ServerSettingManager.Instance.dict_GuildBuildingsInfo["1"].Level)
                {
                    updateEXPUI(exp, level);
                    return true;
                }
                else if (level == ServerSettingManager.Instance.dict_GuildBuildingsInfo["1"].Level)
                {
                    // Landing exactly on the lobby level is drawn at the start of that level,
                    // which updateEXPUI shows as an empty capped bar, and the preview is refused.
                    updateEXPUI(Converter.GetGuildBuildingBaseExp
                        (_guildBuildingItem.MaxEXP, level - 1, _guildBuildingItem.MaxLevel), level);
                    PopupAlert.ShowAlertMessage(Localization.Get("popup_build_over"), 2f, "ff0000");
                    return false;
                }
                else
                {
                    // Passing the lobby level only raises the alert and leaves the last drawn
                    // preview in place.
                    PopupAlert.ShowAlertMessage(Localization.Get("popup_build_over"), 2f, "ff0000");
                    return false;
                }

            }//etc 2 is max level
            else
            {
                updateEXPUI(Converter.GetGuildBuildingBaseExp
                    (_guildBuildingItem.MaxEXP, level - 1, _guildBuildingItem.MaxLevel), level);
                PopupAlert.ShowAlertMessage(Localization.Get("popup_build_max"), 2f, "ff0000");
                return false;
                
            }
        }
        else
        {
            updateEXPUI(_guildBuildingItem.EXP, _guildBuildingItem.Level);
            return true;
        }
    }

    public void OnCellClicked()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        // Utility.IS_CLICKED is shared, so while one cell's delayed click is pending every other
        // cell click is ignored; the sound plays either way.
        if (Utility.IS_CLICKED)
        {
            return;
        }
        else
        {
            Utility.IS_CLICKED = true;
            // Invoke calls the method by its name string, so DelayOnCellClicked must keep that
            // name.
            Invoke("DelayOnCellClicked", 0.2f);
        }
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    public void DelayOnCellClicked()
    {
        if (OnClicked != null)
        {
            OnClicked(this);
        }
        // The flag is cleared only after the handler returns.
        Utility.IS_CLICKED = false;
    }
}
