/*
 * Base for context-menu commands. By default a command can always execute, does nothing when
 * executed and returns null for sub-items; subclasses override Caption and whichever members they
 * need.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu
{
    #region #region
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;

    using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Headers.Commands;

    #endregion

    internal abstract class MenuItemBaseCommand : IMenuItemCommand
    {
        public abstract string Caption { get; }
        public virtual string Icon { get; set; }

        protected virtual void OnCanExecuteChanged()
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave it null.
            var handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #region Implementation of ICommand

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
		
        public virtual void Execute(object parameter)
        {
        }

        public virtual IEnumerable<IMenuItemCommand> SubItems { get { return null; } }

        #endregion
    }
}
