/*
 * Small numeric and text helpers shared across the framework. Delerp is an unclamped inverse lerp
 * that places a value between min and max on a 0..1 scale, WrapCount wraps an index into
 * 0..count-1 from either side, and ShowDecimals prints a value with a fixed number of decimals
 * using the invariant culture.
 */
using System.Globalization;

namespace Galnefen
{
    public static class VoHelp
    {
        /// <summary>
        /// Values outside min..max give results below 0 or above 1; callers clamp when needed.
        /// </summary>
        public static float Delerp(float min, float max, float value)
        {
            return (value - min) / (max - min);
        }

        /// <summary>
        /// For example, -1 wraps to count - 1 and count wraps to 0.
        /// </summary>
        public static int WrapCount(int index, int count)
        {
            return ((index % count) + count) % count;
        }

        /// <summary>
        /// Always uses '.' as the separator and pads or rounds to exactly decimalPlaces digits.
        /// </summary>
        public static string ShowDecimals(float value, int decimalPlaces)
        {
            return value.ToString("F" + decimalPlaces, CultureInfo.InvariantCulture);
        }
    }
}
