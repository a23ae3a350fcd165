// Stand-in for UIEffect (Coffee.UIEffects): the game imports the namespace Coffee.UIEffects and calls nothing in it, so it holds no members.
namespace Coffee.UIEffects
{
    internal static class NamespaceMarker { }
}
