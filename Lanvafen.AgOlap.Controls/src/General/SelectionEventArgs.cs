using System;
using Lanvafen.Olap.Core.Storage;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// What a storage browser selected: a file, or a folder of its tree.
    /// </summary>
    public class SelectionEventArgs : EventArgs
    {
        public StorageFileDescription File { get; set; }

        public StorageFolderDescription Folder { get; set; }
    }
}
