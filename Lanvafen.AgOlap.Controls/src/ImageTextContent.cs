using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lanvafen.AgOlap.Controls
{
    /// <summary>
    /// An icon followed by a caption, the content of a tree item, a combo box item or a button.
    /// Without an icon only the caption shows.
    /// </summary>
    public class ImageTextContent : UserControl
    {
        private readonly Image _image;
        private readonly TextBlock _text;

        public ImageTextContent()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            _image = new Image { Stretch = Stretch.None, Margin = new Thickness(0, 0, 4, 0), Visibility = Visibility.Collapsed };
            _text = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            panel.Children.Add(_image);
            panel.Children.Add(_text);
            Content = panel;
        }

        public ImageSource ImageSource
        {
            get { return _image.Source; }
            set
            {
                _image.Source = value;
                _image.Visibility = value == null ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public string Text
        {
            get { return _text.Text; }
            set { _text.Text = value; }
        }
    }
}
