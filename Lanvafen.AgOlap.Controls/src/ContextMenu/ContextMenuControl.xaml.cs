/*
 * Code-behind for a XAML control whose constructor only loads its markup.
 */
namespace Lanvafen.AgOlap.Controls.ContextMenu
{
    public partial class ContextMenuControl
    {
        public ContextMenuControl()
        {
            InitializeComponent();
        }
    }
}
