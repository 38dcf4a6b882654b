/*
 * Exposes the Splitting component of an object that can be split.
 */
namespace Prinelix
{
    public interface ISplittable
    {
        Splitting Splitting { get; }
    }
}
