/*
 * Sends glyph requests to the server and mirrors each result into the local glyph cache
 * (InfoManagerOf<UserGlyph>), the player's item dictionary and pet strength. Every mutating method
 * shows a loading indicator and builds a Hashtable of post fields, with SimpleJSON nodes for the
 * cost lists. It sends that through APIRequester and then runs one of up to three handlers:
 * success, error, or a modified-data node. Success paths subtract the locally computed costs and
 * update the caches before calling the caller's callback, so callers already see the updated
 * state. The modified-data handlers refresh cached glyphs and report through the optional
 * onModified callback, and they never change item quantities.
 */
using GameEngine_Pet;
using LitJson;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// Holds no state of its own; every call reads and writes the shared singletons
/// MainGameController.RunningGame.playerInfo and InfoManagerOf&lt;UserGlyph&gt;.instance.
/// </summary>
public class GlyphService
{
    /// <summary>
    /// Fetches the full glyph list as a background request, so no loading indicator is shown here.
    /// user_glyph_list arrives as a JSON object; only its values are parsed into UserGlyph
    /// instances and the keys are ignored. A missing list yields an empty list rather than null.
    /// Unlike the other methods, the result goes to onUpdate without being stored in the cache.
    /// </summary>
    public void RefreshUserGlyph(Action<List<UserGlyph>> onUpdate, Action<string> onError)
    {
        APIRequest apiRequest = new APIRequest(APIPath.RefreshUserGlyphList, NetworkHandler.HTTP_METHOD_GET);
        apiRequest.isBackground = true;
        APIRequester.Instance.SendAPIRequestWithResponse(
            apiRequest,
            (SimpleJSON.JSONNode responseJSONNode) =>
            {
                if(responseJSONNode["user_glyph_list"] != null)
                {
                    onUpdate(responseJSONNode["user_glyph_list"].JSONDict.Select(
                        x =>
                        {
                            return new UserGlyph(x.Value);
                        }
                    ).ToList());
                }
                else
                {
                    onUpdate(new List<UserGlyph>());
                }
            },
            (WWW www, APIError apiError) =>
            {
                onError(apiError.message);
            }
        );
    }

