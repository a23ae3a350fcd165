// Stand-in for More Effective Coroutines (MovementEffects): the game imports the namespace MovementEffects and calls nothing in it, so it holds no members.
namespace MovementEffects
{
    internal static class NamespaceMarker { }
}
