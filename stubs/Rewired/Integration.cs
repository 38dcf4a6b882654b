// Stand-in for Rewired: the namespace of its Bolt networking integration, which the game imports but whose types it does not use.
namespace Rewired.Integration.BoltNetworking
{
}
