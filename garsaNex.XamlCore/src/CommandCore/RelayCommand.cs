/*
 * Adapts delegates to WPF's ICommand. The parameterless constructors wrap their delegates in
 * lambdas that ignore the parameter, so every overload ends in the two-delegate one.
 * CanExecuteChanged is raised only when a caller invokes OnCanExecuteChanged or
 * UpdateCanExecuteState.
 */
using System;
using System.Windows.Input;

namespace garsaNex.XamlCore.CommandCore
{
    /// <summary>
    /// A command made of delegates. Without a canExecute delegate it can always execute.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// A null canExecute stays null rather than being wrapped, so CanExecute keeps returning
        /// true. The cast gives the conditional expression a type.
        /// </summary>
        public RelayCommand(Action execute, Func<bool> canExecute)
            : this(p => execute(), canExecute == null ? (Func<object, bool>)null : p => canExecute())
        {
        }

        /// <summary>
        /// The null goes through the Action overload above, which keeps it null.
        /// </summary>
        public RelayCommand(Action execute)
            : this(execute, null)
        {
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }

        /// <summary>
        /// Tells the command's users to ask CanExecute again.
        /// </summary>
        public void OnCanExecuteChanged()
        {
            // Copying to a local means a handler removed after the null check cannot turn the call
            // into a null call.
            var handler = CanExecuteChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// The same as OnCanExecuteChanged.
        /// </summary>
        public void UpdateCanExecuteState()
        {
            OnCanExecuteChanged();
        }
    }
}