    /// <summary>
    /// Asks the server to raise the glyph by exactly one level: target_level is the current level +
    /// 1, so level 4 sends 5. Item costs come from GlyphHelper.LevelUpCost once, so the same array
    /// is both sent and later subtracted locally. Material glyphs are sent by id only when the list
    /// is non-empty. On success onUpdate gets the server's glyph, true and the glyph_set_lv value;
    /// the modified path reports through onModified with false instead.
    /// </summary>
    public void LevelUpGlyph(UserGlyph userGlyph, List<UserGlyph> glyphCosts, Action<UserGlyph, bool, int> onUpdate, Action<string> onError = null, Action<UserGlyph, bool, int> onModified = null)
    {
        Utility.showLoadingIndicator();
        
        Hashtable postData = new Hashtable();
        postData.Add("glyph_id", userGlyph.id);
        postData.Add("target_level", userGlyph.level + 1);

        // Each cost becomes an object of asset_type, asset_id and value, with the enum value and
        // the amount sent as strings.
        SimpleJSON.JSONNode costNode = SimpleJSON.JSON.Parse("[]");
        GlyphUpgradeCost[] costs = GlyphHelper.LevelUpCost(userGlyph);
        for (int i = 0; i < costs.Length; i++ )
        {
            SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse("{}");
            node.Add("asset_type", ((int)costs[i].assetType).ToString());
            node.Add("asset_id", costs[i].itemId);
            node.Add("value", costs[i].amount.ToString());
            costNode.Add(node);
        }

        postData.Add("cost", costNode);
        
        if (glyphCosts.Count > 0)
        {
            SimpleJSON.JSONNode costArray = SimpleJSON.JSON.Parse("[]");
            for (int i = 0; i < glyphCosts.Count; i++)
            {
                costArray.Add(glyphCosts[i].id);
            }
            postData.Add("glyph_cost_id_list", costArray);
        }

        var request = new APIRequest(APIPath.LevelUpGlyph, NetworkHandler.HTTP_METHOD_POST, postData);
        APIRequester.Instance.SendAPIRequestWithResponse(
            request,
            (SimpleJSON.JSONNode responseJSONNode) =>
            {
                Utility.hideHalfLoadingIndicator();
                // Item counts are reduced by the same costs that were sent, before the caller is
                // told; each cost's itemId must already be a key in itemDict or the indexer
                // throws.
                for (int i = 0; i < costs.Length; i++)
                {
                    MainGameController.RunningGame.playerInfo.itemDict[costs[i].itemId].ItemQTY -= costs[i].amount;
                }
                if (glyphCosts.Count > 0)
                {
                    // Glyphs consumed as material are dropped from the cache.
                    for (int i = 0; i < glyphCosts.Count; i++)
                    {
                        InfoManagerOf<UserGlyph>.instance.Remove(glyphCosts[i].id);
                    }
                }
                // onUpdate runs only when the response carries a glyph; without one the deductions
                // above still apply and no callback runs.
                if (responseJSONNode["glyph"] != null)
                {
                    UserGlyph glyph = new UserGlyph(responseJSONNode["glyph"]);
                    InfoManagerOf<UserGlyph>.instance.AddOrUpdate(glyph);
                    // glyph_set_lv is optional in the response; -1 tells the caller it was not
                    // sent.
                    int oldLevel = -1;
                    if (responseJSONNode["glyph_set_lv"] != null)
                    {
                        oldLevel = responseJSONNode["glyph_set_lv"].AsInt;
                    }
                    onUpdate(glyph, true, oldLevel);
                }
            },
            (WWW www, APIError apiError) =>
            {
                Utility.hideHalfLoadingIndicator();
                if (onError != null)
                {
                    onError(apiError.message);
                }
            },
            (SimpleJSON.JSONNode modifiedDataNode) =>
            {
                Utility.hideHalfLoadingIndicator();
                if (modifiedDataNode["glyph"] != null)
                {
                    UserGlyph glyph = new UserGlyph(modifiedDataNode["glyph"]);
                    InfoManagerOf<UserGlyph>.instance.AddOrUpdate(glyph);
                    int oldLevel = -1;
                    if (modifiedDataNode["glyph_set_lv"] != null)
                    {
                        oldLevel = modifiedDataNode["glyph_set_lv"].AsInt;
                    }
                    if (onModified != null)
                    {
                        onModified(glyph, false, oldLevel);
                    }
                }
            }
        );
    }

