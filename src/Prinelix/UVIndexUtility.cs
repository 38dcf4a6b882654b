/*
 * Turns an integer UV value into a UVIndex band, and a band into a label key string or a burn
 * time.
 */
using UnityEngine;

namespace Prinelix
{
    public static class UVIndexUtility
    {
        /// <summary>
        /// Zero and negative values fall through to Low. For example, 9 passes &gt; 7 but not &gt;
        /// 10, giving VeryHigh.
        /// </summary>
        public static UVIndex GetUVIndex(int value)
        {
            // Mapping: 11+ Extreme, 8 to 10 VeryHigh, 6 to 7 High, 3 to 5 Moderate, 2 or below Low.
            if (value > 10)
            {
                return UVIndex.Extreme;
            }
            else if (value > 7)
            {
                return UVIndex.VeryHigh;
            }
            else if (value > 5)
            {
                return UVIndex.High;
            }
            else if (value > 2)
            {
                return UVIndex.Moderate;
            }
            else
            {
                return UVIndex.Low;
            }
        }

        public static string GetFormattedUVIndex(UVIndex index)
        {
            switch (index)
            {
                case UVIndex.Low: return "PLAYER_WATCH_UV_INDEX_LABEL_LOW";
                // Moderate maps to the MEDIUM label key.
                case UVIndex.Moderate: return "PLAYER_WATCH_UV_INDEX_LABEL_MEDIUM";
                case UVIndex.High: return "PLAYER_WATCH_UV_INDEX_LABEL_HIGH";
                case UVIndex.VeryHigh: return "PLAYER_WATCH_UV_INDEX_LABEL_VERY_HIGH";
                case UVIndex.Extreme: return "PLAYER_WATCH_UV_INDEX_LABEL_EXTREME";
            }

            // Reached only for a value outside the five named bands.
            return string.Empty;
        }

        /// <summary>
        /// Returns how much time it takes to get sunburned based on UV Index
        /// </summary>
        public static float GetBurnTime(UVIndex uv)
        {
            // Burn time falls as the band rises; for example, a value of 9 gives VeryHigh and then
            // 2.
            switch (uv)
            {
                case UVIndex.Low:
                    return 24f;
                case UVIndex.Moderate:
                    return 5f;
                case UVIndex.High:
                    return 4f;
                case UVIndex.VeryHigh:
                    return 2f;
                case UVIndex.Extreme:
                    return 1f;
            }

            // Any unlisted band gets the same 24 as Low.
            return 24f;
        }
    }
}
