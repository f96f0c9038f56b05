using System.Windows;
using System.Windows.Controls;
using garsaNex.UI.Controls;

namespace Lanvafen.AgOlap.Controls.Slicer
{
    /// <summary>
    /// Edits the look of a slicer: the width and height of its buttons in centimetres and the
    /// number of buttons in a line; the slicer follows each editor's ValueChanging.
    /// </summary>
    public class SlicerSizeSettingControl : UserControl
    {
        internal readonly NumericUpDown buttonWidth = new NumericUpDown { Minimum = 0.1, Maximum = 20 };

        internal readonly NumericUpDown buttonHeight = new NumericUpDown { Minimum = 0.1, Maximum = 20 };

        internal readonly NumericUpDown columnsNumber = new NumericUpDown { Minimum = 1 };

        public SlicerSizeSettingControl()
        {
            var grid = new Grid { Margin = new Thickness(5) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            AddRow(grid, "Button width, cm", buttonWidth);
            AddRow(grid, "Button height, cm", buttonHeight);
            AddRow(grid, "Buttons in a line", columnsNumber);
            Content = grid;
        }

        private static void AddRow(Grid grid, string caption, Control editor)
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
