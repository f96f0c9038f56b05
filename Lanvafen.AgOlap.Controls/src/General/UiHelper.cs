using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lanvafen.AgOlap.Controls.General
{
    public static class UiHelper
    {
        /// <summary>
        /// An image element that shows the icon at its own size, for the content of a button.
        /// </summary>
        public static Image CreateIcon(ImageSource icon)
        {
            return new Image { Source = icon, Stretch = Stretch.None };
        }
        /// <summary>
        /// Adds a row to a two-column grid: the caption in the first column, the editor in the second.
        /// </summary>
        public static void AddRow(Grid grid, string caption, Control editor)
        {
            var row = grid.RowDefinitions.Count;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var label = new TextBlock { Text = caption, Margin = new Thickness(0, 0, 5, 5), VerticalAlignment = VerticalAlignment.Center };
            editor.Margin = new Thickness(0, 0, 0, 5);
            Grid.SetRow(label, row);
            Grid.SetRow(editor, row);
            Grid.SetColumn(editor, 1);
            grid.Children.Add(label);
            grid.Children.Add(editor);
        }
    }
}
