using System.Windows.Media;
using Lanvafen.AgOlap.Controls.General.Tree;
using Lanvafen.Olap.Core.Storage;

namespace Lanvafen.AgOlap.Controls.List
{
    /// <summary>
    /// A row of FilesListBox: a stored file (FileDescription set) or a subfolder to open
    /// (FolderDescription set, FileDescription null).
    /// </summary>
    public class FilesListBoxItem
    {
        public ImageSource FileImage { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// The creation date as shown.
        /// </summary>
        public string DateCreated { get; set; }

        public string User { get; set; }

        /// <summary>
        /// The file is shared by all users.
        /// </summary>
        public bool IsGlobalSetting { get; set; }

        public StorageFileDescription FileDescription { get; set; }

        public StorageFolderDescription FolderDescription { get; set; }

        /// <summary>
        /// For a folder row, the tree node whose children hold the folder's node.
        /// </summary>
        public FolderTreeNode ParrentFolderNode { get; set; }
    }
}
