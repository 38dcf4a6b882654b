// Stand-in for Steamworks.NET (namespace Steamworks): Steam is not running here, so no user is signed in.
namespace Steamworks
{
    public static class SteamUser
    {
        /// <summary>Whether a Steam user is signed in: never, here.</summary>
        public static bool BLoggedOn() => false;
    }
}
