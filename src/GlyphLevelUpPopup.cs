/*
 * Previews and performs one glyph upgrade, raising either level or star, then shows the outcome.
 * Setup reads the glyph from InfoManagerOf<UserGlyph>, fills the before and after icons, effect
 * cells and cost rows, and decides whether confirm starts enabled. Cost glyph icons open a picker
 * whose choices fill selectedGlyphList and may enable confirm. LevelUpClicked sends everything to
 * glyphService. On level-up the callback clears the page and reruns Setup; on star-up it turns the
 * page into a result view that rewrites the preview cells in place.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class GlyphLevelUpPopup : PopupPageContainer {

    /// <summary>
    /// Stored in pageMode by Setup; it picks the texts, cost tables, service call and callback.
    /// </summary>
    public enum LevelUpMode
    {
        LevelUp,
        StarUp
    }

    /// <summary>
    /// Invoked at the end of both callbacks with the refreshed glyph and the updateBackpack flag.
    /// </summary>
    public delegate void UpdateDetailDelegate(UserGlyph glyphData, bool updateGlyphBackpack = false);
    public UpdateDetailDelegate updateDeatil;
    public GameObject pointGroup;
    public UI2DSprite[] pointSprite;
    public UILabel[] pointLabel;
    public GlyphIcon beforeGlyph;
    public GlyphIcon afterGlyph;
    public GameObject arrowObj;
    public GameObject levelUpBtnGroup;
    public GameObject costGroup;
    public UIButton resultButton;
    public UIGrid effectGrid;
    public GameObject effectCellPrefab;
    public UILabel confirmLabel;
    public UIButton confirmButton;
    public UI2DSprite[] costSprite;
    public UILabel[] costLabel;
    public UIGrid glyphCostGrid;
    public UILabel maxLabel;
    public GlyphIcon glyphIconPrefab;
    /// <summary>
    /// The glyph as held by InfoManagerOf&lt;UserGlyph&gt;, fetched again by id in each callback;
    /// GlyphHelper queries and service calls use it.
    /// </summary>
    private UserGlyph glyphFormManager;
    /// <summary>
    /// 已選擇的符文
    /// </summary>
    private List<UserGlyph> selectedGlyphList = new List<UserGlyph>();
    /// <summary>
    /// Next effect-grid child to overwrite in the star-up result pass; StarUpCallBack resets it to
    /// 0 and CreateEffectCell advances it.
    /// </summary>
    int starupUpdateIndex;

    /// <summary>
    /// 刷新符文列表
    /// </summary>
    bool updateBackpack = false;
    LevelUpMode pageMode;
    /// <summary>
    /// Whether every item cost is covered, recorded by SetupCost so GlyphCostSelected can combine
    /// it with the glyph picks.
    /// </summary>
    bool costItemsEnough = true;

    /// <summary>
    /// Cells and cost icons are only appended here, so a rerun must first clear effectGrid and
    /// glyphCostGrid, as LevelUpCallBack does. Branches test the passed glyphData, while costs come
    /// from the managed entry.
    /// </summary>
    public void Setup(LevelUpMode mode,UserGlyph glyphData)
    {
        glyphFormManager = InfoManagerOf<UserGlyph>.instance.Get(glyphData.id);
        beforeGlyph.Setup(glyphFormManager);
        UpdatePointLabel();
        pageMode = mode;
        switch (mode)
        {
            case LevelUpMode.LevelUp:
                TitleLabel.text = Localization.Get("GlyphLevelUp_Title");                
                confirmLabel.text = Localization.Get("GlyphLevelUp");

                // Level 10 is the cap: the after icon repeats the glyph, costs show dashes and
                // confirm stays off. Below the cap, level 6 previews as 7.
                if(glyphData.level >= 10)
                {
                    afterGlyph.Setup(glyphFormManager);
                    confirmButton.isEnabled = false;
                    for (int i = 0; i < costLabel.Length; i++)
                    {
                        costLabel[i].text = "-----";
                    }
                    maxLabel.text = Localization.Get("GlyphLevelUp_Max");
                    maxLabel.gameObject.SetActive(true);
                }
                else
                {
                    UserGlyph userGlyph = glyphData;
                    userGlyph.level++;
                    afterGlyph.Setup(userGlyph);
                    SetupStautsEffectCell(userGlyph);
                    SetupCost(GlyphHelper.LevelUpCost(glyphFormManager), GlyphHelper.LevelUpGlyphCost(glyphFormManager));
                }
                break;
            case LevelUpMode.StarUp:
                TitleLabel.text = Localization.Get("GlyphStarUp_Title");
                confirmLabel.text = Localization.Get("GlyphStarUp");

                // Star-up needs star below 5 and level exactly 10. Otherwise it is blocked: at
                // star 5 the after icon repeats the glyph, and any other star previews as star
                // plus one at level 0, e.g. star 2 level 7 shows star 3 level 0.
                if (glyphData.star >= 5 || glyphData.level != 10)
                {
                    if (glyphData.star >= 5)
                    {                        
                        afterGlyph.Setup(glyphFormManager);
                    }
                    else
                    {
                        UserGlyph userGlyph = glyphData;
                        userGlyph.level = 0;
                        userGlyph.star++;
                        afterGlyph.Setup(userGlyph);
                    }                    
                    confirmButton.isEnabled = false;
                    for (int i = 0; i < costLabel.Length; i++)
                    {
                        costLabel[i].text = "-----";
                    }
                    // The text depends only on level: 10 or more shows the max text, lower shows
                    // not-enough, even at star 5.
                    maxLabel.text = (glyphData.level >= 10) ? Localization.Get("GlyphStarUp_Max") : Localization.Get("GlyphStarUp_NotEnough");
                    maxLabel.gameObject.SetActive(true);
                }
                else
                {                    
                    // Status cells come before special effect cells here, and StarUpCallBack
                    // rewrites them by index in that same order.
                    UserGlyph userGlyph = glyphData;
                    userGlyph.level = 0;
                    userGlyph.star++;
                    afterGlyph.Setup(userGlyph);
                    SetupStautsEffectCell(userGlyph);                    
                    SetupSpecialEffectCell();
                    effectGrid.Reposition();

                    SetupCost(GlyphHelper.StarUPCost(glyphFormManager), GlyphHelper.StarUPGlyphCost(glyphFormManager));
                }
                break;
        }
    }

    /// <summary>
    /// Preview mode adds a new cell. Result mode overwrites the child at starupUpdateIndex and
    /// advances the index, so result calls must match the preview calls in order and count.
    /// </summary>
    public void CreateEffectCell(UserGlyph changedData,GlyphEffectType glyphEffectType,bool isResult = false)
    {
        if (isResult)
        {
            effectGrid.GetChild(starupUpdateIndex).GetComponent<GlyphEffectCell>().Setup(pageMode,glyphFormManager, changedData, glyphEffectType, isResult);
            starupUpdateIndex++;
        }
        else
        {
            GlyphEffectCell effectCell = Instantiate(effectCellPrefab).GetComponent<GlyphEffectCell>();
            effectCell.Setup(pageMode, glyphFormManager, changedData, glyphEffectType, false);

            effectCell.transform.parent = effectGrid.transform;
            // Assigning transform.parent keeps world scale and alters localScale, so it is set
            // back to one.
            effectCell.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// One cell for each of attack, HP and RHP that is positive in glyphFormManager's battle
    /// ability; changedData only reaches the cell. A glyph with atk and hp but no rhp gets two
    /// cells.
    /// </summary>
    public void SetupStautsEffectCell(UserGlyph changedData,bool isResult = false)
    {
        if (GlyphHelper.BattleAbility(glyphFormManager).atk > 0)
        {
            CreateEffectCell(changedData, GlyphEffectType.IncreaseAtk, isResult);
        }
        if (GlyphHelper.BattleAbility(glyphFormManager).hp > 0)
        {
            CreateEffectCell(changedData, GlyphEffectType.IncHp, isResult);
        }
        if (GlyphHelper.BattleAbility(glyphFormManager).rhp > 0)
        {
            CreateEffectCell(changedData, GlyphEffectType.IncRHP, isResult);
        }
        effectGrid.Reposition();
    }

    public void SetupSpecialEffectCell(bool isResult = false,int newAbiCount = 0)
    {
        List<GlyphEffect> effects = GlyphHelper.ListOfEffect(glyphFormManager).ToList();
        List<float> values = GlyphHelper.ListOfEffectCurrentValue(glyphFormManager);
        if (isResult)
        {
            // Offset by starupUpdateIndex, left after the status cells. With three status cells,
            // two old effects and three new, newAbiCount is 1: children 3 and 4 are rewritten and
            // one cell is appended for effects[2].
            for (int i = 0; i < effects.Count - newAbiCount; i++)
            {
                effectGrid.GetChild(i + starupUpdateIndex).GetComponent<GlyphEffectCell>().Setup(pageMode,effects[i], values[i], isResult, false);
            }
            if (newAbiCount > 0)
            {
                int startIndex = effects.Count - newAbiCount;
                for (int i = 0; i < newAbiCount; i++)
                {
                    GlyphEffectCell effectCell = Instantiate(effectCellPrefab).GetComponent<GlyphEffectCell>();
                    effectCell.Setup(pageMode,effects[i + startIndex], values[i + startIndex], isResult, true);

                    effectCell.transform.parent = effectGrid.transform;
                    effectCell.transform.localScale = Vector3.one;
                }
                effectGrid.Reposition();
            }
        }
        else
        {
            for (int i = 0; i < effects.Count; i++)
            {
                GlyphEffectCell effectCell = Instantiate(effectCellPrefab).GetComponent<GlyphEffectCell>();
                effectCell.Setup(pageMode,effects[i], values[i], false, false);

                effectCell.transform.parent = effectGrid.transform;
                effectCell.transform.localScale = Vector3.one;
            }
            effectGrid.Reposition();
        }
    }

    /// <summary>
    /// costSprite and costLabel are indexed by position in costList, so they must be at least as
    /// long. An amount above the held ItemQTY, or an id missing from itemDict, turns the label red
    /// and keeps confirm off.
    /// </summary>
    public void SetupCost(GlyphUpgradeCost[] costList,GlyphCost[] glyphCostList)
    {
        bool isEnableBtn = true;
        for (int i = 0; i < costList.Length; i++)
        {                        
            ItemData itemData = (ItemData)RewardData.FindDataByRewardTypeID(costList[i].assetType,costList[i].itemId);
            costSprite[i].sprite2D = AssetsManager.CreateSpriteFromDocumentPath(itemData.ItemIconPath, true);
            costLabel[i].text = costList[i].amount.ToString();
            if (!MainGameController.RunningGame.playerInfo.itemDict.ContainsKey(itemData.Item_id) || 
                (MainGameController.RunningGame.playerInfo.itemDict.ContainsKey(itemData.Item_id) && 
                MainGameController.RunningGame.playerInfo.itemDict[itemData.Item_id].ItemQTY < costList[i].amount))
            {
                costLabel[i].color = Color.red;
                isEnableBtn = false;
            }
            else
            {
                costLabel[i].color = Color.green;
                isEnableBtn &= true;
            }
        }

        costItemsEnough = isEnableBtn;

        //處理符文消耗
        if (glyphCostList.Length != 0)
        {
            //將原本消耗道具往上移動
            for (int i = 0; i < costLabel.Length; i++)
            {
                // The labels form a column from (-150, -70) that steps 50 down, so the second
                // label sits at y -120.
                costLabel[i].transform.localPosition = new Vector3(-150, -70 - (i * 50));
            }
            for (int i = 0; i < glyphCostList.Length; i++)
            {                
                GlyphIcon glyph = GameObject.Instantiate<GlyphIcon>(glyphIconPrefab, glyphCostGrid.transform);
                glyph.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                glyph.SetupSelectCostMode(glyphFormManager.info.shape, glyphCostList[i]);

                glyph.levelLabel.gameObject.SetActive(false);
                glyph.onClick = ShowSelectGlyphCostPopup;
            }
            glyphCostGrid.Reposition();
            // Glyph costs set updateBackpack, which nothing in this class clears. Confirm starts
            // off until GlyphCostSelected sees one pick per icon.
            updateBackpack = true;
            isEnableBtn = false;
        }

        confirmButton.isEnabled = isEnableBtn;
    }

    /// <summary>
    /// The mode's callback is passed as both the third and the fifth argument, with null as the
    /// fourth.
    /// </summary>
    public void LevelUpClicked()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        switch (pageMode)
        {
            case LevelUpMode.LevelUp:
                MainGameController.glyphService.LevelUpGlyph(glyphFormManager, selectedGlyphList, LevelUpCallBack, null, LevelUpCallBack);
                break;
            case LevelUpMode.StarUp:
                MainGameController.glyphService.StarUpGlyph(glyphFormManager, selectedGlyphList, StarUpCallBack, null, StarUpCallBack);
                break;
        }
    }

    /// <summary>
    /// When setLevel is not -1 and the glyph's pet is in PetList, the pet's pvp or pve set level is
    /// updated, chosen by glyph.info.pvp. The page is then rebuilt to preview the next level.
    /// </summary>
    public void LevelUpCallBack(UserGlyph glyph, bool showEffect = true, int setLevel = -1)
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.func_pet_levelUp);

        GameEngine_Pet.PetSerializedData_v2 petData;
        if (setLevel != -1 && glyph.equipedPetId != null &&
            MainGameController.RunningGame.playerInfo.PetList.TryGetValue(glyph.equipedPetId, out petData))
        {
            if (glyph.info.pvp)
            {
                petData.pvp_glyph_set_lv = setLevel;
            }
            else
            {
                petData.pve_glyph_set_lv = setLevel;
            }
        }

        ShowSucessEffect(beforeGlyph.transform);

        glyphFormManager = InfoManagerOf<UserGlyph>.instance.Get(glyph.id);
        // Setup only appends, so leftover cells would double up, and old picks would count toward
        // the next button check.
        effectGrid.RemoveAllChild();
        glyphCostGrid.RemoveAllChild();
        selectedGlyphList.Clear();
        Setup(pageMode,glyphFormManager);

        //更新詳細資訊
        if (updateDeatil != null)
        {
            updateDeatil(glyphFormManager, updateBackpack);
        }
    }

    /// <summary>
    /// Hides the before icon, arrow, points, buttons and costs, moves the after icon to (0, 200)
    /// and shows the result button; nothing here restores the earlier layout.
    /// </summary>
    public void StarUpCallBack(UserGlyph glyph, bool showEffect = true)
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.func_pet_levelUp);
                
        UserGlyph oldGlyph = glyphFormManager;
        glyphFormManager = InfoManagerOf<UserGlyph>.instance.Get(glyph.id);

        //star up 成功畫面動畫處理
        TitleLabel.text = Localization.Get("GlyphStarUp_Result");
        beforeGlyph.gameObject.SetActive(false);
        arrowObj.SetActive(false);
        afterGlyph.transform.localPosition = new Vector3(0, 200);
        pointGroup.SetActive(false);
        levelUpBtnGroup.SetActive(false);
        costGroup.SetActive(false);
        resultButton.gameObject.SetActive(true);

        //把異動的數值設定上去
        starupUpdateIndex = 0;
        // New special effects are counted as the change in effect-description count, so 3 after
        // and 2 before gives 1. The status pass reuses the preview cells from index 0, with
        // oldGlyph passed in.
        int newAbiCount = GlyphHelper.ListOfEffectDesc(glyphFormManager).Count - GlyphHelper.ListOfEffectDesc(oldGlyph).Count;
        SetupStautsEffectCell(oldGlyph,true);
        SetupSpecialEffectCell(true, newAbiCount);
        ShowSucessEffect(afterGlyph.transform);

        //更新詳細資訊
        if (updateDeatil != null)
        {
            updateDeatil(glyphFormManager, updateBackpack);
        }
    }

    public void ShowSucessEffect(Transform glyphTransform)
    {
        Lvup lvup = GameObject.Instantiate(UnityEngine.Resources.Load<Lvup>("Prefabs/Other/LvUp"));
        lvup.gameObject.ResetRenderOrder(240);
        lvup.Init(glyphTransform, 1);
        lvup.Play();
    }

    /// <summary>
    /// Fills up to four slots with runes_item entries, in the order the collection enumerates. A
    /// slot whose item the player lacks gets its icon but keeps its previous count text.
    /// </summary>
    public void UpdatePointLabel()
    {
        Dictionary<string, ItemData> allPoint = MainGameController.RunningGame.playerInfo.itemDict;
        int count = 0;
        foreach (KeyValuePair<string, ItemData> pair in ServerSettingManager.Instance.dict_AllItemBaseInfo)
        {
            if (pair.Value.Item_Type == ItemData.ItemType.runes_item && count < 4)
            {
                pointSprite[count].sprite2D = AssetsManager.CreateSpriteFromDocumentPath(pair.Value.ItemIconPath, true);
                if (allPoint.ContainsKey(pair.Key))
                {
                    pointLabel[count].text = allPoint[pair.Key].ItemQTY.ToString();
                }
                count++;
            }
        }
    }

    /// <summary>
    /// Candidates share the upgraded glyph's shape and match the icon's grade exactly. They have at
    /// least its star, are unequipped, are not the glyph itself and are not already picked; a grade
    /// 2 star 3 cost accepts grade 2 star 4.
    /// </summary>
    public void ShowSelectGlyphCostPopup(GlyphIcon icon)
    {
        GlyphSelectCostPopup popup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/Glyph/GlyphSelectCostPopup") as GameObject).GetComponent<GlyphSelectCostPopup>();
        var canbeSelected = (from x in InfoManagerOf<UserGlyph>.instance.InfoMap.Values
                             where x.info.shape == glyphFormManager.info.shape &&
                             x.info.glyphGrade == icon.glyphCost.grade &&
                             x.star >= icon.glyphCost.star &&
                             x.is_equiped == false &&
                             x.id != glyphFormManager.id &&
                             !selectedGlyphList.Contains(x)
                             select x).ToList();

        //先找到這個icon發送出來的data是要增加的符文還是原本已選取的符文
        UserGlyph removeGlyphCost = new UserGlyph();
        // An icon that already holds a pick marks that glyph for replacement; otherwise the empty
        // UserGlyph goes on, and GlyphCostSelected checks it with GlyphHelper.IsNull.
        for (int i = 0; i < selectedGlyphList.Count; i++)
        {
            if (icon.glyph.id == selectedGlyphList[i].id)
            {
                removeGlyphCost = selectedGlyphList[i];
                break;
            }
        }

        if (popup)
        {
            popup.Setup(glyphFormManager.info.shape, icon, removeGlyphCost, canbeSelected);
            popup.glyphSelected = GlyphCostSelected;
        }
    }

    /// <summary>
    /// A swap adds one glyph and removes one, so the count is unchanged: with two icons, a first
    /// pick gives 1, replacing it keeps 1, and a pick on the second icon gives 2.
    /// </summary>
    public void GlyphCostSelected(UserGlyph addGlyphCost,UserGlyph removeGlyphCost)
    {
        selectedGlyphList.Add(addGlyphCost);
        if (GlyphHelper.IsNull(removeGlyphCost) == false)
        {
            selectedGlyphList.Remove(removeGlyphCost);
        }

        // The button is enabled once the item costs are met and the number of chosen glyphs equals
        // the number of cost icons. Nothing here disables it again.
        if (costItemsEnough && selectedGlyphList.Count == glyphCostGrid.transform.childCount)
        {
            confirmButton.isEnabled = true;
        }
    }
}
