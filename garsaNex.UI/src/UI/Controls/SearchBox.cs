/*
 * Copies a template text box's SearchText, trimmed, into ActualSearchText, but only on the
 * triggers chosen in UpdateActualSearchTextTrigger: a SearchText change, the text box losing
 * focus, or Enter pressed in it. Each path tests its own flag and then assigns through the
 * ActualSearchText setter. That setter drops repeats and raises ActualSearchTextChanged, then
 * PropertyChanged. The key and focus handlers are attached only once OnApplyTemplate has found the
 * text box, so those two triggers do nothing before the template is applied.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using garsaNex.XamlCore;
using PropertyCore = garsaNex.XamlCore.PropertyCore;
using System.Runtime.CompilerServices;

namespace garsaNex.UI.Controls
{
    public class SearchBox : Control, INotifyPropertyChanged
    {
        public static readonly DependencyProperty WatermarkTextProperty = DependencyPropertyManager.Register("WatermarkText", typeof(String), typeof(SearchBox), new PropertyMetadata((String) null));

        public static readonly DependencyProperty IconProperty = DependencyPropertyManager.Register("Icon", typeof(ImageSource), typeof(SearchBox), new PropertyMetadata((ImageSource) null));

        /// <summary>
        /// Registered with a callback built from OnSearchTextChanged, so every SearchText edit is
        /// checked against the TextChanged flag; the default value is an empty string, not null.
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty = DependencyPropertyManager.Register("SearchText", typeof(String), typeof(SearchBox), new PropertyMetadata(String.Empty, PropertyCore.DP.Callback<SearchBox>(b=>b.OnSearchTextChanged)));

        /// <summary>
        /// Read as bit flags by each trigger check below, so several triggers can be active at
        /// once; the default is All.
        /// </summary>
        public static readonly DependencyProperty UpdateActualSearchTextTriggerProperty = DependencyPropertyManager.Register("UpdateActualSearchTextTrigger", typeof(UpdateActualSearchTextTrigger), typeof(SearchBox), new PropertyMetadata(UpdateActualSearchTextTrigger.All));

        /// <summary>
        /// Starts as null, so the first assignment, even of an empty string, counts as a change and
        /// raises both events.
        /// </summary>
        String _actualSearchText;
        TextBox _filterTextBox;

        public SearchBox()
        {
            DefaultStyleKey = typeof(SearchBox);
        }

        public String ActualSearchText
        {
            get { return _actualSearchText; }
            private set
            {
                // Trimming happens before the comparison, so " foo " and "foo" are equal: going
                // from "foo" to "foo " raises nothing.
                String newValue = value.Trim();
                if(_actualSearchText == newValue) return;
                _actualSearchText = newValue;
                // The specific event fires before the generic PropertyChanged notification, so its
                // handlers already see the new value in the field.
                OnActualSearchTextChanged();
                OnPropertyChanged();
            }
        }

        public ImageSource Icon
        {
            get { return (ImageSource) GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public String SearchText
        {
            get { return (String) GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }

        public UpdateActualSearchTextTrigger UpdateActualSearchTextTrigger
        {
            get { return (UpdateActualSearchTextTrigger) GetValue(UpdateActualSearchTextTriggerProperty); }
            set { SetValue(UpdateActualSearchTextTriggerProperty, value); }
        }

        public String WatermarkText
        {
            get { return (String) GetValue(WatermarkTextProperty); }
            set { SetValue(WatermarkTextProperty, value); }
        }

        public event EventHandler ActualSearchTextChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnActualSearchTextChanged()
        {
            EventHandler handler = ActualSearchTextChanged;
            if(handler != null) handler(this, EventArgs.Empty);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if(handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        void OnSearchTextChanged()
        {
            // When the TextChanged flag is set, every keystroke that changes SearchText updates
            // ActualSearchText at once; without it, updates wait for focus loss or Enter.
            if((UpdateActualSearchTextTrigger & UpdateActualSearchTextTrigger.TextChanged) != 0)
                ActualSearchText = SearchText;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must supply a TextBox named filterTextBox; the cast and both
            // subscriptions below depend on it.
            _filterTextBox = (TextBox) GetTemplateChild("filterTextBox");

            _filterTextBox.KeyDown += FilterTextBoxOnKeyDown;
            _filterTextBox.LostFocus += FilterTextBoxOnLostFocus;
        }

        void FilterTextBoxOnLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            if((UpdateActualSearchTextTrigger & UpdateActualSearchTextTrigger.FocusLost) != 0)
                ActualSearchText = SearchText;
        }

        void FilterTextBoxOnKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter is checked, and e.Handled is left untouched, so the key still reaches
            // other handlers.
            if(e.Key == Key.Enter &&
               (UpdateActualSearchTextTrigger & UpdateActualSearchTextTrigger.EnterPressed) != 0)
            {
                ActualSearchText = SearchText;
            }
        }
    }
}
