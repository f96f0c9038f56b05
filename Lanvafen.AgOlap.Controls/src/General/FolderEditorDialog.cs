using System;
using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.Buttons;
using Lanvafen.AgOlap.Controls.General.Tree;
using garsaNex.UI;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// Asks for a folder's name in a modal floating window. When the user confirms a name that is
    /// not blank, FolderNameChangedEvent reports it.
    /// </summary>
    public class FolderEditorDialog
    {
        /// <summary>
        /// The name offered for a new folder.
        /// </summary>
        public const string ConstNewFolderName = "Новая папка";

        private readonly DependencyObject _owner;

        public event EventHandler<FolderEventArgs> FolderNameChangedEvent;

        public FolderEditorDialog(DependencyObject owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Opens the window with the given name selected for editing. No name, or
        /// ConstNewFolderName, creates a folder; any other name renames one.
        /// </summary>
        public void Show(string folderName = null)
        {
            var nameBox = new TextBox { Text = folderName ?? string.Empty, Margin = new Thickness(5) };
            nameBox.SelectAll();
            nameBox.Loaded += (sender, e) => nameBox.Focus();

            var dlg = LanvafenWindowUtils.InitWindow(new FloatingWindow
            {
                Title = string.IsNullOrEmpty(folderName) || folderName == ConstNewFolderName ? Localization.Createfolder : Localization.Renamefolder,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Buttons = CommonWindowButtons.OkCancelButtons,
                Content = nameBox,
                MinWidth = 300
            }, _owner);

            dlg.Closed += DialogClosed;
            dlg.ShowDialog();
        }

        private void DialogClosed(object sender, EventArgs e)
        {
            var dlg = (FloatingWindow)sender;
            dlg.Closed -= DialogClosed;
            var name = ((TextBox)dlg.Content).Text.Trim();
            dlg.Content = null;

            var handler = FolderNameChangedEvent;
            if (dlg.DialogResult == true && name.Length > 0 && handler != null)
                handler(this, new FolderEventArgs { FolderName = name });
        }
    }
}
