/*
 * Adapts the cube tree builder to menu items, putting children in a parent's Items and tying lazy
 * loading to SubMenuOpened; adding without a parent throws NotSupportedException.
 */
using System;
using Lanvafen.AgOlap.Controls;
using Lanvafen.AgOlap.Controls.General;
using garsaNex.UI.Controls;
using System.Windows.Media;

namespace Lanvafen.AgOlap.Controls
{
    internal class MenuItemCubeBrowserBuilder : CubeBrowserItemControlBuilder<MenuItem>
    {
        public override void AddItem(MenuItem parent, MenuItem item)
        {
            parent.Items.Add(item);
        }

        public override void AddItem(MenuItem item)
        {
            throw new NotSupportedException();
        }

        public override void InvokeOnOpen(MenuItem item, Action action)
        {
            // Declared first so the lambda can unsubscribe itself; it detaches before running the
            // action, so the action runs only on the first submenu opening.
            EventHandler openHandler = null;
            openHandler = (sender, args) =>
            {
                item.SubMenuOpened -= openHandler;
                action();
            };
            item.SubMenuOpened += openHandler;
        }

        public override void ClearItems(MenuItem item)
        {
            item.Items.Clear();
        }

        public override void InitializeItem(MenuItem item, string header, ImageSource icon)
        {
            item.Header = header;
            item.Icon = icon;
        }
    }
}
