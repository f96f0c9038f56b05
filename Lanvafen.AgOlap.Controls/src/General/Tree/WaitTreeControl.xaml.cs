/*
 * A user control whose Text property reads and writes the ItemText element's text directly.
 */
#define TRACE

using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    public partial class WaitTreeControl : UserControl
    {
        public WaitTreeControl()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        /// <summary>
        /// Nothing is cached here, so changes made on ItemText elsewhere show up when reading.
        /// </summary>
        public string Text
        {
            get
            {
                return ItemText.Text;
            }
            set
            {
                ItemText.Text = value;
            }
        }
    }
}
