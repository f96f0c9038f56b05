using System;
using System.Globalization;
using System.Windows.Data;

namespace garsaNex.XamlCore.Converters
{
    /// <summary>
    /// Passes values through, but turns null into the default of a value-type target (0 for double,
    /// false for bool), so null never reaches a value-type property.
    /// </summary>
    public class TargetNullValueConverter : IValueConverter
    {
        public static readonly TargetNullValueConverter Instance = new TargetNullValueConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A Nullable<T> target gets null back from CreateInstance.
            return value == null && targetType != null && targetType.IsValueType
                ? Activator.CreateInstance(targetType)
                : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
