/*
 * Fills one history cell of a team match, either as a team preview with its label, power value and
 * members, or as a past battle with its record number, win or lose sprite and members. Both setup
 * methods share SetupPetIcon, which hides every slot first and then fills one slot per pet and
 * shows the team's first god.
 */
using UnityEngine;
using Newtonsoft.Json;
using GameEngine_Pet;
using GameEngine_Battle;

#pragma warning disable 0649

/// <summary>
/// 死亡亂鬥歷史記錄戰鬥紀錄 Cell
/// </summary>
public class DeathMatchBattleCell : MonoBehaviour
{
	/// <summary>
	/// 戰鬥記錄
	/// </summary>
	public UILabel replayIndexLabel;

	/// <summary>
	/// 戰鬥結果
	/// </summary>
	public UISprite battleResultSprite;

	/// <summary>
	/// 隊伍編號
	/// </summary>
	public UILabel teamIndexLabel;

	/// <summary>
	/// 戰力
	/// </summary>
	public TeamPropertyIcon teamBattlePower;

	/// <summary>
	/// 寵物 icon
	/// </summary>
	public PetIconController_v2[] teamPetArray;

    /// <summary>
    /// 神祇 icon
    /// </summary>
    public GodIcon teamGod;


    /// <summary>
    /// 顯示隊伍戰鬥資料
    /// </summary>
    /// <param name="index"></param>
    /// <param name="battlePower"></param>
    /// <param name="teamdata"></param>
    public void SetupBattleDetail(int index, int battlePower, PlayerBattleTeam teamdata)
	{
		this.teamIndexLabel.gameObject.SetActive(true);
		// Index is zero-based, so index 0 looks up the key DeathMatch_Team1.
		this.teamIndexLabel.text = Localization.Get("DeathMatch_Team" + (index + 1));
        // The battle power is shown through the Speed property type.
        this.teamBattlePower.Show(TeamPropertyType.Speed, battlePower);
        SetupPetIcon(teamdata);

    }

    /// <summary>
    /// 設定死亡亂鬥歷史記錄
    /// </summary>
    /// <param name="battleRecord"></param>
    public void SetupBattleDetail(DeathMatchBattle battleRecord)
	{
		this.replayIndexLabel.gameObject.SetActive(true);
		// Record numbers start at 1 on screen.
		this.replayIndexLabel.text = Localization.Format("DeathMatch_Record", battleRecord.index + 1);

        this.battleResultSprite.gameObject.SetActive(true);
        if(battleRecord.stauts == BattleResultStatus.Win)
        {
            this.battleResultSprite.spriteName = "win_text";
        }
        else if(battleRecord.stauts == BattleResultStatus.Lose)
        {
            this.battleResultSprite.spriteName = "lose_text";
        }
        else
        {
            // Any status other than Win or Lose hides the result sprite instead of naming one.
            this.battleResultSprite.gameObject.SetActive(false);
        }
        SetupPetIcon(battleRecord.teamData);
    }

    /// <summary>
    /// 設定寵物 icon
    /// </summary>
    /// <param name="teamdata"></param>
    private void SetupPetIcon(PlayerBattleTeam teamdata)
    {
        // Hiding all slots first keeps slots beyond this team's pet count empty when the cell is
        // reused.
        for (int i = 0; i < teamPetArray.Length; i++)
        {
            teamPetArray[i].gameObject.SetActive(false);
        }

        // PetList must not hold more pets than teamPetArray has slots, or the index goes out of
        // range.
        for (int i = 0; i < teamdata.PetList.Count; i++)
        {
            teamPetArray[i].gameObject.SetActive(true);
            teamPetArray[i].setupIcon((CharacterBaseInfo_v2)teamdata.PetList[i], PetIconController_v2.Mode.Normal);
            teamPetArray[i]._isInUseLabel.gameObject.SetActive(false);
            Utility.AddRenderOrder(teamPetArray[i].gameObject, 30, true);
        }

        // Only the first god is shown; a null or empty god list hides the god icon.
        if (teamdata.GodList != null && teamdata.GodList.Count > 0)
        {
            this.teamGod.gameObject.SetActive(true);
            this.teamGod.SetGodIcon(teamdata.GodList[0], false, 1);
            Utility.AddRenderOrder(this.teamGod.gameObject, 30, true);
        }
        else
        {
            this.teamGod.gameObject.SetActive(false);
        }
    }
}
