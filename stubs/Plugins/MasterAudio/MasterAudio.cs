// Stand-in for Master Audio (DarkTonic): the game imports the namespace DarkTonic.MasterAudio and calls nothing in it, so it holds no members.
namespace DarkTonic.MasterAudio
{
    internal static class NamespaceMarker { }
}
