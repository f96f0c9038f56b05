using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// A half-transparent cover with a BusyControl in its middle, laid over the part of a control
    /// that is loading. Its background takes the clicks meant for what it covers. It starts
    /// collapsed; its owner shows it while it is busy.
    /// </summary>
    public class BusyFrame : UserControl
    {
        public BusyFrame()
        {
            Visibility = Visibility.Collapsed;
            var root = new Grid { Background = new SolidColorBrush(Color.FromArgb(140, 255, 255, 255)) };
            root.Children.Add(new BusyControl { Text = Localization.Loading });
            Content = root;
        }
    }
}
