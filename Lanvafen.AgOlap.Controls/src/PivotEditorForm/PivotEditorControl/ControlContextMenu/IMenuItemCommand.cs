/*
 * Context-menu commands: each has a caption, a settable icon and child commands, and the checkbox
 * variant adds a three-state check.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu
{
    interface IMenuItemCommand : ICommand
    {
        IEnumerable<IMenuItemCommand> SubItems { get; }
        string Caption { get; }
        string Icon { get; set; }
    }

    interface IMenuCheckBoxItemCommand : IMenuItemCommand
    {
        bool ? IsChecked { get; }
    }
}
