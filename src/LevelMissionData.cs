/*
 * Tracks one level-reward mission: the player level it needs, its reward settings and its status.
 * Reward settings are looked up by ID from the server settings when first read.
 * UpdateByLevelReward sets the status from the player's collected-flag bit masks and current
 * level.
 */
using SimpleJSON;

public class LevelMissionData
{
    private int m_ID;
    public int ID
    {
        get { return m_ID; }
        set { m_ID = value; }
    }

    private int m_TotalCount;

    private LevelRewardSetting m_Setting;
    /// <summary>
    /// Looks up the setting by ID on first access and caches it; when no setting exists the field
    /// stays null, so the lookup is retried on later reads.
    /// </summary>
    public LevelRewardSetting SettingData
    {
        get
        {
            if (m_Setting == null)
            {
                if (ServerSettingManager.Instance.dict_AllLevelRewardSettings.ContainsKey(ID))
                {
                    m_Setting = ServerSettingManager.Instance.dict_AllLevelRewardSettings[ID];
                }
                else
                {
                    m_Setting = null;
                }
            }
            return m_Setting;
        }
        set { m_Setting = value; }
    }

    /// <summary>
    /// Always the player's current level rather than a stored value.
    /// </summary>
    public int CurrentCount
    {
        get { return MainGameController.RunningGame.playerInfo.Level; }
    }

    /// <summary>
    /// The level required to complete the mission, read from the "level" field.
    /// </summary>
    public int TotalCount
    {
        get { return m_TotalCount; }
        set { m_TotalCount = value; }
    }

    public enum MissionStatus
    {
        Completed,
        Active,
        Collected,
    }
    /// <summary>
    /// New missions start Active until UpdateByLevelReward runs.
    /// </summary>
    private MissionStatus m_Status = MissionStatus.Active;
    public MissionStatus Status
    {
        get { return m_Status; }
        set { m_Status = value; }
    }

    private bool m_IsNewReward;

    public string Description
    {
        get { return Localization.Format("welfare_level_reach", TotalCount); }
    }

    /// <summary>
    /// Returns null when no setting exists for this ID.
    /// </summary>
    public System.Collections.Generic.List<RewardData> RewardList
    {
        get
        {
            if (SettingData == null)
            {
                return null;
            }
            return SettingData.RewardList;
        }
    }

    public LevelMissionData()
    {

    }

    public LevelMissionData(int m_ID, int m_CurrentCount, MissionStatus m_Status, bool m_IsNewQuest)
    {
        this.ID = m_ID;
        this.Status = m_Status;
    }

    /// <summary>
    /// Missing "id" or "level" keys leave ID or TotalCount at 0.
    /// </summary>
    public LevelMissionData(JSONNode node)
    {
        if (node != null)
        {
	        if (node["id"] != null)
	        {
                this.ID = node["id"].AsInt;
            }
	        if (node["level"] != null)
	        {
                this.m_TotalCount = node["level"].AsInt;
            }
		}
    }

    /// <summary>
    /// Moves the status to Collected if this mission's bit is set, otherwise from Active to
    /// Completed once the level is reached. It never moves a status back to Active.
    /// </summary>
    public void UpdateByLevelReward()
    {
        var playerData = MainGameController.RunningGame.playerInfo;
        uint allLevelFlag = playerData.allLevelMissionStatus1;
        // IDs 1 to 32 use the first mask and higher IDs the second.
        if (ID > 32)
        {
            allLevelFlag = playerData.allLevelMissionStatus2;
        }

        // The shift happens before the AND, testing bit ID-1; ID 5 tests bit 4 of the first mask.
        // A uint shift uses only the low five bits of the count, so ID 33 shifts by 0 and tests
        // bit 0 of the second mask.
        if ((allLevelFlag >> (ID - 1) & 1) == 1)
        {
            m_Status = MissionStatus.Collected;
        }
        if (m_Status == MissionStatus.Active)
        {
            // For example, a player at level 20 completes a mission whose TotalCount is 15.
            if (CurrentCount >= TotalCount)
                m_Status = MissionStatus.Completed;
        }
    }
}
