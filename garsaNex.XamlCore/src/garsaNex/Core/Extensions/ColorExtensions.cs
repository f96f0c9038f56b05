/*
 * Color helpers. Color is a struct, so WithOpacity changes a copy and the caller's color is
 * untouched.
 */
using System;
using System.Windows.Media;

namespace garsaNex.Core.Extensions
{
	public static class ColorExtensions
	{
		public static SolidColorBrush ToSolidColorBrush(this Color color)
		{
			return new SolidColorBrush(color);
		}

		public static Color WithOpacity(this Color color, Byte opacity)
		{
		    color.A = opacity;
			return color;
		}

		public static Color WithOpacity(this Color color, Double opacity)
		{
			// The opacity is clamped to 0..1, scaled by 255 and truncated, so 0.5 gives 127.
			color.A = (byte) (Math.Max(0,Math.Min(1,opacity))*255);
			return color;
		}
	}
}
