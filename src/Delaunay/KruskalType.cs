/*
 * Chooses between Min and Max; Min is zero and so the default.
 */
namespace Delaunay
{
    public enum KruskalType
    {
        Min,
        Max,
    }
}
