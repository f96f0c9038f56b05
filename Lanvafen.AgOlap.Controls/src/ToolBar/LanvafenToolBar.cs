/*
 * Static helpers that build toolbar buttons and toggle buttons from descriptions, plus extension
 * methods that append them to a ToolBarControl. The Create methods first build a button whose
 * content is the description's Description text. InitButton then sets the icon as content, along
 * with the command and tooltip. The Add methods append the new item to the toolbar's Items and
 * return it, so callers can set it further. Items appear in the order the Add calls are made.
 * AddSeparator inserts a plain separator between groups in the same way.
 */
using System.Windows;
using garsaNex.UI.Controls.ToolBar;

namespace Lanvafen.AgOlap.Controls.ToolBar
{
    public static class LanvafenToolBar
    {
        public static ToolBarButton BuildToolbarButton(string caption, string shortcut = null)
        {
            return new ToolBarButton
                       {
                           Content = caption
                       };
        }

        public static ToolBarToggleButton BuildToolbarToggleButton(string caption, string shortcut = null)
        {
            return new ToolBarToggleButton
                       {
                           Content = caption
                       };
        }

        public static ToolBarButton CreateButton(CommandDescription buttonDescription)
        {
            // This caption is replaced by the icon inside InitButton.
            ToolBarButton tbb = BuildToolbarButton(buttonDescription.Description, null);
            buttonDescription.InitButton(tbb);
            return tbb;
        }

        public static ToolBarToggleButton CreateToggleButton(ToggleCommandDescription buttonDescription)
        {
            // Same order as CreateButton: the caption is set first, then InitButton replaces it
            // with the icon.
            ToolBarToggleButton tbb = BuildToolbarToggleButton(buttonDescription.Description, null);
            buttonDescription.InitButton(tbb);
            return tbb;
        }

        public static ToolBarToggleButton AddToggleButton(this ToolBarControl toolBarControl, ToggleCommandDescription description)
        {
            var b = CreateToggleButton(description);
            toolBarControl.Items.Add(b);
            return b;
        }

        public static ToolBarButton AddButton(this ToolBarControl toolBarControl, CommandDescription description)
        {
            var b = CreateButton(description);
            toolBarControl.Items.Add(b);
            return b;
        }

        public static ToolBarItemSeparator AddSeparator(this ToolBarControl toolBarControl)
        {
            var separator = new ToolBarItemSeparator();
            toolBarControl.Items.Add(separator);
            return separator;
        }
    }
}
