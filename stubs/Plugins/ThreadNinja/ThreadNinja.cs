// Stand-in for Thread Ninja (CielaSpike): the game imports the namespace CielaSpike and calls nothing in it, so it holds no members.
namespace CielaSpike
{
    internal static class NamespaceMarker { }
}
