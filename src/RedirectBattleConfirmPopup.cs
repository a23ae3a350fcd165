/*
 * Shows a confirmation popup for one battle and routes the player's choice to the right next step.
 * setupBattle must run first: it builds a battle cell from a prefab, places it in the content
 * container, and points the cell's selection callback at onConfirmClicked. It also stores the
 * battle and info that the later calls read. On selection, a fully crowned sweepable battle opens
 * the expedition popup. An expedition player with a sweepable battle first fetches the expedition
 * record from the server. Every other case goes to enterBattle, which checks AP, prepares the
 * battle and pushes the friend selection page.
 */
using System;
using System.Collections;
using SimpleJSON;
using GameEngine_Battle;
using UnityEngine;
using ExpeditionData = PlayerData.ExpeditionData;

public class RedirectBattleConfirmPopup : PopupPageContainer
{
	[SerializeField]
	private BattleSelectionCell battleCell;

	[SerializeField]
	private StageBattleMode coopBattleMode;

	[SerializeField]
	private UIWidget btn_confirm;

	public UIButton cancelBtn;

	public UIButton confirmBtn;

	public UISprite board;

	public GameObject battleCellPrefab;

	public GameObject coopBattleCellPrefab;

	public GameObject eventBattleCellPrefab;

	public StageBattleMode stageBattleMode;

	/// <summary>
	/// Set by setupBattle; while it is null, onConfirmClicked does nothing.
	/// </summary>
	private BattleObject battle;

	/// <summary>
	/// Optional table passed unchanged to BattleManager.PrepareBattle.
	/// </summary>
	private Hashtable info;

	private void Awake()
	{
		base.Awake();
	}

	public void setupBattle(BattleObject battleData, Hashtable info = null)
	{
		this.info = info;

		// Chapter IDs "997" and "998" take their own branch, but both branches pick the same way:
		// the coop cell at y=250 only for a coop battle with Config.coopEnable, otherwise the
		// event cell at y=70.
		if (battleData.ChapterId == "997" || battleData.ChapterId == "998") {
			if (!battleData.IsCoopBattle) {
				battleCell = Instantiate (eventBattleCellPrefab).GetComponent<BattleSelectionCell> ();
				battleCell.transform.parent = ContentContainer.transform;
				battleCell.transform.localPosition = new Vector3 (0, 70, 0);
			} else {
				if (battleData.IsCoopBattle && Config.coopEnable) {
					battleCell = Instantiate (coopBattleCellPrefab).GetComponent<BattleSelectionCell> ();
					battleCell.transform.parent = ContentContainer.transform;
					battleCell.transform.localPosition = new Vector3 (0, 250, 0);
					// The coop cell's own battle button is hidden, leaving selection to the cell
					// callback.
					battleCell.battleButton.gameObject.SetActive (false);

					if (stageBattleMode != null) {
							stageBattleMode.SelectBar = battleCell.gameObject;
					}

				} else {
					battleCell = Instantiate (eventBattleCellPrefab).GetComponent<BattleSelectionCell> ();
					battleCell.transform.parent = ContentContainer.transform;
					battleCell.transform.localPosition = new Vector3 (0, 70, 0);
				}
			}
		} else {
			if (battleData.IsCoopBattle && Config.coopEnable) {
				battleCell = Instantiate (coopBattleCellPrefab).GetComponent<BattleSelectionCell> ();
				battleCell.transform.parent = ContentContainer.transform;
				battleCell.transform.localPosition = new Vector3 (0, 250, 0);
				battleCell.battleButton.gameObject.SetActive (false);

				if (stageBattleMode != null) {
					stageBattleMode.SelectBar = battleCell.gameObject;
				}

			} else {
				battleCell = Instantiate (eventBattleCellPrefab).GetComponent<BattleSelectionCell> ();
				battleCell.transform.parent = ContentContainer.transform;
				battleCell.transform.localPosition = new Vector3 (0, 70, 0);
			}
		}

		// Each child panel draws two sorting steps lower than the prefab set it, e.g. 5 becomes 3.
		foreach (UIPanel panel in battleCell.gameObject.GetComponentsInChildren<UIPanel>()) {
			panel.sortingOrder -= 2;
		}

		// The popup's confirm button is hidden and cancel is centred at x=0 with its y kept, so
		// confirming goes through the cell.
		confirmBtn.gameObject.SetActive (false);
		cancelBtn.transform.localPosition = new Vector3 (0f, cancelBtn.transform.localPosition.y, 0f);

		Utility.AddRenderOrder (battleCell.gameObject, ContentContainer.depth, true);
		battleCell.transform.parent = ContentContainer.transform;
		battleCell.transform.localScale = new Vector3 (0.95f, 0.95f, 0.95f);
		battleCell.OnSelected = new BattleSelectionCell.OnSelectedDelgate (onConfirmClicked);
		battleCell.BattleObj = battleData;
		battleCell.BattleObj = battleData;
		battle = battleData;

		// coopBattleMode receives the battle's JSON only when it is assigned.
		if (battle.IsCoopBattle && (coopBattleMode != null)) {
			coopBattleMode.SelectBattle = battle.JsonData;
		}
	}

