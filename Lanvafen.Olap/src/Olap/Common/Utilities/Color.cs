using System.Globalization;

namespace Lanvafen.Olap.Common.Utilities
{
    /// <summary>
    /// An ARGB colour read from a hex string ("#RRGGBB" or "#AARRGGBB") or from a cube's colour
    /// integer.
    /// </summary>
    public class Color
    {
        private Color(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public Color(string hex)
        {
            var digits = hex.TrimStart('#');
            var value = uint.Parse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            A = digits.Length > 6 ? (byte)(value >> 24) : (byte)255;
            R = (byte)(value >> 16);
            G = (byte)(value >> 8);
            B = (byte)value;
        }

        public byte A { get; private set; }

        public byte R { get; private set; }

        public byte G { get; private set; }

        public byte B { get; private set; }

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
