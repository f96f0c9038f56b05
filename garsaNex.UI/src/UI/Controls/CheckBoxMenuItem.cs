/*
 * A menu item whose submenu is enabled only while its nullable IsChecked is true. The property's
 * change callback casts the owner and recomputes IsSubmenuEnabled, so a false or null
 * (indeterminate) value disables the submenu.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

using System.Windows;
using garsaNex.XamlCore;

namespace garsaNex.UI.Controls
{
public class CheckBoxMenuItem : MenuItem
{
    public CheckBoxMenuItem()
    {
        DefaultStyleKey = typeof(CheckBoxMenuItem);
        // This matches the registered default of false, because the change callback does not run
        // for a default value.
        IsSubmenuEnabled = false;
    }

    public bool? IsChecked
    {
        get { return (bool?)GetValue(IsCheckedProperty); }
        set { SetValue(IsCheckedProperty, value); }
    }
    
    private void OnIsCheckedChanged()
    {
        IsSubmenuEnabled = IsChecked == true;
    }

    private static void OnIsCheckedPropertyChanged (DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        var control = (CheckBoxMenuItem)d;
        control.OnIsCheckedChanged();
    }

    public static readonly DependencyProperty IsCheckedProperty =
        DependencyPropertyManager.Register(
            "IsChecked",
            typeof(bool?),
            typeof(CheckBoxMenuItem),
            new PropertyMetadata(false, OnIsCheckedPropertyChanged));
}
}