    /// <summary>
    /// Same flow as LevelUpGlyph for one star (target_star = star + 1), with costs from
    /// GlyphHelper.StarUPCost. Here glyph_cost_id_list is always sent, as an empty array when no
    /// material glyphs are given. The callbacks carry no set level. A returned pet record also
    /// updates that pet's ability.
    /// </summary>
    public void StarUpGlyph(UserGlyph userGlyph, List<UserGlyph> glyphCosts, Action<UserGlyph, bool> onUpdate, Action<string> onError = null, Action<UserGlyph, bool> onModified = null)
    {
        Utility.showLoadingIndicator();

        Hashtable postData = new Hashtable();
        postData.Add("glyph_id", userGlyph.id);
        postData.Add("target_star", userGlyph.star + 1);

        var costNode = SimpleJSON.JSON.Parse("[]");
        var costs = GlyphHelper.StarUPCost(userGlyph);
        for (int i = 0; i < costs.Length; i++)
        {
            var node = SimpleJSON.JSON.Parse("{}");
            node.Add("asset_type", ((int)costs[i].assetType).ToString());
            node.Add("asset_id", costs[i].itemId);
            node.Add("value", costs[i].amount.ToString());
            costNode.Add(node);
        }

        postData.Add("cost", costNode);

        var costArray = SimpleJSON.JSON.Parse("[]");
        if (glyphCosts.Count > 0)
        {
            for (int i = 0; i < glyphCosts.Count; i++)
            {
                costArray.Add(glyphCosts[i].id);
            }
        }

        postData.Add("glyph_cost_id_list", costArray);

        var request = new APIRequest(APIPath.StarUpGlyph, NetworkHandler.HTTP_METHOD_POST, postData);
        APIRequester.Instance.SendAPIRequestWithResponse(
            request,
            (SimpleJSON.JSONNode responseJSONNode) =>
            {
                Utility.hideHalfLoadingIndicator();
                for (int i = 0; i < costs.Length; i++)
                {
                    MainGameController.RunningGame.playerInfo.itemDict[costs[i].itemId].ItemQTY -= costs[i].amount;
                }

                if (glyphCosts.Count > 0)
                {
                    for (int i = 0; i < glyphCosts.Count; i++)
                    {
                        InfoManagerOf<UserGlyph>.instance.Remove(glyphCosts[i].id);
                    }
                }

                if (responseJSONNode["glyph"] != null)
                {
                    UserGlyph glyph = new UserGlyph(responseJSONNode["glyph"]);
                    InfoManagerOf<UserGlyph>.instance.AddOrUpdate(glyph);
                    onUpdate(glyph, true);
                }
                
                // The pet's ability is overwritten with pvp_might only when pet_serial_id matches
                // a pet already in PetList; other pets are ignored.
                if (responseJSONNode["pet"] != null &&MainGameController.RunningGame.playerInfo.PetList.ContainsKey(responseJSONNode["pet"]["pet_serial_id"]))
                {
                    MainGameController.RunningGame.playerInfo.PetList[responseJSONNode["pet"]["pet_serial_id"]].ability = responseJSONNode["pet"]["pvp_might"].AsInt;
                }
            },
            (WWW www, APIError apiError) =>
            {
                Utility.hideHalfLoadingIndicator();
                if (onError != null)
                {
                    onError(apiError.message);
                }
            },
            (SimpleJSON.JSONNode modifiedDataNode) =>
            {
                Utility.hideHalfLoadingIndicator();
                if (modifiedDataNode["glyph"] != null)
                {
                    UserGlyph glyph = new UserGlyph(modifiedDataNode["glyph"]);
                    InfoManagerOf<UserGlyph>.instance.AddOrUpdate(glyph);

                    if (onModified != null)
                    {
                        onModified(glyph, false);
                    }
                }

                // The modified path applies the same pet update as the success path.
                if (modifiedDataNode["pet"] != null &&
                MainGameController.RunningGame.playerInfo.PetList.ContainsKey(modifiedDataNode["pet"]["pet_serial_id"]))
                {
                    MainGameController.RunningGame.playerInfo.PetList[modifiedDataNode["pet"]["pet_serial_id"]].ability = modifiedDataNode["pet"]["pvp_might"].AsInt;
                }
            }
        );
    }

