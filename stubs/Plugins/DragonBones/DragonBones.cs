// Stand-in for DragonBones' Unity runtime: the game imports the namespace DragonBones and calls nothing in it, so it holds no members.
namespace DragonBones
{
    internal static class NamespaceMarker { }
}