	public void onConfirmClicked(GameObject sender)
	{
		if (battle != null) {
			// The shared battle object is switched to coop single play here, so the later
			// !IsCoopBattle test also passes for it.
			if (battle.IsCoopBattle) {
				battle.IsCoopBattle = false;
				battle.coopSinglePlay = true;
			}

			int crownCount = Utility.GetNumOfCrownFromBattle (battle);
			// Example: CanSweep, 3 missions, 3 crowns and an ssType not starting with "coop" open
			// the expedition popup; with 2 crowns the checks fall through.
			if(battle.Meta.CanSweep && crownCount == battle.Meta.Missions.Count && !battle.ssType.StartsWith("coop")){
				var expeditionPopup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/Expedition/ExpeditionPopupPage") as GameObject, false) as GameObject;
				if(expeditionPopup.GetComponent<ExpeditionPopupPage>() != null){
					var expedition = expeditionPopup.GetComponent<ExpeditionPopupPage>();
					expedition.SetBattle(battle);
					// Each sweep reported by the popup refreshes this popup's cell with the sweep
					// count.
					expedition.updateBattleCell = (sweepCount) => {
						battleCell.RefreshBattleData(sweepCount);
					};
				}

			}else if(MainGameController.RunningGame.playerInfo.IsExpedition && !battle.IsCoopBattle && battle.Meta.CanSweep){

					// Sends a GET with a 10-second timeout; the loading indicator is hidden on
					// both success and error, and an error does nothing more.
					var apiRequest = new APIRequest(APIPath.GetExpeditionRecord, NetworkHandler.HTTP_METHOD_GET);

					Utility.showLoadingIndicator(false, 0.5f);
					APIRequester.Instance.SendAPIRequestWithResponse(apiRequest, (JSONNode responseJSONNode) => {
						    Utility.hideHalfLoadingIndicator();
                            // With no record in the response, no popup is shown and the battle is
                            // not entered.
                            if (responseJSONNode["expedition_record"] != null){
                                var expedition = new ExpeditionData(responseJSONNode["expedition_record"]);
                                // A finished expedition shows nothing, and the battle is
                                // entered directly instead.
                                if(expedition.status == ExpeditionStatus.FINISHED){
                                    enterBattle(battle);
                                    return;
                                }
                                var expeditionStatus = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/Expedition/ExpeditionStatusPopupPage") as GameObject, false) as GameObject;
                                if (expeditionStatus.GetComponent<ExpeditionStatusPopupPage>() != null)
                                {
                                    expeditionStatus.GetComponent<ExpeditionStatusPopupPage>().SetupExpedition(expedition);
                                }
                            }
							
						}, (WWW www, APIError apiError) => {
							Utility.hideHalfLoadingIndicator();
						}, null, 10.0f, false);
			}else{
				enterBattle (battle);
			}

		}
	}

	private void enterBattle(BattleObject battleObject)
	{

		// The AP cost comes from the stored battle, not from the parameter.
		int needAP = battle.Meta.ApCost;
		CheckAPBeforeBattle checkAP = NGUITools.AddMissingComponent<CheckAPBeforeBattle> (gameObject);
		checkAP.CheckAP (needAP, () => {
			// AP is checked again after CheckAP's callback; if it is still short, nothing is
			// prepared.
			if (MainGameController.RunningGame.playerInfo.APAmount >= needAP)
			{
				BattleManager.PrepareBattle (battleObject, info);
				FriendSelectionPage.PushPage(battleObject);
			}
		});

	}

	private void OnDestroy(){
		// Clears the static reward data on RaidResultPopup whenever this popup is destroyed.
		RaidResultPopup.targetRewardData = null;
	}
}