    /// <summary>
    /// Equips or unequips the glyph in a pet's slot. slotId is zero-based here and sent one-based,
    /// so slot 0 goes out as 1. equipCost is read only when unequipping or when equipWithCost is
    /// true, so it may be null for a free equip; in that case cost is sent as an empty string.
    /// </summary>
    public void EquipGlyph(string petSerialId, int slotId, string glyphID, int isPVP, bool equip, bool equipWithCost, RewardData equipCost, Action<UserGlyph, int> onUpdate, Action<string> onError = null)
    {
        Utility.showLoadingIndicator();

        Hashtable postData = new Hashtable();
        postData.Add("pet_serial_id", petSerialId);
        postData.Add("glyph_id", glyphID);
        postData.Add("slot_id", slotId + 1);
        postData.Add("is_pvp", isPVP);

        if (!equip || equipWithCost)
        {
            SimpleJSON.JSONNode costNode = SimpleJSON.JSON.Parse("{}");
            costNode.Add("asset_type", ((int)equipCost.RewardType).ToString());
            costNode.Add("asset_id", equipCost.AssetId);
            costNode.Add("value", equipCost.Value.ToString());
            postData.Add("cost", costNode);
        }
        else
        {
            postData.Add("cost", string.Empty);
        }

        postData.Add("is_equiped", equip ? 1 : 0);
        
        var request = new APIRequest(APIPath.EquipGlyph, NetworkHandler.HTTP_METHOD_POST, postData);
        APIRequester.Instance.SendAPIRequestWithResponse(
            request,
            (SimpleJSON.JSONNode responseJSONNode) =>
            {
                Utility.hideHalfLoadingIndicator();
                // A glyph pushed out of the slot comes back as disarmed_glyph and is cached first,
                // so both glyphs are current before onUpdate runs.
                if (responseJSONNode["disarmed_glyph"] != null)
                {
                    UserGlyph glyph = new UserGlyph(responseJSONNode["disarmed_glyph"]);
                    InfoManagerOf<UserGlyph>.instance.AddOrUpdate(glyph);
                }

                if (responseJSONNode["glyph"] != null)
                {
                    UserGlyph glyph = new UserGlyph(responseJSONNode["glyph"]);
                    InfoManagerOf<UserGlyph>.instance.AddOrUpdate(glyph);
                    int oldLevel = -1;
                    if (responseJSONNode["glyph_set_lv"] != null)
                    {
                        oldLevel = responseJSONNode["glyph_set_lv"].AsInt;
                    }
                    onUpdate(glyph, oldLevel);
                }

                if (responseJSONNode["pet"] != null && MainGameController.RunningGame.playerInfo.PetList.ContainsKey(responseJSONNode["pet"]["pet_serial_id"]))
                {
                    MainGameController.RunningGame.playerInfo.PetList[responseJSONNode["pet"]["pet_serial_id"]].ability = responseJSONNode["pet"]["pvp_might"].AsInt;
                }

                // The cost is deducted locally only for item rewards; other reward types change
                // nothing here.
                if ((!equip || equipWithCost) && equipCost.RewardType == RewardType.Item)
                {
                    MainGameController.RunningGame.playerInfo.itemDict[equipCost.AssetId].ItemQTY -= equipCost.Value;
                }
            },
            (WWW www, APIError apiError) =>
            {
                Utility.hideHalfLoadingIndicator();
                if (onError != null)
                {
                    onError(apiError.message);
                }
            }
        );
    }

    /// <summary>
    /// Toggles the lock: is_locked is sent as the inverse of the current state, so a locked glyph
    /// sends 0 and an unlocked one sends 1. The cache entry is replaced with the server's glyph
    /// rather than flipped locally.
    /// </summary>
    public void LockGlyph(UserGlyph userGlyph, Action<UserGlyph> onUpdate, Action<string> onError = null, Action<UserGlyph> onModified = null)
    {
        Utility.showLoadingIndicator();

        Hashtable postData = new Hashtable();
        postData.Add("glyph_id", userGlyph.id);
        postData.Add("is_locked", userGlyph.is_locked ? 0 : 1);

        var request = new APIRequest(APIPath.LockUserGlyph, NetworkHandler.HTTP_METHOD_POST, postData);
        APIRequester.Instance.SendAPIRequestWithResponse(
            request,
            (SimpleJSON.JSONNode responseJSONNode) =>
            {
                Utility.hideHalfLoadingIndicator();
                if (responseJSONNode["glyph"] != null)
                {
                    UserGlyph glyph = new UserGlyph(responseJSONNode["glyph"]);
                    InfoManagerOf<UserGlyph>.instance.AddOrUpdate(glyph);
                    onUpdate(glyph);
                }
            },
            (WWW www, APIError apiError) =>
            {
                Utility.hideHalfLoadingIndicator();
                if (onError != null)
                {
                    onError(apiError.message);
                }
            },
            (SimpleJSON.JSONNode modifiedDataNode) =>
            {
                Utility.hideHalfLoadingIndicator();
                if (modifiedDataNode["glyph"] != null)
                {
                    UserGlyph glyph = new UserGlyph(modifiedDataNode["glyph"]);
                    InfoManagerOf<UserGlyph>.instance.AddOrUpdate(glyph);
                    if (onModified != null)
                    {
                        onModified(glyph);
                    }
                }
                
            }
        );
    }

