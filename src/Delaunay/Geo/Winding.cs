/*
 * Lists three winding values; None is zero and so the default value.
 */
namespace Delaunay.Geo
{
    public enum Winding
    {
        None,
        Clockwise,
        CounterClockwise
    }
}
