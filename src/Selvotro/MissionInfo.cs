using System;

namespace Selvotro
{
    /// <summary>
    /// One battle mission as the end-of-battle screen shows it: done in this battle, already done
    /// before, and the reward it gives (num is the count shown beside the reward icon).
    /// </summary>
    [Serializable]
    public class MissionInfo
    {
        public bool done;
        public bool alreadyDone;
        public RewardData rewardData;
        public int num;
    }
}
