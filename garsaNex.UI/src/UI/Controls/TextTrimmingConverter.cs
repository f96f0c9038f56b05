using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace garsaNex.UI.Controls
{
    /// <summary>
    /// Gives the inner TextBlock's trimming for a TextTrimmingEx: WordEllipsis is left to the
    /// TextBlock; CharacterEllipsis is TextBlockEx's own, so the TextBlock does not trim then.
    /// </summary>
    public class TextTrimmingConverter : IValueConverter
    {
        public static readonly TextTrimmingConverter Instance = new TextTrimmingConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (TextTrimmingEx)value == TextTrimmingEx.WordEllipsis ? TextTrimming.WordEllipsis : TextTrimming.None;
        }

        /// <summary>
        /// TextBlockEx binds one way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
