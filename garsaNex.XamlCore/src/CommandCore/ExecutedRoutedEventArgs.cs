/*
 * Carries the command and parameter to an Executed handler; CommandBinding.ExecuteCommand creates
 * it, and both values stay fixed afterwards.
 */
using System;

namespace garsaNex.XamlCore.CommandCore
{
    public class ExecutedRoutedEventArgs : EventArgs
    {
        internal ExecutedRoutedEventArgs(RoutedCommand command, object parameter)
        {
            Command = command;
            Parameter = parameter;
        }

        public RoutedCommand Command { get; private set; }

        public object Parameter { get; private set; }
    }
}
