// Named only by a using line (rcFrontEndFriendsScreen); nothing is used from it.
namespace Social
{
}
