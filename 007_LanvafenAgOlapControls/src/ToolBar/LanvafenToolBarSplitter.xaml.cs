/*
 * User control for a toolbar splitter whose only behavior is loading its XAML markup when
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Lanvafen.AgOlap.Controls.ToolBar
{
    public partial class LanvafenToolBarSplitter : UserControl
    {
        public LanvafenToolBarSplitter()
        {
            // Builds the control's visual content from its paired XAML file.
            InitializeComponent();
        }
    }
}
