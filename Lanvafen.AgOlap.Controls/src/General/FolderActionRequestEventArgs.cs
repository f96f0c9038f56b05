using System;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// A request to create a folder in, delete or rename the folder it names.
    /// </summary>
    public class FolderActionRequestEventArgs : EventArgs
    {
        public FolderActionRequestEventArgs(FolderItem folder)
        {
            Folder = folder;
        }

        public FolderItem Folder { get; private set; }
    }
}
