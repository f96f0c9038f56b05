using System.Windows;

namespace garsaNex.XamlCore.CommandCore
{
    /// <summary>
    /// Event handler to execute a routed command.
    /// </summary>
    public delegate void ExecutedRoutedEventHandler(object sender, ExecutedRoutedEventArgs e);
}
