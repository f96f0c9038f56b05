/*
 * Coerces a value to a target type using a TypeConverter. The value is returned unchanged whenever
 * no conversion is needed or possible, and the extension methods expose this to the converters.
 */
using System;
using System.Windows;
using garsaNex.Core.Converters;
using garsaNex.Core.Monads;

namespace garsaNex.XamlCore.Converters
{
	public static class XamlConverterUtil
	{
		public static object ConvertValue(object value, Type targetType)
		{
			// A null or object target accepts anything, so no conversion is tried.
			if (targetType == null || targetType == typeof(System.Object))
				return value;

			var valueType = value.Return((w) => w.GetType());
			// Null values and values already of the target type pass through, for example an int
			// asked for as int.
			if (valueType == null || valueType == targetType)
				return value;

			// Uses TypeConversionUtil's converter for the type, or a XamlStringConverter when it
			// returns none.
			var converter = TypeConversionUtil.GetTypeConverter(targetType) ??
							new XamlStringConverter(targetType);
			// Unconvertible inputs come back as they are, not as an error, so callers may get a
			// value of a different type.
			if (!converter.CanConvertFrom(valueType))
				return value;
			return converter.ConvertFrom(value);
		}

		public static TValue ConvertValue<TValue>(object value)
		{
			// The cast throws when ConvertValue returns a value that is not a TValue, such as an
			// unconvertible input.
			return (TValue)ConvertValue(value, typeof(TValue));
		}

		internal static TValue XamlConvert<TValue>(this object value)
		{
			return ConvertValue<TValue>(value);
		}
		internal static object XamlConvert(this object value, Type targetType)
		{
			return ConvertValue(value, targetType);
		}

	}
}
