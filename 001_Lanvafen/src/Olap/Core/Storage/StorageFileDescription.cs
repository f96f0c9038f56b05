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
    }
}
