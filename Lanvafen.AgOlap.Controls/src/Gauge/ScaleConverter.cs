/*
 * Multiplies a bound double by a scale taken from the converter parameter, one way only. A string
 * parameter is parsed with invariant culture, a double or int is used as is, and anything else
 * leaves the scale at 1; example: value 200 with "0.5" gives 100.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lanvafen.AgOlap.Controls.Gauge
{
    public class ScaleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double scale = 1;

            var s = parameter as string;
            if (s != null)
            {
                scale = double.Parse(s, CultureInfo.InvariantCulture);
            }
            else if (parameter is double)
            {
                scale = (double)parameter;
            }
            else if (parameter is int)
            {
                scale = (int)parameter;
            }

            // The value must be a boxed double, or the cast throws.
            return (double)value * scale;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
