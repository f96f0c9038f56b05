using System;

namespace garsaNex.XamlCore.Utils
{
    public static class XamlDoubleUtil
    {
        /// <summary>
        /// Rounds to whole pixels, as layout rounding does.
        /// </summary>
        public static double LayoutRound(double value)
        {
            return Math.Round(value);
        }
    }
}
