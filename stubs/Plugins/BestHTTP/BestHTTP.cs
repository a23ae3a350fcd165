// Stand-in for Best HTTP: the game imports the namespace BestHTTP and calls nothing in it, so it holds no members.
namespace BestHTTP
{
    internal static class NamespaceMarker { }
}
