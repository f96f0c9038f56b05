namespace Lanvafen.Olap.Common.Utilities.ColorBrush
{
    /// <summary>
    /// An ARGB colour of a calculated member or a cell.
    /// </summary>
    [System.Serializable]
    public class Color
    {
        public Color()
        {
        }

        public Color(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        /// <summary>
        /// An opaque colour from the integer that a cube's BACK_COLOR and FORE_COLOR cell properties
        /// hold: red in the low byte, then green, then blue.
        /// </summary>
        public static Color FromInt(int value)
        {
            return new Color(255, (byte)(value & 0xFF), (byte)((value >> 8) & 0xFF), (byte)((value >> 16) & 0xFF));
        }
    }
}
