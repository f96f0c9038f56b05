/*
 * Subscribes in its constructor to the pivot table's cells-panel right-click event and, on each
 * click, shows one shared context menu whose items forward to the editor control's comment and
 * clipboard methods. Each item pairs an action with a can-execute check on that same control, so
 * the only state kept here is the cached menu. Enabled states are refreshed just before every
 * opening.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garsaNex.XamlCore.CommandCore;
using garsaNex.UI.Controls;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Data
{
    using ContextMenu = garsaNex.UI.Controls.ContextMenu;

    /// <summary>
    /// Opens the data context menu on a right click in the cells panel.
    /// </summary>
    public class DataContextMenuController
    {
        private readonly PivotEditorCntrl _pivotEditorCntrl;

        private readonly List<RelayCommand> _commands = new List<RelayCommand>();

        private ContextMenu _menu;

        public DataContextMenuController(PivotEditorCntrl pivotEditorCntrl)
        {
            // Every menu command built later closes over this reference, so both the actions and
            // the can-execute checks always target this editor.
            _pivotEditorCntrl = pivotEditorCntrl;
            // The menu is opened only from this event; nothing else in the class shows it.
            _pivotEditorCntrl._pivotTable.CellsPanelRightClick += _pivotTable_CellsPanelRightClick;
        }

        /// <summary>
        /// Built lazily on first open and reused. Comment items are added only if a comment manager
        /// exists at that moment; later changes do not rebuild the menu.
        /// </summary>
        private ContextMenu Menu
        {
            get
            {
                // Null only until the first right click.
                if (_menu != null)
                    return _menu;

                _menu = new ContextMenu();
                // The comment items are added first, so when present they sit above Copy, Cut and
                // Paste. With no manager, the menu holds just those three items.
                if (_pivotEditorCntrl.CommentManager != null)
                {
                    // The can-execute delegate is evaluated on each query, not once at build time,
                    // so the item's enabled state follows CanEditCellComment as it is when
                    // queried.
                    var m1 = new MenuItem
                                 {
                                     Header = ControlLocalization.ContextMenuDataEditComment,
                                     Command =
                                         new RelayCommand(() => _pivotEditorCntrl.EditComment(),
                                                          () => _pivotEditorCntrl.CanEditCellComment()),
                                 };
                    var m2 = new MenuItem
                                 {
                                     Header = ControlLocalization.ContextMenuDataDeleteComment,
                                     Command =
                                         new RelayCommand(() => _pivotEditorCntrl.DeleteComment(),
                                                          () => _pivotEditorCntrl.CanDeleteCellComment()),
                                 };
                    _menu.Items.Add(m1);
                    _menu.Items.Add(m2);
                }


                // The clipboard items are added for every editor, whether or not a comment manager
                // exists.
                var mCopy = new MenuItem
                {
                    Header = ControlLocalization.ContextMenuDataCopy,
                    Command =
                        new RelayCommand(() => _pivotEditorCntrl.CopySelectionToClipboard(),
                                         () => _pivotEditorCntrl.CanCopySelection()),
                };

                var mCut = new MenuItem
                {
                    Header = ControlLocalization.ContextMenuDataCut,

                    Command =
                        new RelayCommand(() => _pivotEditorCntrl.CutSelectionToClipboard(),
                                         () => _pivotEditorCntrl.CanCutSelection()),

                };

                var mPaste = new MenuItem
                {
                    Header = ControlLocalization.ContextMenuDataPaste,
                    Command =
                        new RelayCommand(() => _pivotEditorCntrl.PasteSelectionFromClipboard(),
                                         () => _pivotEditorCntrl.CanPasteSelection()),
                };

                // The add order fixes the visible order: Copy, then Cut, then Paste.
                _menu.Items.Add(mCopy);
                _menu.Items.Add(mCut);
                _menu.Items.Add(mPaste);

                return _menu;
            }
        }

        /// <summary>
        /// CanExecute is re-queried before opening, so each item's enabled state matches the
        /// current selection and clipboard.
        /// </summary>
        void _pivotTable_CellsPanelRightClick(object sender, EventArgs e)
        {
            // Only MenuItem entries whose Command is a RelayCommand are refreshed; any other item
            // or command type is dropped by the OfType filters.
            foreach (var cmd in Menu.Items.OfType<MenuItem>().Select(m => m.Command).OfType<RelayCommand>())
                cmd.OnCanExecuteChanged();
            // Menu was already built by the loop above, so this reopens the cached instance.
            Menu.IsOpen = true;
        }
    }
}
