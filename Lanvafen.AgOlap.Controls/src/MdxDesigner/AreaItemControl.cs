using System;
using System.Windows.Input;
using System.Windows.Media;
using UserControl = System.Windows.Controls.UserControl;
using MenuItem = garsaNex.UI.Controls.MenuItem;

namespace Lanvafen.AgOlap.Controls.MdxDesigner
{
    /// <summary>
    /// Base of the items of a designer area. Its context menu is made on the first right click,
    /// with the area's item commands (move up, move down, remove), and ContextMenuCreated then lets
    /// the owner add entries; the area is told before each showing.
    /// </summary>
    public class AreaItemControl : UserControl
    {
        private MenuItem _moveUp;
        private MenuItem _moveDown;

        public event EventHandler ContextMenuCreated;

        /// <summary>
        /// Null until the first right click makes it.
        /// </summary>
        public new garsaNex.UI.Controls.ContextMenu ContextMenu { get; private set; }

        /// <summary>
        /// The area that holds the item; null while it is in none.
        /// </summary>
        public PivotAreaContainer Area { get; internal set; }

        /// <summary>
        /// Whatever the item's owner keeps with it, e.g. the tree node it came from.
        /// </summary>
        public object UserData { get; set; }

        /// <summary>
        /// Adds the item's entries; derived items put theirs before these.
        /// </summary>
        protected virtual void FillContextMenu(garsaNex.UI.Controls.ContextMenu menu)
        {
            _moveUp = AddMenuItem(menu, Localization.MdxDesigner_ContextMenu_MoveUp, null, () => RunCommand(AreaItemCommand.MoveUp));
            _moveDown = AddMenuItem(menu, Localization.MdxDesigner_ContextMenu_MoveDown, null, () => RunCommand(AreaItemCommand.MoveDown));
            AddMenuItem(menu, Localization.MdxDesigner_ContextMenu_RemoveField, UriResources.Images.RemoveCross16, () => RunCommand(AreaItemCommand.Remove));
        }

        protected static MenuItem AddMenuItem(garsaNex.UI.Controls.ContextMenu menu, string header, ImageSource icon, Action action)
        {
            var item = new MenuItem { Header = header, Icon = icon };
            item.Click += (sender, e) => action();
            menu.Items.Add(item);
            return item;
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            e.Handled = true;
            if (ContextMenu == null)
            {
                ContextMenu = new garsaNex.UI.Controls.ContextMenu();
                FillContextMenu(ContextMenu);
                var handler = ContextMenuCreated;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }

            // An item can move up unless it is the first, and down unless it is the last.
            var index = Area == null ? -1 : Area.Items.IndexOf(this);
            _moveUp.IsEnabled = index > 0;
            _moveDown.IsEnabled = index >= 0 && index < Area.Items.Count - 1;
            if (Area != null)
                Area.OnBeforeShowContextMenu(this);
            ContextMenu.PlacementTarget = this;
            ContextMenu.IsOpen = true;
        }

        private void RunCommand(AreaItemCommand command)
        {
            if (Area != null)
                Area.RunItemCommand(this, command);
        }
    }
}
