/*
 * Hands every argument, targetType included, to DirectConverter unchanged and returns its result
 * as is, so a binding gets the other direction of an existing converter; DirectConverter has to be
 * set before the first conversion.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace garsaNex.XamlCore.Converters
{
    /// <summary>
    /// Runs DirectConverter backwards: Convert is its ConvertBack and ConvertBack its Convert.
    /// </summary>
    public class ReverseConverter : IValueConverter
    {
        public IValueConverter DirectConverter { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DirectConverter.ConvertBack(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DirectConverter.Convert(value, targetType, parameter, culture);
        }
    }
}
