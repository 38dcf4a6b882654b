// The game's Prinelix.Generation namespace, imported by SaveablePrefab.cs; none of its types is used by the game's files
// here (the Bolt state ISaveablePrefabState and PropertyCallbackSimple come from Photon.Bolt).
namespace Prinelix.Generation
{
}
