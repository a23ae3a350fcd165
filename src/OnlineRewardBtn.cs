/*
 * Button component that holds a reference to its reward icon controller.
 */
using UnityEngine;

public class OnlineRewardBtn : MonoBehaviour{
    public RewardIconController rewardIcon;
    
}
