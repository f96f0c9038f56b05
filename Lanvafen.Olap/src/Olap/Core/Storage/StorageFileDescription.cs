using System;

namespace Lanvafen.Olap.Core.Storage
{
    /// <summary>
    /// A stored object: its description, its owner and the file that holds its content.
    /// </summary>
    public class StorageFileDescription
    {
        public StorageFileDescription()
        {
            Description = new ObjectDescription();
        }

        public ObjectDescription Description { get; set; }

        public string User { get; set; }

        public string ContentFileName { get; set; }

        /// <summary>
        /// The id of the user's folder that the object lies in.
        /// </summary>
        public string FolderId { get; set; }

        public DateTime CreationDate { get; set; }

        /// <summary>
        /// The user that the list holding this description was read for.
        /// </summary>
        public string CurrentUser { get; set; }
    }
}
