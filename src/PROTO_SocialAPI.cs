// Namespace named by a `using` in the game files; none of its types are called.
namespace PROTO_SocialAPI
{
}
