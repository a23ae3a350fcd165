/*
 * Reads one draw machine from a JSON node into costs, banners, flags, times, a timeslot and
 * guarantee settings, then exposes them through properties. Optional keys are checked before
 * reading, so absent ones keep their defaults. The cost getters pick the first entry of each cost
 * list as the main cost and the second as the extra cost.
 */
using System.Collections.Generic;
using System.Linq;
using static PlayerData;
using SimpleJSON;

public class DataDrawMachine
{
	public RewardData[] DrawOnceCostList;

	public RewardData[] DrawTenCostList;

	private string description = string.Empty;

	private int m_MachineID;

	private List<string> m_PoolList;

	private List<BannerData> m_BannerDataList;

	private bool m_CanUseTicket;

	private bool m_CanMultiDraw;

	private int m_StartTime;

	private int m_ExpiryTime;

	private Timeslot.PeriodType m_timeslottype;

	private Timeslot m_timeslot;

	private bool m_CanUseFreeDraw;

	private int sorting;

	private string menuBannerPath;

	public int guaranteePointRequire { get; set; }

	public bool guaranteeRewardVipOnly { get; set; }

	public GachaPool poolType { get; set; }

	public DataDrawMachine(JSONNode nodeData)
	{
		// Without a node or an id every field keeps its default, including a null banner list and
		// null cost arrays.
		if (nodeData == null || nodeData["id"] == null)
		{
			return;
		}
		MachineID = nodeData["id"].AsInt;
		if (nodeData["type_id"] != null)
		{
			// The integer is cast to GachaPool without a range check.
			poolType = (GachaPool)nodeData["type_id"].AsInt;
		}
		m_BannerDataList = new List<BannerData>();
		// A banner_details value that is the literal text null is treated like a missing key,
		// leaving an empty list.
		if (nodeData["banner_details"] != null && !(nodeData["banner_details"].Value == "null"))
		{
			foreach (JSONNode item in nodeData["banner_details"].AsArray)
			{
				BannerData bannerData = new BannerData();
				bannerData.BannerLink = item["path"].Value;
				// A banner with animation_pet_id gets the pet animation addon and keeps that id as
				// text in Data.
				if (item["animation_pet_id"] != null)
				{
					bannerData.AddonType = BannerData.EAddon.PetAnimation;
					bannerData.Data = item["animation_pet_id"].Value;
				}
				m_BannerDataList.Add(bannerData);
			}
		}
		if (nodeData["draw_once_cost"] != null)
		{
			// Each array child becomes one RewardData in the same order, so index 0 is the main
			// cost and index 1 the extra cost.
			DrawOnceCostList = nodeData["draw_once_cost"].AsArray.Childs.Select((JSONNode x) => new RewardData(x)).ToArray();
		}
		CanUseTicket = nodeData["can_use_item"].AsInt != 0;
		if (nodeData["can_draw_ten_times"] != null)
		{
			CanMultiDraw = nodeData["can_draw_ten_times"].AsInt != 0;
		}
		if (nodeData["draw_ten_times_cost"] != null)
		{
			DrawTenCostList = nodeData["draw_ten_times_cost"].AsArray.Childs.Select((JSONNode x) => new RewardData(x)).ToArray();
		}
		if (nodeData["free_draw"] != null)
		{
			m_CanUseFreeDraw = nodeData["free_draw"].AsInt != 0;
		}
		if (nodeData["sorting"] != null)
		{
			sorting = nodeData["sorting"].AsInt;
		}
		if (nodeData["menu_banner_path"] != null)
		{
			menuBannerPath = nodeData["menu_banner_path"].Value;
		}
		StartTime = nodeData["start_time"].AsInt;
		ExpireTime = nodeData["expiry_time"].AsInt;
		if (nodeData["timeslot_type"] != null)
		{
			m_timeslottype = (Timeslot.PeriodType)nodeData["timeslot_type"].AsInt;
		}
		if (nodeData["opening_time_slot"] != null)
		{
			// MachineID is already assigned above, so the timeslot gets the machine id as text
			// along with its slot node.
			timeslot = new Timeslot(MachineID.ToString(), nodeData["opening_time_slot"]);
		}
		if (nodeData["description"] != null)
		{
			description = nodeData["description"].Value;
		}
		// Without this key the guarantee point requirement stays 0.
		if (nodeData["guarantee_reward_required_point"] != null)
		{
			guaranteePointRequire = nodeData["guarantee_reward_required_point"].AsInt;
		}
		if (nodeData["guarantee_reward_vip_only"] != null)
		{
			guaranteeRewardVipOnly = nodeData["guarantee_reward_vip_only"].AsInt != 0;
		}
	}

	public int MachineID
	{
		get
		{
			return m_MachineID;
		}
		set
		{
			m_MachineID = value;
		}
	}

	public List<BannerData> BannerDataList
	{
		get
		{
			return m_BannerDataList;
		}
	}

	public bool CanUseTicket
	{
		get
		{
			return m_CanUseTicket;
		}
		set
		{
			m_CanUseTicket = value;
		}
	}

	public bool CanMultiDraw
	{
		get
		{
			return m_CanMultiDraw;
		}
		set
		{
			m_CanMultiDraw = value;
		}
	}

	public int StartTime
	{
		get
		{
			return m_StartTime;
		}
		set
		{
			m_StartTime = value;
		}
	}

	public int ExpireTime
	{
		get
		{
			return m_ExpiryTime;
		}
		set
		{
			m_ExpiryTime = value;
		}
	}

	public Timeslot.PeriodType timeslottype
	{
		get
		{
			return m_timeslottype;
		}
		set
		{
			m_timeslottype = value;
		}
	}

	public Timeslot timeslot
	{
		get
		{
			return m_timeslot;
		}
		set
		{
			m_timeslot = value;
		}
	}

	/// <summary>
	/// Requires DrawOnceCostList to hold at least one entry; the other three cost getters return
	/// null instead.
	/// </summary>
	public RewardData SingleCost
	{
		get
		{
			return DrawOnceCostList[0];
		}
	}

	public RewardData SingleExtraCost
	{
		get
		{
			if (DrawOnceCostList != null && DrawOnceCostList.Length > 1)
			{
				return DrawOnceCostList[1];
			}
			return null;
		}
	}

	/// <summary>
	/// Returns null when no ten-draw cost list was read or it is empty.
	/// </summary>
	public RewardData MultiCost
	{
		get
		{
			if (DrawTenCostList != null && DrawTenCostList.Length != 0)
			{
				return DrawTenCostList[0];
			}
			return null;
		}
	}

	public RewardData MultiExtraCost
	{
		get
		{
			if (DrawTenCostList != null && DrawTenCostList.Length > 1)
			{
				return DrawTenCostList[1];
			}
			return null;
		}
	}

	public bool CanFreeDraw
	{
		get
		{
			return m_CanUseFreeDraw;
		}
	}

	public int Sorting
	{
		get
		{
			return sorting;
		}
	}

	public string MenuBannerPath
	{
		get
		{
			return menuBannerPath;
		}
	}

	public string Description
	{
		get
		{
			return description;
		}
	}
}
