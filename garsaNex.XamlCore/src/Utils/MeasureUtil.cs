using System.Windows;

namespace garsaNex.XamlCore.Utils
{
    public static class MeasureUtil
    {
        /// <summary>
        /// Left plus right.
        /// </summary>
        public static double Width(this Thickness thickness)
        {
            return thickness.Left + thickness.Right;
        }

        /// <summary>
        /// Top plus bottom.
        /// </summary>
        public static double Height(this Thickness thickness)
        {
            return thickness.Top + thickness.Bottom;
        }
    }
}
