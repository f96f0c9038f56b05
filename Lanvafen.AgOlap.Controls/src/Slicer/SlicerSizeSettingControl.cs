using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.General;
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
            UiHelper.AddRow(grid, "Button width, cm", buttonWidth);
            UiHelper.AddRow(grid, "Button height, cm", buttonHeight);
            UiHelper.AddRow(grid, "Buttons in a line", columnsNumber);
            Content = grid;
        }
    }
}
