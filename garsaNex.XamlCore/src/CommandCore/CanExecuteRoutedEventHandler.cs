using System.Windows;

namespace garsaNex.XamlCore.CommandCore
{
    /// <summary>
    /// Event handler to demand the CanExecute of a routed command
    /// </summary>
    public delegate void CanExecuteRoutedEventHandler(object sender, CanExecuteRoutedEventArgs e);
}
