/*
 * Shows a stage's drop reward icon. The list overload keeps the list and shows only its first
 * entry. The single overload creates the icon from prefabIcon on first use, parents it under this
 * object and sets its render order.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageDropTips : MonoBehaviour
{
    private GameObject go;
    public GameObject prefabIcon;
    public RewardIconController icon;
    public List<BattleReward> rewards;
    public BattleReward show;

    public void Set(List<BattleReward> rewards) {
        this.rewards = rewards;
        if (rewards != null && rewards.Count > 0) Set(rewards.First());
    }

    public void Set(BattleReward rewards) {
        if (rewards != null)
        {
            if (icon == null) {
                GameObject go = null;
                go = GameObject.Instantiate(prefabIcon) as GameObject;
                icon = go.GetComponent<RewardIconController>();
                go.transform.SetParent(this.transform);
                go.transform.Reset();

                gameObject.ResetRenderOrder(11);
            }

            if (icon != null)
            {
                icon.gameObject.SetActive(true);
                // Only pet fragments whose key is in the server's pet info dictionary get an icon.
                // Other reward types hide it, and a missing key leaves the icon showing what it
                // held before.
                if (rewards.type == RewardType.PetFragment) // 怪獸碎片
                {
                    var tempDict = ServerSettingManager.Instance.dict_AllPetBaseInfo;
                    if (tempDict.ContainsKey(rewards.key))
                        icon.SetPetIcon(tempDict[rewards.key]);
                }
                else
                {
                    icon.gameObject.SetActive(false);
                }
            }
        }
    }
}
