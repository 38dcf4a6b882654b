// Stand-in for Rewired: Rewired.Utils.MathTools, as far as the game calls it.
using UnityEngine;

namespace Rewired.Utils
{
    public static class MathTools
    {
        /// <summary>True if rect b lies wholly inside rect a.</summary>
        public static bool RectContains(Rect a, Rect b)
        {
            return a.xMin <= b.xMin && a.xMax >= b.xMax && a.yMin <= b.yMin && a.yMax >= b.yMax;
        }
    }
}
