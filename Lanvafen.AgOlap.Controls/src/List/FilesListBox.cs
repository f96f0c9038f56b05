/*
 * Builds in code a read-only grid of storage rows, with no headers and no grid lines, and three
 * columns: icon and name, creation date, and owner. A row-style trigger on IsGlobalSetting sets
 * the font style. The grid's own double click is passed on as this control's MouseDoubleClick only
 * when it lands in a row.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Lanvafen.AgOlap.Controls.List
{
    /// <summary>
    /// The file list of a storage browser: one row of icon and name, creation date and owner for
    /// each FilesListBoxItem; files shared by all users in italics.
    /// </summary>
    public class FilesListBox : UserControl
    {
        /// <summary>
        /// The grid itself, exposed so the owner can set its rows and read its selection.
        /// </summary>
        public DataGrid filesListBox;

        public FilesListBox()
        {
            // The name cell is a horizontal panel: a 16 by 16 image bound to FileImage with a
            // 4-unit gap on its right, then a text block bound to FileName.
            var name = new FrameworkElementFactory(typeof(StackPanel));
            name.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var image = new FrameworkElementFactory(typeof(Image));
            image.SetValue(WidthProperty, 16D);
            image.SetValue(HeightProperty, 16D);
            image.SetValue(MarginProperty, new Thickness(0, 0, 4, 0));
            image.SetBinding(Image.SourceProperty, new Binding("FileImage"));
            name.AppendChild(image);
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("FileName"));
            name.AppendChild(text);

            var rowStyle = new Style(typeof(DataGridRow));
            // The trigger compares the bound value with true, so only rows whose item has
            // IsGlobalSetting true turn italic.
            var shared = new DataTrigger { Binding = new Binding("IsGlobalSetting"), Value = true };
            shared.Setters.Add(new Setter(FontStyleProperty, FontStyles.Italic));
            rowStyle.Triggers.Add(shared);

            filesListBox = new DataGrid
            {
                AutoGenerateColumns = false,
                IsReadOnly = true,
                CanUserAddRows = false,
                HeadersVisibility = DataGridHeadersVisibility.None,
                GridLinesVisibility = DataGridGridLinesVisibility.None,
                RowStyle = rowStyle
            };
            // The star width gives the name column all the width the two date and owner columns
            // leave.
            filesListBox.Columns.Add(new DataGridTemplateColumn
            {
                CellTemplate = new DataTemplate { VisualTree = name },
                Width = new DataGridLength(1, DataGridLengthUnitType.Star)
            });
            filesListBox.Columns.Add(new DataGridTextColumn { Binding = new Binding("DateCreated") });
            filesListBox.Columns.Add(new DataGridTextColumn { Binding = new Binding("User") });
            filesListBox.MouseDoubleClick += (sender, e) =>
                {
                    var handler = MouseDoubleClick;
                    // ContainerFromElement finds the row that holds the clicked element; clicks on
                    // blank space or anywhere outside a row raise nothing.
                    if (handler != null && ItemsControl.ContainerFromElement(filesListBox, (DependencyObject)e.OriginalSource) is DataGridRow)
                        handler(this, EventArgs.Empty);
                };
            Content = filesListBox;
        }

        /// <summary>
        /// Raised when a row of the list is double-clicked.
        /// </summary>
        public new event EventHandler MouseDoubleClick;
    }
}
