/*
 * Builds a two-row form in code: a read-only path box with a browse button beside it, and a name
 * box below them. The browse handler sets FileInfoSource, shows the file's full path, and fills in
 * the name only when none has been typed. Storage reads the name box on every access, so callers
 * always get the current text.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Lanvafen.Olap.Core.Storage;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;

namespace Lanvafen.AgOlap.Controls.Storage
{
    /// <summary>
    /// Picks a file to import and the name to store it under; the name starts as the file's
    /// name without its extension.
    /// </summary>
    public class FileImportEditor : UserControl
    {
        private readonly TextBox _fileBox;
        private readonly TextBox _nameBox;

        public FileImportEditor()
        {
            var layout = new Grid { Margin = new Thickness(5) };
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            layout.ColumnDefinitions.Add(new ColumnDefinition());
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Read-only, so the path can only come from the dialog and stays in step with
            // FileInfoSource.
            _fileBox = new TextBox { IsReadOnly = true, Margin = new Thickness(0, 0, 5, 5) };
            // Spanning columns 0 and 1 leaves column 2 of the same row for the browse button.
            Grid.SetColumnSpan(_fileBox, 2);
            layout.Children.Add(_fileBox);
            var browseButton = new Button { Content = "...", MinWidth = 25, Margin = new Thickness(0, 0, 0, 5) };
            ToolTipService.SetToolTip(browseButton, Localization.Toolbar_ImportButton_ToolTip);
            browseButton.Click += BrowseButton_Click;
            Grid.SetColumn(browseButton, 2);
            layout.Children.Add(browseButton);

            var nameLabel = new TextBlock { Text = Localization.Olap_Name, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 5, 0) };
            Grid.SetRow(nameLabel, 1);
            layout.Children.Add(nameLabel);
            _nameBox = new TextBox();
            Grid.SetRow(_nameBox, 1);
            Grid.SetColumn(_nameBox, 1);
            // Runs from column 1 across column 2, so the name box stretches under the browse
            // button while the label keeps column 0.
            Grid.SetColumnSpan(_nameBox, 2);
            layout.Children.Add(_nameBox);

            Content = layout;
        }

        /// <summary>
        /// The chosen file; null until one is chosen.
        /// </summary>
        public FileInfo FileInfoSource { get; private set; }

        /// <summary>
        /// A new description under the name typed; null while the name is blank.
        /// </summary>
        public ObjectDescription Storage
        {
            get
            {
                var name = _nameBox.Text.Trim();
                return name.Length == 0 ? null : new ObjectDescription { Name = name };
            }
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = Localization.Entity_FileDialogFilter };
            // ShowDialog returns a nullable bool, and anything but true (cancelled or closed)
            // leaves the earlier file and both boxes unchanged.
            if (dialog.ShowDialog() != true)
                return;

            FileInfoSource = new FileInfo(dialog.FileName);
            _fileBox.Text = FileInfoSource.FullName;
            // A name the user typed is kept, and whitespace counts as empty. For example, picking
            // sales.q1.csv with a blank name box fills in sales.q1, because only the last
            // extension is dropped.
            if (_nameBox.Text.Trim().Length == 0)
                _nameBox.Text = Path.GetFileNameWithoutExtension(FileInfoSource.Name);
        }
    }
}
