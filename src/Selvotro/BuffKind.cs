namespace Selvotro
{
    /// <summary>
    /// Field of a BuffData record; nothing in the game reads its values yet.
    /// </summary>
    public enum BuffKind
    {
        None,
    }
}
