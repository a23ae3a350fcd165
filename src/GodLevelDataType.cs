/*
 * Reads divine-character levelling tables from SimpleJSON nodes and answers level-up questions
 * about them. GodLevelMaterialData turns one row into the items needed for a target level, and
 * GodLevelUpMaterialTypeSetting indexes those rows by level. GodLevelUpAreaTypeSetting holds
 * per-point GodLevelUpAreaPointRatio shares keyed by point ID. GodLevelUpAreaData takes a level
 * range's total ATK, HP and RHP gain and subtracts the shares already earned, giving what is still
 * left to gain. The item catalogue comes from ServerSettingManager, so it must be loaded before
 * any material row is parsed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// The items one target level needs, for one material type.
/// </summary>
public class GodLevelMaterialData
{
	protected string materialType;
	protected int targetLevel;

	/// <summary>
	/// Holds only the item slots that passed the checks in the constructor, in slot order, so list
	/// positions need not match slot numbers.
	/// </summary>
	protected List<ItemData> requestItemDataList;

	public string MaterialType	{	get{return materialType;}	}

	public int TargetLevel	{	get{return targetLevel;}	}

	public List<ItemData> RequestItemDataList	{	get{return requestItemDataList;}	}

	public GodLevelMaterialData(JSONNode dataNode)
	{
		if(dataNode != null)
		{
			if(dataNode["level_material_type"] != null)
			{	materialType = dataNode["level_material_type"].Value;	}


			if(dataNode["level"] != null)
			{	targetLevel = dataNode["level"].AsInt;	}


			// The list is created only when dataNode is non-null, and ToString reads its Count.
			requestItemDataList = new List<ItemData>();

			// A slot is used only if it has both an ID and an amount, the ID is non-empty and the
			// item is in the catalogue; otherwise it is skipped silently. For example, a row with
			// only itemID2 and itemID4 valid gives a two-item list.
			if(dataNode["itemID1"] != null && dataNode["amount1"] != null && !string.IsNullOrEmpty(dataNode["itemID1"].Value) && ServerSettingManager.Instance.dict_AllItemBaseInfo.ContainsKey(dataNode["itemID1"].Value))
			{
				ItemData tItem = ServerSettingManager.Instance.dict_AllItemBaseInfo[dataNode["itemID1"].Value].Clone();

				// Sets the quantity from the slot's amount on the item returned by Clone.
				tItem.ItemQTY = dataNode["amount1"].AsInt;

				requestItemDataList.Add(tItem);
			}

			if(dataNode["itemID2"] != null && dataNode["amount2"] != null && !string.IsNullOrEmpty(dataNode["itemID2"].Value) && ServerSettingManager.Instance.dict_AllItemBaseInfo.ContainsKey(dataNode["itemID2"].Value))
			{
				ItemData tItem = ServerSettingManager.Instance.dict_AllItemBaseInfo[dataNode["itemID2"].Value].Clone();

				tItem.ItemQTY = dataNode["amount2"].AsInt;
				
				requestItemDataList.Add(tItem);
			}

			if(dataNode["itemID3"] != null && dataNode["amount3"] != null && !string.IsNullOrEmpty(dataNode["itemID3"].Value) && ServerSettingManager.Instance.dict_AllItemBaseInfo.ContainsKey(dataNode["itemID3"].Value))
			{
				ItemData tItem = ServerSettingManager.Instance.dict_AllItemBaseInfo[dataNode["itemID3"].Value].Clone();

				tItem.ItemQTY = dataNode["amount3"].AsInt;
				
				requestItemDataList.Add(tItem);
			}

			if(dataNode["itemID4"] != null && dataNode["amount4"] != null && !string.IsNullOrEmpty(dataNode["itemID4"].Value) && ServerSettingManager.Instance.dict_AllItemBaseInfo.ContainsKey(dataNode["itemID4"].Value))
			{
				ItemData tItem = ServerSettingManager.Instance.dict_AllItemBaseInfo[dataNode["itemID4"].Value].Clone();

				tItem.ItemQTY = dataNode["amount4"].AsInt;
				
				requestItemDataList.Add(tItem);
			}
		}
	}

	/// <summary>
	/// Lists the items only when the list holds two to four of them. With zero or one item, only
	/// the type and level are printed.
	/// </summary>
	public override string ToString()
	{
		if(requestItemDataList.Count == 4)
		{	return string.Format("Material Type:{0}, Level:{1}, item 1:{2}, item 2:{3}, item 3:{4}, item 4:{5}", materialType, targetLevel, requestItemDataList[0], requestItemDataList[1], requestItemDataList[2], requestItemDataList[3]);	}
		else if(requestItemDataList.Count == 3)
		{	return string.Format("Material Type:{0}, Level:{1}, item 1:{2}, item 2:{3}, item 3:{4}", materialType, targetLevel, requestItemDataList[0], requestItemDataList[1], requestItemDataList[2]);	}
		else if(requestItemDataList.Count == 2)
		{	return string.Format("Material Type:{0}, Level:{1}, item 1:{2}, item 2:{3}", materialType, targetLevel, requestItemDataList[0], requestItemDataList[1]);	}
		else
		{	return string.Format("Material Type:{0}, Level:{1}", materialType, targetLevel);	}

	}
}




/// <summary>
/// One level range of one god. It parses the range bounds and works out how much ATK, HP and RHP
/// the range adds and how much is still left to gain.
/// </summary>
public class GodLevelUpAreaData
{
	protected string godId;

	protected int area;
	protected int fromLevel;
	protected int toLevel;

	protected string areaBattleID;

	protected string area_type_id;


	public string God_ID	{	get{return godId;}	}

	/// <summary>
	/// Reads the running game's player data each time by godId, so it needs a game in progress.
	/// </summary>
	public GameEngine_Pet.GodSerializedData GodData	{	get{return MainGameController.RunningGame.playerInfo.GodPetList[godId];}	}

	public int Area	{	get{return area;}	}

	public int FromLevel	{	get{return fromLevel;}	}

	public int ToLevel	{	get{return toLevel;}	}

	public string AreaBattleID	{	get{return areaBattleID;}	}

	/// <summary>
	/// A missing or empty field keeps its default: null for strings, 0 for ints.
	/// </summary>
	public GodLevelUpAreaData(JSONNode dataNode)
	{
		if(dataNode != null)
		{
			if(dataNode["pet_god_id"] != null && !string.IsNullOrEmpty(dataNode["pet_god_id"].Value))
			{	godId = dataNode["pet_god_id"].Value;	}


			if(dataNode["area"] != null && !string.IsNullOrEmpty(dataNode["area"].Value))
			{	area = dataNode["area"].AsInt;	}


			if(dataNode["from_level"] != null && !string.IsNullOrEmpty(dataNode["from_level"].Value))
			{	fromLevel = dataNode["from_level"].AsInt;	}


			if(dataNode["to_level"] != null && !string.IsNullOrEmpty(dataNode["to_level"].Value))
			{	toLevel = dataNode["to_level"].AsInt;	}


			if(dataNode["area_type_id"] != null && !string.IsNullOrEmpty(dataNode["area_type_id"].Value))
			{	area_type_id = dataNode["area_type_id"].Value;	}


			if(dataNode["pet_god_battle_id"] != null && !string.IsNullOrEmpty(dataNode["pet_god_battle_id"].Value))
			{	areaBattleID = dataNode["pet_god_battle_id"].Value;	}
		}
	}


	public GodLevelUpAreaTypeSetting GetAreaType()
	{
		// Looks up the area type by area_type_id in the shared generator, which must already hold
		// the type settings.
		return GodLevelAreaDataGenerator.SharedGenerator.getAreaTypeSettingByTypeID(area_type_id);
	}

	/// <summary>
	/// Total ATK the range gives: the ability from CalcAbility at ToLevel + 1, minus the ability at
	/// FromLevel, with the same base, max and growth for both. If no data is passed, the player's
	/// own god data is used.
	/// </summary>
	public int GetAreaATK(GameEngine_Pet.GodSerializedData data = null)
	{
		if(data == null)
		{	data = GodData;	}

		return (GameEngine_Pet.CharacterBaseInfo_v2.CalcAbility(data.base_atk, data.max_atk, (ToLevel + 1),data.ATK_growth, 200) - GameEngine_Pet.CharacterBaseInfo_v2.CalcAbility(data.base_atk, data.max_atk, FromLevel, data.ATK_growth, 200));
	}

	public int GetAreaHP(GameEngine_Pet.GodSerializedData data = null)
	{
		if(data == null)
		{	data = GodData;	}
		return (GameEngine_Pet.CharacterBaseInfo_v2.CalcAbility(data.base_hp, data.max_hp, (ToLevel + 1), data.HP_growth, 200) - GameEngine_Pet.CharacterBaseInfo_v2.CalcAbility(data.base_hp, data.max_hp, FromLevel,data.HP_growth, 200));
	}

	public int GetAreaRHP(GameEngine_Pet.GodSerializedData data = null)
	{
		if(data == null)
		{	data = GodData;	}
		return (GameEngine_Pet.CharacterBaseInfo_v2.CalcAbility(data.base_rhp, data.max_rhp, (ToLevel + 1),data.RHP_growth, 200) - GameEngine_Pet.CharacterBaseInfo_v2.CalcAbility(data.base_rhp, data.max_rhp, FromLevel, data.RHP_growth, 200));
	}

	/// <summary>
	/// Remaining ATK at a level: the range's full ATK minus the rounded share of every point from
	/// "1" up to level - FromLevel. For example, fullATK 100, level FromLevel+2, and ratios 0.3 and
	/// 0.25 give 100 - (30 + 25) = 45. If level is at or below FromLevel, the result is 0.
	/// </summary>
	public int caculateAreaRemainATK(int level)
	{
		if(level <= FromLevel)		{	return 0;	}

		else
		{
			GodLevelUpAreaTypeSetting tType = GetAreaType();

			int fullATK = this.GetAreaATK();

			int totalUsedATK = 0;

			// Point IDs are looked up as decimal strings of the step number, so the table's point
			// keys must be "1", "2" and so on.
			for(int i = 1; i <= (level - FromLevel); i++)
			{
				GodLevelUpAreaPointRatio tRatio = tType.getPointRatio(i.ToString());

				// A step with no point entry, or with a ratio of zero or less, adds nothing.
				if(tRatio != null)
				{
					//防止為負值
					if(tRatio.AtkRatio.CompareTo(0.0f) > 0)
					{	totalUsedATK += Mathf.RoundToInt((float)fullATK * tRatio.AtkRatio);	}
				}
			}

			return fullATK - totalUsedATK;
		}
	}

	/// <summary>
	/// Same method as the ATK version, using the HP totals and HpRatio.
	/// </summary>
	public int caculateAreaRemainHP(int level)
	{
		if(level <= FromLevel)		{	return 0;	}

		else
		{
			GodLevelUpAreaTypeSetting tType = GetAreaType();

			int fullHP = this.GetAreaHP();

			int totalUsedHP = 0;

			for(int i = 1; i <= (level - FromLevel); i++)
			{
				GodLevelUpAreaPointRatio tRatio = tType.getPointRatio(i.ToString());
				
				if(tRatio != null)
				{
					//防止為負值
					if(tRatio.HpRatio.CompareTo(0.0f) > 0)
					{	totalUsedHP += Mathf.RoundToInt((float)fullHP * tRatio.HpRatio);	}
				}
			}
			
			return fullHP - totalUsedHP;
		}
	}

	/// <summary>
	/// Same method as the ATK version, using the RHP totals and RhpRatio.
	/// </summary>
	public int caculateAreaRemainRHP(int level)
	{
		if(level <= FromLevel)		{	return 0;	}
		
		else
		{
			GodLevelUpAreaTypeSetting tType = GetAreaType();
			
			int fullRHP = this.GetAreaRHP();
			
			int totalUsedRHP = 0;
			
			for(int i = 1; i <= (level - FromLevel); i++)
			{
				GodLevelUpAreaPointRatio tRatio = tType.getPointRatio(i.ToString());
				
				if(tRatio != null)
				{
					//防止為負值
					if(tRatio.RhpRatio.CompareTo(0.0f) > 0)
					{	totalUsedRHP += Mathf.RoundToInt((float)fullRHP * tRatio.RhpRatio);	}
				}
			}
			
			return fullRHP - totalUsedRHP;
		}
	}
}



/// <summary>
/// One point's share of a level range's ATK, HP and RHP gain, as fractions of the range total.
/// </summary>
public class GodLevelUpAreaPointRatio
{
	protected GodLevelUpAreaTypeSetting area;
	
	protected string pointId;
	
	protected float atkRatio;
	protected float hpRatio;
	protected float rhpRatio;

	
	public GodLevelUpAreaTypeSetting Area	{	get{return area;}	}
	
	public string PointID	{	get{return pointId;}	}

	public float AtkRatio	{	get{return atkRatio;}	}
	public float HpRatio	{	get{return hpRatio;}	}
	public float RhpRatio	{	get{return rhpRatio;}	}
	
	
	
	/// <summary>
	/// The area back-reference is set only when the node's area_type_id matches the owning type. A
	/// field that is missing, or holds the text "null", keeps its default: null for pointId, 0 for
	/// the ratios.
	/// </summary>
	public GodLevelUpAreaPointRatio(JSONNode pointRatioNode, GodLevelUpAreaTypeSetting area)
	{
		if(area != null)
		{
			if(pointRatioNode["area_type_id"].Value.Equals(area.AreaTypeID))
			{	this.area = area;	}


			if(pointRatioNode["point_id"] != null && !pointRatioNode["point_id"].Value.Equals("null"))
			{	pointId = pointRatioNode["point_id"].Value;	}


			if(pointRatioNode["atk"] != null && !pointRatioNode["atk"].Value.Equals("null"))
			{	atkRatio = pointRatioNode["atk"].AsFloat;	}


			if(pointRatioNode["hp"] != null && !pointRatioNode["hp"].Value.Equals("null"))
			{	hpRatio = pointRatioNode["hp"].AsFloat;	}


			if(pointRatioNode["rhp"] != null && !pointRatioNode["rhp"].Value.Equals("null"))
			{	rhpRatio = pointRatioNode["rhp"].AsFloat;	}

		}
	}

	public override string ToString()
	{
		return string.Format("PointRatio [PointID:{0}, ATK:{1} , HP:{2}, RHP:{3}]",pointId,atkRatio,hpRatio,rhpRatio);
	}
}



/// <summary>
/// All point ratios of one area type, keyed by point ID.
/// </summary>
public class GodLevelUpAreaTypeSetting
{
	protected string areaTypeID;


	protected Dictionary<string,GodLevelUpAreaPointRatio> dict_point;


	public string AreaTypeID	{	get{return areaTypeID;}	}



	public GodLevelUpAreaTypeSetting() {}



	/// <summary>
	/// Every child of areaTypeNode becomes a point ratio keyed by its PointID. A duplicate ID makes
	/// Add throw, and so does a missing ID, because a null key is not allowed.
	/// </summary>
	public GodLevelUpAreaTypeSetting(JSONNode areaTypeNode, string areaTypeID)
	{
		if(areaTypeNode != null)
		{
			this.areaTypeID = areaTypeID;
			
			dict_point = new Dictionary<string, GodLevelUpAreaPointRatio>();
			
			foreach(KeyValuePair<string,JSONNode> pointNode in areaTypeNode.JSONDict)
			{
				GodLevelUpAreaPointRatio newPointRatio = new GodLevelUpAreaPointRatio(pointNode.Value, this);

				if(newPointRatio != null)
				{	dict_point.Add(newPointRatio.PointID, newPointRatio);	}
			}
			//OrderBy
			dict_point = dict_point.OrderBy(key => key.Key).ToDictionary(key => key.Key, key => key.Value);
		}
	}


	/// <summary>
	/// Returns null for an unknown ID; the remain calculations treat that as a zero share.
	/// </summary>
	public GodLevelUpAreaPointRatio getPointRatio(string pointID)
	{
		if(dict_point.ContainsKey(pointID))
		{	return dict_point[pointID];	}

		return null;
	}
}



/// <summary>
/// The material rows of one material type, keyed by target level.
/// </summary>
public class GodLevelUpMaterialTypeSetting
{
	protected string materialType;

	private Dictionary<int,GodLevelMaterialData> dict_material;


	public string MaterialType	{	get{return materialType;}	}

	public GodLevelUpMaterialTypeSetting(JSONNode materialTypeNode, string materialType)
	{
		if(materialTypeNode != null)
		{
			this.materialType = materialType;

			dict_material = new Dictionary<int, GodLevelMaterialData>();

			// Each array entry is keyed by its level. An entry without a level is keyed 0, and a
			// repeated level makes Add throw.
			foreach(JSONNode materialNode in materialTypeNode.AsArray)
			{
				GodLevelMaterialData newMaterial = new GodLevelMaterialData(materialNode);

				dict_material.Add(newMaterial.TargetLevel, newMaterial);
			}
		}
	}

	/// <summary>
	/// Returns the row for a target level, or null if that level has no row.
	/// </summary>
	public GodLevelMaterialData getMaterialData(int targetLevel)
	{
		if(dict_material.ContainsKey(targetLevel) && dict_material[targetLevel].TargetLevel == targetLevel)
		{	return dict_material[targetLevel];	}

		return null;
	}
}
