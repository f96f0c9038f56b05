using System;
using System.Collections.ObjectModel;

namespace Lanvafen.Olap.Core.Storage
{
    /// <summary>
    /// A folder of the storage's folder tree: its name, whether it holds the shared (system) objects,
    /// and its subfolders. A stored object lies in the folder whose Id is its FolderId.
    /// </summary>
    public class StorageFolderDescription
    {
        public StorageFolderDescription()
        {
            Id = Guid.NewGuid().ToString();
            Folders = new ObservableCollection<StorageFolderDescription>();
        }

        /// <summary>
        /// A new folder, added to the subfolders of parentFolder when one is given.
        /// </summary>
        public StorageFolderDescription(string folderName, StorageFolderDescription parentFolder = null, bool isSystemFolder = false)
            : this()
        {
            FolderName = folderName;
            IsSystem = isSystemFolder;
            if (parentFolder != null)
                parentFolder.Folders.Add(this);
        }

        public string Id { get; set; }

        public string FolderName { get; set; }

        public bool IsSystem { get; set; }

        public ObservableCollection<StorageFolderDescription> Folders { get; set; }
    }
}
