// Stand-in for the TMPEffect text-effects package: the game imports the namespace TMPEffect and calls nothing in it, so it holds no members.
namespace TMPEffect
{
    internal static class NamespaceMarker { }
}
