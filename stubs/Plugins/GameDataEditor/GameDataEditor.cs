// Stand-in for Game Data Editor (GDE): the game imports the namespace GameDataEditor and calls nothing in it, so it holds no members.
namespace GameDataEditor
{
    internal static class NamespaceMarker { }
}
