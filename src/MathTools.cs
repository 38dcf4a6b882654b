// Small geometry tests on rectangles.
using UnityEngine;

public static class MathTools
{
    /// <summary>
    /// True when the inner rectangle lies wholly inside the outer one (edges may touch).
    /// </summary>
    public static bool RectContains(Rect outer, Rect inner)
    {
        return inner.xMin >= outer.xMin && inner.xMax <= outer.xMax
            && inner.yMin >= outer.yMin && inner.yMax <= outer.yMax;
    }
}