    /// <summary>
    /// Breaks down the given glyphs. target_reward_list carries the rewards passed in by the
    /// caller, and entries whose Value is 0 or less are left out.
    /// </summary>
    public void DecomposeGlyph(List<UserGlyph> glyphList, List<RewardData> exceptRewardList, Action onUpdate, Action<string> onError = null, Action onModified = null)
    {
        Utility.showLoadingIndicator();

        Hashtable postData = new Hashtable();
        var glyphNode = SimpleJSON.JSON.Parse("[]");
        for (int i = 0; i < glyphList.Count; i++)
        {
            glyphNode.Add(glyphList[i].id);
        }
        postData.Add("glyph_id", glyphNode);

        var exceptNode = SimpleJSON.JSON.Parse("[]");
        // The sort happens in place, so the caller's list comes back reordered by AssetId.
        exceptRewardList.Sort((x, y) =>
        {
            return x.AssetId.CompareTo(y.AssetId);
        });
        for (int i = 0; i < exceptRewardList.Count; i++)
        {
            if(exceptRewardList[i].Value > 0)
            {
                var node = SimpleJSON.JSON.Parse("{}");
                node.Add("asset_type", ((int)exceptRewardList[i].RewardType).ToString());
                node.Add("asset_id", exceptRewardList[i].AssetId);
                node.Add("value", exceptRewardList[i].Value.ToString());
                exceptNode.Add(node);
            }
        }
        
        postData.Add("target_reward_list", exceptNode);


        var request = new APIRequest(APIPath.DecomposeGlyph, NetworkHandler.HTTP_METHOD_POST, postData);
        APIRequester.Instance.SendAPIRequestWithResponse(
            request,
            (SimpleJSON.JSONNode responseJSONNode) =>
            {
                Utility.hideHalfLoadingIndicator();

                // Each rewarded asset that has base item info is added to itemDict. An existing
                // entry's quantity grows by value; otherwise a clone of the base info with ItemQTY
                // set to value is inserted. Assets not found in dict_AllItemBaseInfo are skipped.
                foreach (SimpleJSON.JSONNode node in responseJSONNode["reward_list"].AsArray)
                {
                    string item_id = node["asset_id"];
                    int itemNum = node["value"].AsInt;

                    if (ServerSettingManager.Instance.dict_AllItemBaseInfo.ContainsKey(item_id))
                    {
                        var itemData = ServerSettingManager.Instance.dict_AllItemBaseInfo[item_id].Clone();
                        itemData.ItemQTY = itemNum;
                        if(MainGameController.RunningGame.playerInfo.itemDict.ContainsKey(itemData.Item_id))
                        {
                            MainGameController.RunningGame.playerInfo.itemDict[itemData.Item_id].ItemQTY += itemData.ItemQTY;
                        }
                        else
                        {
                            MainGameController.RunningGame.playerInfo.itemDict[itemData.Item_id] = itemData;
                        }
                    }
                }

                // The decomposed glyphs leave the cache only after the rewards are applied, right
                // before onUpdate.
                InfoManagerOf<UserGlyph>.instance.Remove(glyphList);
                onUpdate();
            },
            (WWW www, APIError apiError) =>
            {
                Utility.hideHalfLoadingIndicator();
                if (onError != null)
                {
                    onError(apiError.message);
                }
            },
            (SimpleJSON.JSONNode modifiedDataNode) =>
            {
                Utility.hideHalfLoadingIndicator();
                // The modified path rebuilds the whole cache from user_glyph_list instead of
                // removing single glyphs. Without that list nothing changes and onModified is not
                // called.
                if (modifiedDataNode["user_glyph_list"] != null)
                {
                    InfoManagerOf<UserGlyph>.instance.Clear();
                    InfoManagerOf<UserGlyph>.instance.AddOrUpdate(
                        modifiedDataNode["user_glyph_list"].JSONDict.Select(
                            x =>
                            {
                                return new UserGlyph(x.Value);
                            }).ToList()
                        );

                    if (onModified != null)
                    {
                        onModified();
                    }
                }
            }
        );
    }
}
