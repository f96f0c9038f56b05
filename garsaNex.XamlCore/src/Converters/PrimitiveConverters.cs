/*
 * Declares one-way conversions between Color, SolidColorBrush and string, each built by passing a
 * lambda to DelegatePrimitiveConverter. The two string converters also expose static helpers that
 * build a converter for each call.
 */
using System.Windows.Media;
using garsaNex.Core.Converters;
using garsaNex.Core.Extensions;

namespace garsaNex.XamlCore.Converters
{
	[FactoryConverter]
	public class ColorSolidColorBrushConverter : DelegatePrimitiveConverter<Color, SolidColorBrush>
	{
		public ColorSolidColorBrushConverter() : base(color => color.ToSolidColorBrush())
		{
		}
	}

	[FactoryConverter]
	public class SolidColorBrushColorConverter : DelegatePrimitiveConverter<SolidColorBrush, Color>
	{
		public SolidColorBrushColorConverter() : base(brush => brush.Color)
		{
		}
	}

	[FactoryConverter]
	public class SolidColorBrushStringConverter : DelegatePrimitiveConverter<SolidColorBrush, string>
	{
		public SolidColorBrushStringConverter() : base(brush => brush.Color.ToString())
		{
		}

		/// <summary>
		/// Creates a new converter on each call and returns the brush's Color formatted by
		/// Color.ToString, as in #FFFF0000.
		/// </summary>
		public static string ConvertBrush(SolidColorBrush brush)
		{
			return new SolidColorBrushStringConverter().Convert<string>(brush);
		}
	}

	[FactoryConverter]
	public class StringSolidColorBrushConverter : DelegatePrimitiveConverter<string, SolidColorBrush>
	{
		/// <summary>
		/// Reads the forms ColorConverter takes, e.g. #FFFF0000 or a named colour.
		/// </summary>
		public StringSolidColorBrushConverter() : base(text => ((Color)ColorConverter.ConvertFromString(text)).ToSolidColorBrush())
		{
		}

		/// <summary>
		/// Parsing goes through ColorConverter.ConvertFromString, so text it cannot read makes the
		/// conversion fail instead of returning a default brush.
		/// </summary>
		public static SolidColorBrush ConvertString(string text)
		{
			return new StringSolidColorBrushConverter().Convert<SolidColorBrush>(text);
		}
	}
}
