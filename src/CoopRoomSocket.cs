using SimpleJSON;
using UnityEngine;

/// <summary>
/// The co-op room the player is in: its lobby id, detail, message and how it was found
/// (password or nearby).
/// </summary>
public class CoopRoomSocket : MonoBehaviour
{
    static CoopRoomSocket instance;

    public static CoopRoomSocket Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("CoopRoomSocket");
                Object.DontDestroyOnLoad(go);
                instance = go.AddComponent<CoopRoomSocket>();
            }
            return instance;
        }
    }

    public string lobbyId = string.Empty;
    public string roomPass = string.Empty;
    public bool roomNear;
    public string roomMessage = string.Empty;
    public JSONNode RoomDetailNode;

    /// <summary>Takes the room's state from a room entry of the lobby list.</summary>
    public void SetRoom(JSONNode room, string pass)
    {
        RoomDetailNode = room;
        lobbyId = room["lobbyId"].Value;
        roomMessage = room["message"].Value;
        roomNear = room["near"].AsBool;
        roomPass = pass ?? string.Empty;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }
}
