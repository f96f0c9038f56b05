/*
 * Code-behind for a user control whose content comes entirely from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lanvafen.AgOlap.Controls.ContextMenu
{
    public partial class ContextMenuSplitter : UserControl
    {
        public ContextMenuSplitter()
        {
            // Loads the XAML-defined content; without this call the control stays empty.
            InitializeComponent();
        }
    }
}
