// Stand-in for DOTween: the game imports the namespace DG.Tweening and calls nothing in it, so it holds no members.
namespace DG.Tweening
{
    internal static class NamespaceMarker { }
}
