namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Node of a storage folder tree: the folder icon and the folder's name, its
    /// StorageFolderDescription in TagContent.
    /// </summary>
    public class FolderTreeNode : CustomTreeNode
    {
        public FolderTreeNode()
            : base(null, UriResources.Images.Folder16)
        {
        }

        /// <summary>
        /// The node of the folder that holds this one; null for a root folder.
        /// </summary>
        public FolderTreeNode ParrentFolderTreeNode { get; set; }
    }
}
