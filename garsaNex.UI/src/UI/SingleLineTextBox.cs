using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace garsaNex.UI
{
    /// <summary>
    /// A text box that keeps its text on one line: line breaks, typed, pasted or set, become spaces.
    /// </summary>
    public class SingleLineTextBox : TextBox
    {
        public SingleLineTextBox()
        {
            AcceptsReturn = false;
            TextWrapping = TextWrapping.NoWrap;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            var text = Text;
            if (text.IndexOfAny(new[] { '\r', '\n' }) >= 0)
            {
                var caret = CaretIndex;
                Text = Regex.Replace(text, "\r\n|\r|\n", " ");
                CaretIndex = System.Math.Min(caret, Text.Length);
                return;
            }
            base.OnTextChanged(e);
        }
    }
}
