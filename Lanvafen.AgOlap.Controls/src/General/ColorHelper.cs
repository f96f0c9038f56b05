using System.Windows.Media;

namespace Lanvafen.AgOlap.Controls.General
{
    public static class ColorHelper
    {
        /// <summary>
        /// The colour of an OLAP BACK_COLOR or FORE_COLOR value, whose lowest byte is red, then
        /// green, then blue: 0x0000FF is red.
        /// </summary>
        public static Color FromRgb(int rgb)
        {
            return Color.FromRgb((byte)rgb, (byte)(rgb >> 8), (byte)(rgb >> 16));
        }
    }
}
