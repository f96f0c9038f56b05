using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.AgOlap.Controls.MdxDesigner
{
    /// <summary>
    /// An area item that stands for a layout item (Wrapper): its icon and caption.
    /// </summary>
    public class InfoItemControl : AreaItemControl
    {
        private readonly TextBlock _caption = new TextBlock { VerticalAlignment = VerticalAlignment.Center };

        public InfoItemControl(AreaItemWrapper wrapper, ImageSource icon)
        {
            Wrapper = wrapper;
            ItemPanel = new StackPanel { Orientation = Orientation.Horizontal };
            ItemPanel.Children.Add(new Image { Source = icon, Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0) });
            ItemPanel.Children.Add(_caption);
            Caption = wrapper.Caption;
            Padding = new Thickness(4, 2, 4, 2);
            // A background makes the whole item, not only its text, take the mouse.
            Background = Brushes.Transparent;
            Content = ItemPanel;
        }

        public AreaItemWrapper Wrapper { get; private set; }

        public string Caption
        {
            get { return _caption.Text; }
            set { _caption.Text = value; }
        }

        /// <summary>
        /// The icon and the caption, side by side; derived items add to it.
        /// </summary>
        protected StackPanel ItemPanel { get; private set; }
    }
}
