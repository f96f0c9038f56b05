/*
 * A TypeConverter that parses strings into T? through Convert.ChangeType. Null or empty text
 * produces a null T? rather than an error.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace garsaNex.XamlCore.Converters
{
	public class NullableTypeConverter<T> : TypeConverter where T : struct
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
		{
			return sourceType == typeof(string);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Starts from null, so null, empty and non-string inputs all return an empty T?.
			var result = default(T?);
			var stringValue = value as string;
			if (!string.IsNullOrEmpty(stringValue))
			{
				// Converts using the given culture, so for example "1,5" parses as a double only
				// under a culture whose decimal separator is a comma.
				var target = (T)Convert.ChangeType(value, typeof(T), culture);
				result = new T?(target);
			}
			return result;
		}
	}
}
