/*
 * Builds the finals schedule screen. Setup splits the manager's finals players into groups of
 * eight, one per Top32 schedule, and labels each group's block. It also feeds the players with
 * status below 8 to the final-four schedule. The tab bar switches between the Top32 scroll view,
 * with its arrow buttons, and the final-four view.
 */
using System.Collections.Generic;
using System.Linq;
using GameEngine_Pet;
using SimpleJSON;
using UnityEngine;

public class DeathMatchFinalsSchedulePage : MonoBehaviour
{
    public TabBar tabBar;

    /// <summary>
    /// 前32強的賽程表
    /// </summary>
    public UIScrollView top32ScrollView;

    public UICenterOnChild top32Center;

    public DeathMatchFinalsSchedule[] top32Schedules;

    public DeathMatchFinalsSchedule top4Schedule;

    public UIButton leftBtn;

    public UIButton rightBtn;

    public DeathMatchManager manager;

    /// <summary>
    /// Wires the tab callback and caches the manager, so Setup relies on Awake having run.
    /// </summary>
    public void Awake()
    {
        tabBar.OnTabBarSelected = OnTabBarClicked;

        top32ScrollView.ResetScrollView();

        manager = DeathMatchManager.instance;
    }

    public void Setup()
    {
        #region Top 32 Schedule

        var list = manager.final32PlayerInfos.Values.ToList();

        for (int i = 0; i < top32Schedules.Length; i++)
        {
            List<DeathMatchFinalPlayerInfo> infos = new List<DeathMatchFinalPlayerInfo>();

            // Schedule i takes list entries 8i to 8i+7; a short list leaves later schedules
            // partial or empty.
            for (int j = i * 8; j < (i + 1) * 8; j++)
            {
                if (list.Count > j)
                {
                    infos.Add(list[j]);
                }
            }

            int blockIndex = 0;
            string blockStr = Localization.Format("blockTitle", "X");

            // The block comes from the first player's id: up to 8 is A, up to 16 B, up to 24 C, up
            // to 32 D. For example, id 13 gives B with blockIndex 1. An empty group or an id above
            // 32 keeps "X" and index 0.
            if (infos.Count > 0)
            {
                if (infos[0].id <= 8)
                {
                    blockStr = Localization.Format("blockTitle", "A");
                    blockIndex = 0;
                }
                else if (infos[0].id <= 16)
                {
                    blockStr = Localization.Format("blockTitle", "B");
                    blockIndex = 1;
                }
                else if (infos[0].id <= 24)
                {
                    blockStr = Localization.Format("blockTitle", "C");
                    blockIndex = 2;
                }
                else if (infos[0].id <= 32)
                {
                    blockStr = Localization.Format("blockTitle", "D");
                    blockIndex = 3;
                }
            }

            top32Schedules[i].Setup(infos, blockIndex, blockStr);
        }
        #endregion

        #region Match For The Third
        var top4List = manager.final32PlayerInfos.Where(infoPair => infoPair.Value.status < 8).ToDictionary(key => key.Key, key => key.Value).Values.ToList();

        top4Schedule.Setup(top4List, 0, "");
        #endregion

    }

    #region Other

    public void OnTabBarClicked(int index)
    {
        switch (index)
        {
            case 0:
                ShopTop32Schedule();
                break;
            case 1:
                ShopTop4Schedule();
                break;
        }
    }

    public void ShopTop32Schedule()
    {
        top32ScrollView.gameObject.SetActive(true);
        top4Schedule.gameObject.SetActive(false);

        leftBtn.gameObject.SetActive(true);
        rightBtn.gameObject.SetActive(true);
    }

    public void ShopTop4Schedule()
    {
        top32ScrollView.gameObject.SetActive(false);
        top4Schedule.gameObject.SetActive(true);

        leftBtn.gameObject.SetActive(false);
        rightBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Any button other than leftBtn passes true to ScrollToNext.
    /// </summary>
    public void Top32SwitchBlock(GameObject btn)
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);

        top32ScrollView.ScrollToNext((leftBtn.gameObject != btn));
    }
    #endregion
}
