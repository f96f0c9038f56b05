/*
 * Wraps another converter and coerces its results in both directions to the requested targetType
 * through XamlConvert.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace garsaNex.XamlCore.Converters
{
	public class XamlDelegateConverter : IValueConverter
	{
		readonly IValueConverter _converter;

		public XamlDelegateConverter(IValueConverter converter)
		{
			_converter = converter;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// If the wrapped converter returns a string like "Visible" for a Visibility target,
			// the string is converted; otherwise its result is passed through.
			return _converter.Convert(value, targetType, parameter, culture).XamlConvert(targetType);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return _converter.ConvertBack(value, targetType, parameter, culture).XamlConvert(targetType);
		}
	}
}
