/*
 * Measures the size of a string as rendered, by laying it out in one shared TextBlock.
 */
using System.Windows.Controls;
using System.Windows;
using garsaNex.XamlCore;
using System.Windows.Media;
using garsaNex.XamlCore.Extensions;

namespace Lanvafen.AgOlap.Utils
{
    public static class StringExtensionsRl
    {
        /// <summary>
        /// The same TextBlock is reused for every call, so calls are not independent: a null
        /// fontFamily keeps whatever family an earlier call set.
        /// </summary>
        private static readonly TextBlock _textBlock = new TextBlock();

        /// <summary>
        /// Измерение строки с учетом шрифта и размера.
        /// </summary>
        public static Size MeasureString(this string text, double fontSize, FontFamily fontFamily)
        {
            _textBlock.Text = text;
            _textBlock.FontSize = fontSize;
            if (fontFamily != null)
                _textBlock.FontFamily = fontFamily;
            // Measured against infinite space so the available size does not limit the result; the
            // actual size is then read back.
            _textBlock.Measure(XamlConstants.InfiniteSize);
            return _textBlock.GetActualSize();
        }
    }
}
