// Stand-in for TextMesh Pro: the game imports the namespace TMPro and calls nothing in it, so it holds no members.
namespace TMPro
{
    internal static class NamespaceMarker { }
}
