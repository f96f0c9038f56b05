/*
 * Code-behind for a user control whose constructor loads the content declared in its markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
namespace Lanvafen.AgOlap.Controls.Filters
{
    public partial class ItemsSplitter : UserControl
    {
        
        public ItemsSplitter()
        {
            // Builds the child elements from the paired XAML.
            InitializeComponent();
        }
    }
}
