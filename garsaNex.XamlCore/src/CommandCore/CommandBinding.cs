namespace garsaNex.XamlCore.CommandCore
{
    /// <summary>
    /// Ties a routed command to its handlers on the element whose CommandBindings hold it; that
    /// element is the handlers' sender.
    /// </summary>
    public class CommandBinding
    {
        public CommandBinding(RoutedCommand command, ExecutedRoutedEventHandler executed)
        {
            Command = command;
            Executed += executed;
        }

        public RoutedCommand Command { get; private set; }

        public event ExecutedRoutedEventHandler Executed;

        public event CanExecuteRoutedEventHandler CanExecute;

        /// <summary>
        /// Without a CanExecute handler the command can execute when there is an Executed handler.
        /// </summary>
        internal bool CanExecuteCommand(object sender, object parameter)
        {
            var handler = CanExecute;
            if (handler == null)
                return Executed != null;
            var args = new CanExecuteRoutedEventArgs(Command, parameter);
            handler(sender, args);
            return args.CanExecute;
        }

        internal void ExecuteCommand(object sender, object parameter)
        {
            var handler = Executed;
            if (handler != null)
                handler(sender, new ExecutedRoutedEventArgs(Command, parameter));
        }
    }
}
