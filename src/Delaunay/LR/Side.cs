/*
 * Two-valued Left or Right choice; Left is zero and so the default.
 */
namespace Delaunay.LR
{
    public enum Side
    {
        Left,
        Right
    }
}
