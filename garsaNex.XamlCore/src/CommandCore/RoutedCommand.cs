using System;
using System.Windows;
using System.Windows.Input;

namespace garsaNex.XamlCore.CommandCore
{
    /// <summary>
    /// A command carried out by the nearest CommandBinding for it, looked for on the target and then
    /// on its visual ancestors. As an ICommand (a button's Command) its target is the element with
    /// keyboard focus.
    /// </summary>
    public class RoutedCommand : ICommand
    {
        /// <summary>
        /// WPF's requery after input changes, as for WPF's own routed commands.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { System.Windows.Input.CommandManager.RequerySuggested += value; }
            remove { System.Windows.Input.CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// False when no binding for the command is on the route.
        /// </summary>
        public bool CanExecute(object parameter, UIElement target)
        {
            UIElement owner;
            var binding = CommandManager.FindCommandBinding(this, target, out owner);
            return binding != null && binding.CanExecuteCommand(owner, parameter);
        }

        public void Execute(object parameter, UIElement target)
        {
            UIElement owner;
            var binding = CommandManager.FindCommandBinding(this, target, out owner);
            if (binding != null)
                binding.ExecuteCommand(owner, parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter, Keyboard.FocusedElement as UIElement);
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter, Keyboard.FocusedElement as UIElement);
        }
    }
}
