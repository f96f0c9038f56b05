/*
 * Shows a two-item context menu when the pivot grid reports a right click on the row header panel,
 * using the handler subscribed once in the constructor. Both items run SelectPositionsCommand in
 * GenerateStructure mode. They differ only in the boolean flag passed to that command, and each
 * receives the event args as its parameter.
 */
using System;
using System.Linq;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Args;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.BLL;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Headers.Commands;
using MenuItem = garsaNex.UI.Controls.MenuItem;
using garsaNex.UI.Controls;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Headers
{
    using ContextMenu = garsaNex.UI.Controls.ContextMenu;

    /// <summary>
    /// Вспомогательный класс, предназначенный для обработки вызова контекстного меню для области панели тегов строк (срез не отображается)
    /// </summary>
    internal class HeaderRowsPanelContextMenuController
    {
        private readonly PivotEditorCntrl _pivotEditor;
        public HeaderRowsPanelContextMenuController(PivotEditorCntrl pivotEditor)
        {
            _pivotEditor = pivotEditor;
            pivotEditor._pivotTable.HeaderPanelRightClick += pivotTable_HeaderPanelRightClick;
        }

        private void pivotTable_HeaderPanelRightClick(object sender, HierarchyHeaderEventArgs e)
        {
            // No menu at all appears when rows cannot be modified or the clicked hierarchy is
            // listed as unmodifiable.
            if (!_pivotEditor.CanModifyRows || _pivotEditor.UnmodifiedHierarchies.Contains(e.Hierarchy.UniqueName))
            {
                return;
            }
            var menu = new ContextMenu();
            // The two commands differ only in the last argument, true for the first item and false
            // for the second; this order is the order shown in the menu.
            var selectPositionCommand = new SelectPositionsCommand(_pivotEditor, InsertPositionsMode.GenerateStructure, true);
            var selectPositionByParentCommand = new SelectPositionsCommand(_pivotEditor, InsertPositionsMode.GenerateStructure, false); 
            menu.Items.Add(new MenuItem()
            {
                Command = selectPositionCommand,
                Header = selectPositionCommand.Caption,
                CommandParameter = e
            }
                );
            menu.Items.Add(new MenuItem()
            {
                Command = selectPositionByParentCommand,
                Header = selectPositionByParentCommand.Caption,
                CommandParameter = e
            }
                );
            menu.IsOpen = true;

        }
    }
}
