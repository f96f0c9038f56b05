using System.Windows;

namespace garsaNex.UI.Controls
{
    /// <summary>
    /// A menu item that a click checks or unchecks. Its IsChecked is CheckBoxMenuItem's, so a binding to
    /// IsCheckedProperty serves both.
    /// </summary>
    public class ToggleMenuItem : MenuItem
    {
        public static readonly DependencyProperty IsCheckedProperty = CheckBoxMenuItem.IsCheckedProperty.AddOwner(typeof(ToggleMenuItem), new PropertyMetadata(false));

        public ToggleMenuItem()
        {
            Click += (sender, e) => IsChecked = IsChecked != true;
        }

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
    }
}
