using System;

namespace Lanvafen.Olap.Core.Storage
{
    /// <summary>
    /// The root of a folder tree that has been loaded from the storage.
    /// </summary>
    public class RootFolderEventArgs : EventArgs
    {
        public StorageFolderDescription Folder { get; set; }
    }
}
