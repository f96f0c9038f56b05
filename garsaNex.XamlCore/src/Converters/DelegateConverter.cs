/*
 * Adapts delegates to IValueConverter. Three constructors accept delegates with four, two or one
 * argument, and each stores them as full-signature delegates. Convert and ConvertBack then call
 * the matching stored delegate, or throw when it is absent.
 */
using System;
using System.Windows.Data;
using System.Globalization;

// Symetric converter that can be used for single implementation for two-way converter
// Uses delegates internally for implementation flexibility
namespace garsaNex.XamlCore.Converters
{
	public sealed class DelegateConverter : IValueConverter
	{
		readonly Func<object, Type, object, CultureInfo, object> _directConverter;
		readonly Func<object, Type, object, CultureInfo, object> _reverseConverter;

		/// <summary>
		/// Stores the delegates as given, and either may be null; a null reverse delegate makes the
		/// converter one-way.
		/// </summary>
		public DelegateConverter(Func<object, Type, object, CultureInfo, object> directConverter, Func<object, Type, object, CultureInfo, object> reverseConverter = null)
		{
			_directConverter = directConverter;
			_reverseConverter = reverseConverter;
		}

		public DelegateConverter(Func<object, Type, object> directConverter, Func<object, Type, object> reverseConverter = null)
		{
			// Wraps the delegate so that parameter and culture are dropped. A null input leaves
			// the field null instead of wrapping null.
			if (directConverter != null)
				_directConverter = (value, type, parameter, culture) => directConverter(value, type);
			if (reverseConverter != null)
				_reverseConverter = (value, type, parameter, culture) => reverseConverter(value, type);
		}

		public DelegateConverter(Func<object, object> directConverter, Func<object, object> reverseConverter = null)
		{
			// Same wrapping as above, but only the value reaches the delegate; targetType is also
			// ignored.
			if (directConverter != null)
				_directConverter = (value, type, parameter, culture) => directConverter(value);
			if (reverseConverter != null)
				_reverseConverter = (value, type, parameter, culture) => reverseConverter(value);
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A converter built without a direct delegate throws NotSupportedException on every
			// Convert call.
			if (_directConverter == null)
				throw new NotSupportedException();
			return _directConverter(value, targetType, parameter, culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A converter built without a reverse delegate throws NotSupportedException on every
			// ConvertBack call.
			if (_reverseConverter == null)
				throw new NotSupportedException();
			return _reverseConverter(value, targetType, parameter, culture);
		}
	}
}
