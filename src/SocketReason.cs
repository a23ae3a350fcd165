/// <summary>Why a (co-op) battle ended, passed to CoreGameSystem.GameOver.</summary>
public enum SocketReason
{
    None,
    LoseDeath,
    LoseDisconnect,
    NotSync,
    GuildNotSync
}
