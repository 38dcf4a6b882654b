// The NSpecify namespace, imported by SaveableReference.cs, SaveablePrefab.cs and SceneCallbacks.cs; none of its types is
// used by the game's files, so only the namespace is declared.
namespace NSpecify
{
}
