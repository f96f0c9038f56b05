/*
 * A templated control that splits its Text into three plain string properties, TextStart,
 * HighlightText and TextEnd, around the range given by HighlightStart and HighlightLength. A
 * change to Text, HighlightStart or HighlightLength fires a callback that calls BuildTextBlock,
 * which recomputes all three parts from the current values. Each part's private setter raises
 * PropertyChanged only when its value changes, so bindings to the parts update without extra
 * events. HighlightBackground and HighlightForeground are stored brushes with no callback and do
 * not affect the split.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using garsaNex.XamlCore.PropertyCore;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Controls
{
    public class HighlightTextBlock : Control, INotifyPropertyChanged
    {
        private string _highlightText;
        private string _textEnd;
        private string _textStart;

        public HighlightTextBlock()
        {
            // Setting the style key to this type makes the framework apply the default style
            // defined for HighlightTextBlock.
            DefaultStyleKey = typeof(HighlightTextBlock);
        }

        public Brush HighlightBackground
        {
            get { return (Brush)GetValue(HighlightBackgroundProperty); }
            set { SetValue(HighlightBackgroundProperty, value); }
        }

        public Brush HighlightForeground
        {
            get { return (Brush)GetValue(HighlightForegroundProperty); }
            set { SetValue(HighlightForegroundProperty, value); }
        }

        public int HighlightLength
        {
            get { return (int) GetValue(HighlightLengthProperty); }
            set { SetValue(HighlightLengthProperty, value); }
        }

        public int HighlightStart
        {
            get { return (int) GetValue(HighlightStartProperty); }
            set { SetValue(HighlightStartProperty, value); }
        }

        /// <summary>
        /// The three text parts are ordinary fields with change notification rather than dependency
        /// properties, and only BuildTextBlock writes them.
        /// </summary>
        public string HighlightText
        {
            get { return _highlightText; }
            private set
            {
                if (_highlightText == value)
                    return;
                _highlightText = value;
                OnPropertyChanged("HighlightText");
            }
        }

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string TextEnd
        {
            get { return _textEnd; }
            private set
            {
                if (_textEnd == value)
                    return;
                _textEnd = value;
                OnPropertyChanged("TextEnd");
            }
        }

        public string TextStart
        {
            get { return _textStart; }
            private set
            {
                if (_textStart == value)
                    return;
                _textStart = value;
                OnPropertyChanged("TextStart");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The Text callback, like the HighlightStart and HighlightLength callbacks, rebuilds all
        /// three parts.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof (string), typeof (HighlightTextBlock),
                new PropertyMetadata(null, DP.Callback<HighlightTextBlock>(t => t.OnTextChanged)));

        public static readonly DependencyProperty HighlightBackgroundProperty =
            DependencyProperty.Register("HighlightBackground", typeof (Brush), typeof (HighlightTextBlock),
                new PropertyMetadata(null));

        public static readonly DependencyProperty HighlightForegroundProperty =
            DependencyProperty.Register("HighlightForeground", typeof (Brush), typeof (HighlightTextBlock),
                new PropertyMetadata(null));

        /// <summary>
        /// The default of 0 for both HighlightStart and HighlightLength means a new control shows
        /// its whole text unhighlighted.
        /// </summary>
        public static readonly DependencyProperty HighlightStartProperty =
            DependencyProperty.Register("HighlightStart", typeof (int), typeof (HighlightTextBlock),
                new PropertyMetadata(0, DP.Callback<HighlightTextBlock>(t => t.OnHighlightStartChanged)));

        public static readonly DependencyProperty HighlightLengthProperty =
            DependencyProperty.Register("HighlightLength", typeof (int), typeof (HighlightTextBlock),
                new PropertyMetadata(0, DP.Callback<HighlightTextBlock>(t => t.OnHighlightLengthChanged)));

        /// <summary>
        /// Example: Text "Sample", HighlightStart 2, HighlightLength 3 gives start 2, length min(3,
        /// 4) = 3, so the parts are "Sa", "mpl" and "e".
        /// </summary>
        private void BuildTextBlock()
        {
            // Null and empty text both clear every part to an empty string, not to null.
            if (String.IsNullOrEmpty(Text))
            {
                TextStart = "";
                TextEnd = "";
                HighlightText = "";
                return;
            }

            // A zero length or a start at or past the end puts the whole text in TextStart with
            // nothing highlighted.
            if (HighlightLength == 0 || HighlightStart >= Text.Length)
            {
                TextStart = Text;
                HighlightText = "";
                TextEnd = "";
                return;
            }

            // Given the guard above, start equals HighlightStart here.
            int start = Math.Min(Text.Length - 1, HighlightStart);
            // The length is clamped to what remains: with "Sample", start 2 and HighlightLength
            // 10, length becomes 4, highlighting "mple" and leaving TextEnd empty.
            int length = Math.Min(HighlightLength, Text.Length - start);

            TextStart = Text.Substring(0, start);
            HighlightText = Text.Substring(start, length);
            TextEnd = Text.Substring(start + length, Text.Length - (start + length));
        }

        /// <summary>
        /// Each callback rebuilds from all current values, so the order in which Text and the
        /// highlight values are set does not change the result.
        /// </summary>
        private void OnHighlightLengthChanged()
        {
            BuildTextBlock();
        }

        private void OnHighlightStartChanged()
        {
            BuildTextBlock();
        }

        private void OnTextChanged()
        {
            BuildTextBlock();
        }
    }
}
