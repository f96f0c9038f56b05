using System;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// A folder of a folder tree that was chosen or named: its node and its name.
    /// </summary>
    public class FolderEventArgs : EventArgs
    {
        public FolderTreeNode SelectedFolder { get; set; }

        public string FolderName { get; set; }
    }
}
