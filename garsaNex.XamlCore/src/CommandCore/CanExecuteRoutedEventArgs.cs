using System;

namespace garsaNex.XamlCore.CommandCore
{
    /// <summary>
    /// The handler sets CanExecute; it is false until then.
    /// </summary>
    public class CanExecuteRoutedEventArgs : EventArgs
    {
        internal CanExecuteRoutedEventArgs(RoutedCommand command, object parameter)
        {
            Command = command;
            Parameter = parameter;
        }

        public RoutedCommand Command { get; private set; }

        public object Parameter { get; private set; }

        public bool CanExecute { get; set; }
    }
}
