/*
 * Formats an int colour as a "#RRGGBB" string, reading red from the lowest byte, green from the
 * next byte and blue from the third, and ignoring the top byte.
 */
namespace Lanvafen.Analytics.WebViewer.Olap.Utility
{
    public static class ColorHelper
    {
        /// <summary>
        /// For 0x123456, R is 0x56, G is 0x34 and B is 0x12, so the result is "#563412".
        /// </summary>
        public static string FromStrHex(int rgb)
        {
            return "#" + GetR(rgb).ToString("X2") + GetG(rgb).ToString("X2") + GetB(rgb).ToString("X2");
        }

        private static byte GetR(int rgb)
        {
            return (byte)(rgb);
        }

        private static byte GetG(int rgb)
        {
            return (byte)(((uint)(rgb)) >> 8);
        }

        private static byte GetB(int rgb)
        {
            return (byte)(((uint)(rgb)) >> 16);
        }
    }
}
