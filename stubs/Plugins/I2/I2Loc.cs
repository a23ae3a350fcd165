// Stand-in for I2 Localization: the game imports the namespace I2.Loc and calls nothing in it, so it holds no members.
namespace I2.Loc
{
    internal static class NamespaceMarker { }
}
