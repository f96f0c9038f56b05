using System.Windows;
using garsaNex.Core;

namespace garsaNex.XamlCore.Extensions
{
    public static class SizeExtension
    {
        /// <summary>
        /// The box of the size at the origin.
        /// </summary>
        public static Rect Rect(this Size size)
        {
            return new Rect(size);
        }

        /// <summary>
        /// True when both extents are equal up to rounding noise (DoubleUtil.AreClose).
        /// </summary>
        public static bool IsCloseTo(this Size size, Size other)
        {
            return DoubleUtil.AreClose(size.Width, other.Width) && DoubleUtil.AreClose(size.Height, other.Height);
        }
    }
}
