using UnityEngine;

/// <summary>
/// The death-match leaderboard tab.
/// </summary>
public class DeathMatchRankingPage : MonoBehaviour
{
}
