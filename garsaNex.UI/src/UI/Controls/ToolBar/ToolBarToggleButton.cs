using System.Windows;
using garsaNex.XamlCore;

namespace garsaNex.UI.Controls.ToolBar
{
    /// <summary>
    /// A toolbar button that a click checks or unchecks before it raises Click.
    /// </summary>
    public class ToolBarToggleButton : ToolBarButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyPropertyManager.Register("IsChecked", typeof(bool), typeof(ToolBarToggleButton), new PropertyMetadata(false));

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        protected override void OnClick()
        {
            IsChecked = !IsChecked;
            base.OnClick();
        }
    }
}
