using System.Collections;
using GameEngine_Battle;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The co-op panel of the stage selection page: for the selected co-op battle (SelectBattle, the
/// battle's server node) it slides in beside the selected cell, and lets the player play it alone
/// (OnClick_Single) or open a room that the player owns (OnClick_CreateRoom).
/// </summary>
public class StageBattleMode : MonoBehaviour
{
    public GameObject SelectBar;
    public JSONNode SelectBattle;
    public PopupPageContainer createRoomPopup;
    public GameObject createRoomPopupPrefab;
    public GameObject coopRoomPrefab;

    /// <summary>Shows the panel for battle (selected by bar); the same battle again hides it.</summary>
    public void Toggle(GameObject bar, JSONNode battle)
    {
        if (gameObject.activeSelf && SelectBar == bar)
        {
            MoveOut();
            return;
        }
        SelectBar = bar;
        SelectBattle = battle;
        gameObject.SetActive(true);
    }

    public void MoveOut()
    {
        gameObject.SetActive(false);
    }

    public void Reset()
    {
        if (createRoomPopup != null)
            Destroy(createRoomPopup.gameObject);
        createRoomPopup = null;
        SelectBar = null;
        SelectBattle = null;
        MoveOut();
    }

    /// <summary>Plays the selected co-op battle alone: AP check, then friend selection.</summary>
    public void OnClick_Single()
    {
        if (SelectBattle == null)
            return;
        BattleObject battle = new BattleObject(SelectBattle);
        battle.coopSinglePlay = true;
        int needAP = battle.Meta.ApCost;
        NGUITools.AddMissingComponent<CheckAPBeforeBattle>(gameObject).CheckAP(needAP, () =>
        {
            if (MainGameController.RunningGame.playerInfo.APAmount >= needAP)
            {
                BattleManager.PrepareBattle(battle, new Hashtable());
                FriendSelectionPage.PushPage(battle);
            }
        });
    }

    /// <summary>
    /// Opens a room for the selected co-op battle on the co-op server, owned by the player (the room
    /// is named by the player's id and lists the player as its owner), and shows its waiting page.
    /// </summary>
    public void OnClick_CreateRoom()
    {
        if (SelectBattle == null)
            return;
        MainSceneController.Instance.StartCoroutine(CreateRoom(JSON.Parse(SelectBattle.ToString())));
    }

    IEnumerator CreateRoom(JSONNode room)
    {
        PlayerData player = MainGameController.RunningGame.playerInfo;
        room["lobbyId"] = player.UserID;
        room["owner"] = player.PlayerName;
        room["message"] = string.Empty;
        GlobalSocket socket = GlobalSocket.Instance;
        socket.Register();
        while (!socket.isRegistered)
            yield return null;
        yield return CoopLobbySocket.Instance.StartCoroutine(CoopLobbyPage.Enter(coopRoomPrefab, room, true, string.Empty));
    }
}
