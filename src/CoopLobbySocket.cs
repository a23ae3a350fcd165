using UnityEngine;

/// <summary>
/// The co-op lobby connection: the room the player waits in before a co-op battle. The live
/// object registers itself as Instance while it exists.
/// </summary>
public class CoopLobbySocket : MonoBehaviour
{
    public static CoopLobbySocket Instance { get; private set; }

    public bool isInRoom;

    /// <summary>
    /// False when there is no lobby connection.
    /// </summary>
    public static bool IsInRoom
    {
        get { return Instance != null && Instance.isInRoom; }
    }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
