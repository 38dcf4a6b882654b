/*
 * Cell-grid spawner specialised for FishBase objects, adding no members of its own.
 */
namespace Prinelix
{
    public class FishSpawner : CellObjectSpawner<FishBase>
    {
    }
}
