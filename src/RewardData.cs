using SimpleJSON;

/// <summary>
/// One reward or cost entry of the server: asset type and amount. rawData keeps the node as it
/// came, so a cost can be sent back to the server unchanged.
/// </summary>
public class RewardData
{
    public RewardType RewardType = RewardType.NONE;
    public int Value;
    /// <summary>Which item, pet, god or currency of the type ("asset_id"); empty for plain wallets.</summary>
    public string AssetId = "";
    /// <summary>An extra (bonus) reward on top of the normal ones ("is_extra").</summary>
    public bool isExtra;
    public JSONNode rawData;

    public RewardData()
    {
    }

    public RewardData(RewardType type, string assetId, int value)
    {
        RewardType = type;
        AssetId = assetId ?? "";
        Value = value;
    }

    public RewardData(JSONNode node)
    {
        rawData = node;
        if (node == null)
        {
            return;
        }
        RewardType = (RewardType)node["asset_type"].AsInt;
        Value = node["value"].AsInt;
        if (node["asset_id"] != null) AssetId = node["asset_id"].Value;
        if (node["is_extra"] != null) isExtra = node["is_extra"].AsBool;
    }

    /// <summary>The setting of the asset: its ItemData, pet or god base info, or currency setting; null when unknown.</summary>
    public object Setting
    {
        get { return FindDataByRewardTypeID(RewardType, AssetId); }
    }

    /// <summary>
    /// The server setting of an asset: CharacterBaseInfo_v2 for pets and their fragments,
    /// GodBaseInfo for gods and theirs, ItemData for items, GameCurrencySetting for game
    /// currencies; null for any other type or an unknown id.
    /// </summary>
    public static object FindDataByRewardTypeID(RewardType type, string assetId)
    {
        ServerSettingManager settings = ServerSettingManager.Instance;
        if (settings == null || assetId == null)
        {
            return null;
        }
        switch (type)
        {
            case RewardType.Pet:
            case RewardType.PetFragment:
                return Find(settings.dict_AllPetBaseInfo, assetId);
            case RewardType.GodPet:
            case RewardType.GodFragment:
                return Find(settings.dict_AllGodBaseInfo, assetId);
            case RewardType.Item:
                return Find(settings.dict_AllItemBaseInfo, assetId);
            case RewardType.GameCurrency:
                return Find(settings.dict_GameCurrencySetting, assetId);
        }
        return null;
    }

    public static GameEngine_Pet.CharacterBaseInfo_v2 FindPetDataByRewardData(RewardData reward)
    {
        return reward == null ? null : Find(ServerSettingManager.Instance.dict_AllPetBaseInfo, reward.AssetId);
    }

    public static GameEngine_Pet.GodBaseInfo FindGodDataByRewardData(RewardData reward)
    {
        return reward == null ? null : Find(ServerSettingManager.Instance.dict_AllGodBaseInfo, reward.AssetId);
    }

    public static ItemData FindItemDataByRewardData(RewardData reward)
    {
        return reward == null ? null : Find(ServerSettingManager.Instance.dict_AllItemBaseInfo, reward.AssetId);
    }

    static T Find<T>(System.Collections.Generic.Dictionary<string, T> dict, string id) where T : class
    {
        T value;
        return dict != null && id != null && dict.TryGetValue(id, out value) ? value : null;
    }
}
